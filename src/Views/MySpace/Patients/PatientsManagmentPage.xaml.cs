using DralaNor.Classes.UI;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Views.Shared;
using Microsoft.Maui.Layouts;
using DralaNor.ViewModels;
using System;
using Microsoft.Maui.Controls;
namespace DralaNor.Views.MySpace.Patients;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PatientsManagmentPage : ELNELORContentPage
{

    #region Properties

    PatientsManagmentViewModel viewModel { get; set; }

    public double DeviceWidth { get; set; }

    public bool menuToggled { get; set; }
    #endregion


    #region Public methods

    /// <summary>
    /// Builds the restricted root section, binds the view model and parks the side menu off-screen.
    /// The menu starts closed.
    /// </summary>
    public PatientsManagmentPage()
    {
        Section = new Section
        {
            Id = SectionIdentificator.USER_MANAGMENT,
            Title = DralaNor.Translations.Translations.UserManagment,
            IsRoot = true,
            Image = "gestio_usuaris_icon",
            IsRestricted = true
        };
        // The binding context is set before InitializeComponent, so the XAML bindings (such as
        // Patients) resolve against this view model from their first evaluation.
        this.BindingContext = new PatientsManagmentViewModel(this);
        
        

        InitializeComponent();

        // The menu's closed position is the main display's full width.
        DeviceWidth = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width;

        // Initially move the SideMenu off-screen
        sideMenu.TranslateTo(DeviceWidth, 0, 500);

        // Initial state is Close
        menuToggled = false;

        (sideMenu.Children.First() as SideMenu).ParentPage = this;


     }



    /// <summary>
    /// Toggles the menu between x = DeviceWidth (closed) and x = 0 (open), 500 ms each way.
    /// </summary>
    public override async void AnimateSideMenu(object sender, EventArgs e)
    {

        double endPos = DeviceWidth;

        // If menu is on Open State
        if (menuToggled)
        {
            // Slide the sideMenu to its original position
            await sideMenu.TranslateTo(endPos, 0, 500);
            // The flag flips only after the slide completes, so a second tap during the 500 ms
            // animation sees the old state and repeats the same direction.
            menuToggled = !menuToggled;
        }
        // If menu is on Close State
        else
        {
            // Slide the sideMenu to the left side of the screen
            await sideMenu.TranslateTo(0, 0, 500);
            menuToggled = !menuToggled;
        }
    }

    #endregion
}
