/*
 * A contact-form page that passes message sending and FAQ loading to a ContactViewModel and slides
 * a side menu horizontally. The constructor builds the view model, parks the menu off-screen at
 * the display width and links the menu back to this page; AnimateSideMenu then moves it between
 * that offset and zero, tracked by menuToggled.
 */
using DralaNor.Models;
using DralaNor.Translations;
using DralaNor.ViewModels;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using System.Linq;

namespace DralaNor.Views;

public partial class ContactPage : ELNELORContentPage
{
    public bool NotLoggedUser { get; set; }
    bool fromSideBar;
    public double DeviceWidth { get; set; }
    public bool RequestSent;
    public bool menuToggled { get; set; }
    private ContactViewModel viewModel;

    public ContactPage(bool _fromSideBar=false)
    {
        Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(this, false);
        fromSideBar = _fromSideBar;
        base.Section = new Section() { Id= SectionIdentificator.CONTACT_FORM, Title = Translations.Translations.ContactForm, IsRoot=true, Image="contacte_icon", IsRestricted=true};



        InitializeComponent();
        // The view model gets the inverse of fromSideBar, so a page opened from the side bar
        // passes false.
        BindingContext = viewModel = new ContactViewModel(this,!fromSideBar);
        DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
        sideMenu.TranslateTo(DeviceWidth, 0, 500);
        menuToggled = false;
        (sideMenu.Children.First() as Classes.UI.SideMenu).ParentPage = this;
    }
    private async void OnSendRequestSelected(object sender, EventArgs args)
    {   
       
        await viewModel.SendContactMessage();
    }
    private async void ShowNotifications(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new NotificationsPage());
    }

    public override async void AnimateSideMenu(object sender, EventArgs e)
    {
        var width = DeviceWidth;

        // menuToggled flips only after the 500 ms slide completes, so a tap during the slide still
        // reads the old state.
        if (menuToggled)
        {
            await sideMenu.TranslateTo(width    , 0, 500);
            menuToggled = !menuToggled;
        }
        else
        {

            await sideMenu.TranslateTo(0, 0, 500);
            menuToggled = !menuToggled;
        }
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // The FAQ data loads on every appearance, not just the first.
        await viewModel.InitializeFAQS();
    }
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // The bar hidden in the constructor is shown again on each size allocation.
        Microsoft.Maui.Controls.NavigationPage.SetHasNavigationBar(this, true);
    }
}
