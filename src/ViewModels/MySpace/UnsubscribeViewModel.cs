/*
 * Drives account unsubscription from a single command. It asks for confirmation in a modal popup,
 * then fetches the signed-in user, compares the typed email with that user's login, and sends the
 * unsubscribe request. Only when the server accepts the request does it reset session data and log
 * out locally. A login mismatch or a refused request goes through showErrorPopUp, which sets the
 * bound error properties, closes the confirmation modal and hides the loading indicator;
 * closePopUpView clears the popup again.
 */
using System;
using DralaNor.Translations;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Utils;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using System.Net.Http;

namespace DralaNor.ViewModels.MySpace
{
    public class UnsubscribeViewModel : BaseViewModel, IAlertByVM
    {
        /// <summary>
        /// Optional confirmation typed by the user; when it is left empty or null, the login
        /// comparison is skipped.
        /// </summary>
        public string Email
        {
            get;
            set;
        }

        public UnsubscribeUser Unsubscription { get; set; } = new UnsubscribeUser();

        /// <summary>
        /// These setters raise no notification, so every change to them is followed by explicit
        /// OnPropertyChanged calls.
        /// </summary>
        public string ErrorTitlePopUp { get; set; }
        public string ErrorMsgPopUp { get; set; }
        public bool ShowErrorPopUp { get; set; }

        public Command UnsubscribeCommand { get; set; }
        
        public UnsubscribeViewModel()
        {
            UnsubscribeCommand = new Command(() => ExecuteUnsubscribe());
        }
        
        private async void ExecuteUnsubscribe()
        {
            // The first callback performs the unsubscription on confirm; the second, on cancel,
            // only closes this modal.
            await Application.Current.MainPage.Navigation.PushModalAsync(new SuccessfulConfirmPopUpPage(Translations.Translations.AreYouSureYouWantToUnsubscribe,
                Translations.Translations.IfYouUnsubscribeYouWillLoseYourData, Translations.Translations.Unsubscribe,
                Translations.Translations.Cancel, true , async () =>
             {
                // The loading indicator is hidden at the end of this callback or, on the two error
                // paths, inside showErrorPopUp.
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading(Translations.Translations.Unsubscribing);

                var user = await getUser();
                // A null or invalid user response skips everything below and only hides the
                // loading indicator, with no message.
                if (user?.Valid == true)
                {
                    if (!string.IsNullOrEmpty(Email))
                    {
                        if (user.user.Login.Trim() != Email.Trim())
                        {
                            await showErrorPopUp(Translations.Translations.NotYourLogin, Translations.Translations.YourLoginDoesntCorrespondWithWrittenOne);
                            return;
                        }
                    }
                    var secureStorege = DependencyService.Get<SecureStorageService>();
                    Unsubscription.HisId = secureStorege.GetValue("HisId", false);
                    // Session reset and local logout run only once the server has closed the
                    // account; a refusal is shown in the error popup.
                    DefaultResponse response = await unsubscribeUser();
                    // A null response counts as a refusal, the same as Valid being false.
                    if (response?.Valid != true)
                    {
                        await showErrorPopUp(Translations.Translations.Error, Translations.Translations.CannotDoOperationTryAgainLater);
                        return;
                    }
                    HTTPClientService httpRestAPIClientService = DependencyService.Get<UserRestAPIClientService>();
                    await httpRestAPIClientService.ResetSessionData(false, false);
                    httpRestAPIClientService.LocalLogout();
                }
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            }, async () =>
             {
                 await Application.Current.MainPage.Navigation.PopModalAsync();
             }));
        }
        
        public async Task<DefaultResponse> unsubscribeUser()
        {
            UserRestAPIClientService rest = DependencyService.Get<UserRestAPIClientService>();
            return await rest.Unsubscribe(Unsubscription);
        }

        public async Task<UserResponse> getUser()
        {
            UserRestAPIClientService rest = DependencyService.Get<UserRestAPIClientService>();
            return await rest.GetUserInfo();
        }

        /// <summary>
        /// Shows the error popup with this title and message on this page.
        /// </summary>
        private async Task showErrorPopUp(string title, string message)
        {
            // The confirmation modal is popped only after the error properties are set and
            // announced.
            ErrorTitlePopUp = title;
            ErrorMsgPopUp = message;
            ShowErrorPopUp = true;
            OnPropertyChanged("ErrorTitlePopUp");
            OnPropertyChanged("ErrorMsgPopUp");
            OnPropertyChanged("ShowErrorPopUp");

            await Application.Current.MainPage.Navigation.PopModalAsync();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Hides the error popup and notifies the view.
        /// </summary>
        public void closePopUpView()
        {
            this.ShowErrorPopUp = false;
            OnPropertyChanged("ShowErrorPopUp");
        }
        
    }
}
