/*
 * Personal-data page bound to a PersonalDataViewModel that it creates and starts loading before
 * the XAML is built. It also owns a slide-in side menu: the menu is moved off-screen to the right
 * at construction, and AnimateSideMenu slides it in or out. The back button goes through
 * RequestPop, which asks the view model whether any field changed and, if so, opens a confirmation
 * pop-up. It returns true in that case, which keeps the page open.
 */
using DralaNor.Classes;
using DralaNor.Classes.UI;
using DralaNor.Utils;
using DralaNor.ViewModels.MySpace;
using DralaNor.Views.Shared;
using Plugin.Firebase.CloudMessaging.EventArgs;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace DralaNor.Views.MySpace.PersonalData;

public partial class PersonalDataPage : ELNELORContentPage
{
    private PersonalDataViewModel vm { get; set; }
    public bool IsPopRequest { get; set; }

    public double DeviceWidth { get; set; }
    public bool menuToggled { get; set; }

    public PersonalDataPage()
    {
        vm = new PersonalDataViewModel();
        BindingContext = vm;

        // Not awaited, because LoadUserInfo is async void, so bound fields fill in whenever the
        // view model finishes.
        LoadUserInfo();

        InitializeComponent();
        DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
        // Shifts the menu right by the display width so it starts hidden, which is why menuToggled
        // begins false.
        sideMenu.TranslateTo(DeviceWidth, 0, 500);
        menuToggled = false;

        (sideMenu.Children.First() as SideMenu).ParentPage = this;
    }

    public async void LoadUserInfo()
    {
        await vm.LoadUserInfo();
    }

    private void FindCityByPostalCode(object sender, FocusEventArgs e)
    {
        vm.FindCityByPostalCode();
    }

    public Task<bool> RequestPop()
    {
        // Refreshes vm.modifiedFields before the task reads it.
        vm.CheckIfUserChanged();

        return Task.Run(() =>
        {
            if(vm.modifiedFields)
            {
                vm.openConfirmPopUp(Translations.Translations.Alert, Translations.Translations.IfYouGoBackYouLoseYourChangesAreYouSure, Translations.Translations.Yes, Translations.Translations.No);
            }

            return vm.modifiedFields;
        });
    }

    public override async void AnimateSideMenu(object sender, EventArgs e)
    {
        double origin = DeviceWidth;

        // The menu alternates between x = DeviceWidth (hidden) and x = 0 (shown); the flag flips
        // only after the 500 ms animation ends.
        if (menuToggled)
        {
            await sideMenu.TranslateTo(origin, 0, 500);
            menuToggled = !menuToggled;
        }
        else
        {
            await sideMenu.TranslateTo(0, 0, 500);
            menuToggled = !menuToggled;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override bool OnBackButtonPressed()
    {
        // Blocks until the check finishes; returning true tells MAUI the back press was handled,
        // so the page stays.
        bool modifiedFields = RequestPop().Result;
        return modifiedFields;
    }

    public void tapStackLayout(object sender, EventArgs e)
    {
        // Tap handling is delegated to DeviceUtils.
        DeviceUtils.focusInputClickedST(sender, e);
    }
}
