/*
 * Code-behind for the change-PIN page. It creates its view model, forwards backspace and entry
 * focus to it, and runs validation and saving on the main thread behind a loading indicator. On
 * success it shows a confirmation pop-up modally and leaves the page.
 */
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Utils;
using DralaNor.ViewModels;

using Acr.UserDialogs;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Threading.Tasks;

namespace DralaNor.Views.ChangePIN
{
	public partial class ChangePINPage: Shared.ELNELORContentPage
	{
		private ChangePINViewModel ChangePINViewModel { get; set; }
        private bool IsSavingPIN;

		public ChangePINPage()
		{
            ChangePINViewModel = new ChangePINViewModel(this);
			// The binding context is set before InitializeComponent, so XAML bindings resolve
			// against the view model from the start.
			BindingContext = ChangePINViewModel;

            InitializeComponent();
		}

		private void BackspacePressed(object sender, EventArgs args)
		{
            ChangePINViewModel.BackspacePressed();
		}

        private void SelectEntry(object sender, FocusEventArgs e)
        {
            var entrySelected = (Entry)sender;
            if (entrySelected.Equals(entryPin))
            {
                ChangePINViewModel.entrySelected = "PIN";
            }
            else
            {
                ChangePINViewModel.entrySelected = "RepeatedPIN";
            }
            // Focus is dropped right away; the entry only marks which field the digit keys fill.
            entrySelected.Unfocus();
        }

        private async void ValidateAndSavePIN(object sender, EventArgs args)
        {
            // Guards against repeated taps. The flag is cleared only after a failed attempt, so
            // after a success the handler does nothing more.
            if (!IsSavingPIN)
            {
                IsSavingPIN = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.ShowLoading(Translations.Translations.ChangingPIN);
                    await Task.Delay(300);
                    bool PINSaved = await ChangePINViewModel.ValidateAndSavePIN();
                    UserDialogs.Instance.HideLoading();
                    if (PINSaved)
                    {
                        await Application.Current.MainPage.Navigation.PushModalAsync(new PopUpPage(false, Translations.Translations.PINChangedSuccessfully, ""));
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                    else
                    {
                        IsSavingPIN = false;
                    }
                });
            }
        }
	}
}
