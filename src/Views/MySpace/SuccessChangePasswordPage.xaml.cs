/*
 * A success screen shown after a password change, with its navigation bar hidden and a handler
 * that returns to the root page.
 */
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

public partial class SuccessChangePasswordPage : ELNELORContentPage
{
    public SuccessChangePasswordPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();
    }

    public async void goToTramits(Object sender, EventArgs e)
    {
        
        // This pops every page above the root of the main page's navigation stack in one call.
        await Application.Current.MainPage.Navigation.PopToRootAsync();
    }
}
