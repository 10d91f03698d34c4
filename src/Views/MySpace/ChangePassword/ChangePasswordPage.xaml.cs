/*
 * Lets the user change their password. A ChangePasswordViewModel is created with a flag saying
 * whether the page was reached from sign-up, and it is bound before the XAML loads. In the sign-up
 * case the navigation bar and back button are hidden. The side menu is parked off-screen and
 * toggled by AnimateSideMenu. Text changes are forwarded to the view model's EnableBtn.
 */
using DralaNor.ViewModels.MySpace;
using DralaNor.Models;
using DralaNor.Translations;
using DralaNor.Views.Shared;
using DralaNor.Classes;
using DralaNor.Classes.UI;

namespace DralaNor.Views.MySpace.ChangePassword;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChangePasswordPage : ELNELORContentPage
{
    #region Properties

    ChangePasswordViewModel vm { get; set; }

    public double DeviceWidth { get; set; }

    public bool menuToggled { get; set; }
    #endregion

    public ChangePasswordPage(bool _fromSignUp = false)
	{
        Section = new Section
        {
            Id = SectionIdentificator.CHANGE_PASSWORD,
            Title = DralaNor.Translations.Translations.ChangePassword,
            IsRoot = true,
            Image = "canviar_pass_icon",
            IsRestricted = true
        };

        vm = new ChangePasswordViewModel(_fromSignUp);
		this.BindingContext = vm;


		InitializeComponent();

        // This reads the flag back from the view model, which received _fromSignUp in its
        // constructor.
        if (vm.FromSignUp)
		{
            NavigationPage.SetBackButtonTitle(this, "");
            // Together with the hidden bar, no back navigation is offered after sign-up.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        // The display width in pixels becomes the closed x offset of the side menu.
        DeviceWidth = Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width;

        // Initially move the SideMenu off-screen
        sideMenu.TranslateTo(DeviceWidth, 0, 500);

        // Initial state is Close
        menuToggled = false;

        (sideMenu.Children.First() as SideMenu).ParentPage = this;
    }

    /// <summary>
    /// The state is toggled only after each 500 ms slide completes.
    /// </summary>
    public override async void AnimateSideMenu(object sender, EventArgs e)
    {

        double endPos = DeviceWidth;

        // If menu is on Open State
        if (menuToggled)
        {
            // Slide the sideMenu to its original position
            await sideMenu.TranslateTo(endPos, 0, 500);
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

    /// <summary>
    /// This handler ignores the sender and the new text, and only delegates to vm.EnableBtn.
    /// </summary>
    private void enableBtn(object sender, TextChangedEventArgs e)
    {
        vm.EnableBtn();
    }
}
