/*
 * Lets the user enter a PIN and repeat it. A SetupPINViewModel, which is created with this page,
 * tracks the active field, handles backspace, and validates and saves the PIN. When the save
 * succeeds, a SuccessSetupPINPage is pushed and given the same MySpacePage this page received.
 */
using Acr.UserDialogs;
using DralaNor.ViewModels;
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

public partial class SetupPINPage : ELNELORContentPage
{
    private SetupPINViewModel setupPINViewModel;
    private MySpacePage ContentPageDelegate;

    /// <summary>
    /// Blocks repeated save taps. It stays true after a successful save and is reset only when
    /// saving fails, so the user can retry.
    /// </summary>
    private bool IsSavingPIN = false;

    public SetupPINPage(MySpacePage contentPageDelegate)
    {
        setupPINViewModel = new SetupPINViewModel(this);
		BindingContext = setupPINViewModel;
        ContentPageDelegate = contentPageDelegate;
        InitializeComponent();

        NavigationPage.SetBackButtonTitle(this, "");
        NavigationPage.SetHasNavigationBar(this, false);
    }

    private async void ValidateAndSavePIN (object sender, EventArgs args)
    {
        if (!IsSavingPIN)
        {
            IsSavingPIN = true;
            // Shows the loading dialog and waits 300 ms on the main thread before the view model
            // validates and saves.
            Device.BeginInvokeOnMainThread(async () => {
                UserDialogs.Instance.ShowLoading("Registrant");
                await Task.Delay(300);
                bool pinSaved = await setupPINViewModel.ValidateAndSavePIN();

                UserDialogs.Instance.HideLoading();
                if (pinSaved)
                { 
                    await Navigation.PushAsync(new SuccessSetupPINPage(ContentPageDelegate));
                }
                else
                {
                    IsSavingPIN = false;
                }
            });
        }
    }

    private void BackspacePressed (object sender, EventArgs args)
    {
        setupPINViewModel.BackspacePressed();
    }

    /// <summary>
    /// Records in the view model whether the PIN or the repeated PIN field is active, then removes
    /// focus from the tapped entry.
    /// </summary>
    private void SelectEntry(object sender, FocusEventArgs e)
    {
        var entry = ((Entry)sender);
        if(entry.Equals(entryPin))
        {
            setupPINViewModel.entrySelected = "PIN";
        }
        else
        {
            setupPINViewModel.entrySelected = "RepeatedPIN";
        }

        entry.Unfocus();
    }
}
