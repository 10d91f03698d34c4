/*
 * Confirmation page shown after a PIN is saved. Its button handler calls ShowTramits on the
 * MySpacePage it was given, closes the modal on that page, then sends a message through
 * MessagingCenter.
 */
using CommunityToolkit.Maui.Alerts;
using DralaNor.ViewModels;
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

public partial class SuccessSetupPINPage : ELNELORContentPage
{
    private MySpacePage contentPageDelegate { get; set; }

    public SuccessSetupPINPage(MySpacePage _contentPageDelegate)
    {
        contentPageDelegate = _contentPageDelegate;
        
        InitializeComponent();

        NavigationPage.SetBackButtonTitle(this, "");
        NavigationPage.SetHasNavigationBar(this, false);
    }

    public async void goToTramits(object sender, EventArgs e)
    {
        contentPageDelegate.ShowTramits(null);
        // Pops through the MySpacePage's navigation rather than this page's, and only then sends
        // the message.
        await contentPageDelegate.Navigation.PopModalAsync();
		MessagingCenter.Instance.Send<SuccessSetupPINPage>(this, "MessageNoDataUntil2448");
    }
}
