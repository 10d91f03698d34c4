/*
 * Drives the change-password screen: the three password fields feed BtnEnabled, and the change
 * command checks the current password against the encrypted copy kept in secure storage before
 * asking the server. The checks run in order (wrong current password, mismatched new passwords,
 * then new equal to current), and only the first failing one is reported. When the server accepts,
 * the stored copy is re-encrypted with the new password and the success page is pushed. invalidPWD
 * drives the wrong-password popup, which ClosePopUpCommand clears.
 */
using System;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Classes.Utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Acr.UserDialogs;
using DralaNor.Translations;

namespace DralaNor.ViewModels.MySpace
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        /// <summary>
        /// This is the same key HTTPClientService uses, so the value stored under "password"
        /// decrypts here.
        /// </summary>
        const string SymmetricKeyCrypto = HTTPClientService.SymmetricKeyCrypto;

        public bool FromSignUp { get; set; }
        public bool NotFromSignUp { get { return !FromSignUp; } }

        public bool invalidPWD { get; set; }
        public String currentPassword { get; set; }
        public String newPassword1 { get; set; }
        public String newPassword2 { get; set; }

        public Command ChangePasswordCommand { get; set; }
        public Command CancelChangeCommand { get; set; }
        public Command ChangePINCommand { get; set; }
        public Command ClosePopUpCommand { get; set; }

        /// <summary>
        /// True only when all three fields hold non-whitespace text. The fields raise no change
        /// notifications, so EnableBtn must be called after edits for this value to be read again.
        /// </summary>
        public bool BtnEnabled
        {
            get { return !String.IsNullOrWhiteSpace(currentPassword) && !String.IsNullOrWhiteSpace(newPassword1) && !String.IsNullOrWhiteSpace(newPassword2); }
        }

        public ChangePasswordViewModel(bool _fromSignUp)
        {
            this.FromSignUp = _fromSignUp;
            // Both names are raised because NotFromSignUp is computed from FromSignUp and has no
            // setter of its own.
            this.OnPropertyChanged("FromSignUp");
            this.OnPropertyChanged("NotFromSignUp");

            ChangePasswordCommand = new Command(
                    (obj) => { ChangePassword(); }
                );
            CancelChangeCommand = new Command(
                    (p) => { CancelChange(); }
                );
            ChangePINCommand = new Command(
                    (obj) => { ChangePIN(); }
                );
            ClosePopUpCommand = new Command(
                    () => { this.invalidPWD = false; OnPropertyChanged("invalidPWD"); }
                );
        }

        public void EnableBtn()
        {
            OnPropertyChanged("BtnEnabled");
        }

        private async void ChangePassword()
        {
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            DeviceRestAPIClientService restAPIClient = DependencyService.Get<DeviceRestAPIClientService>();
            // The typed password is compared with the decrypted stored copy without contacting the
            // server.
            if (currentPassword != ELNELORCrypto.Decrypt(secureStorage.GetValue("password", false), SymmetricKeyCrypto)) {
                this.invalidPWD = true;
            } else if (newPassword1 != newPassword2) {
                await Application.Current.MainPage.DisplayAlert(Translations.Translations.NewPasswordsDoesntMatch, Translations.Translations.NewPasswordsMustBeEqual, "OK");
            } else if (currentPassword == newPassword1) {
                await Application.Current.MainPage.DisplayAlert(Translations.Translations.SamePassword, Translations.Translations.CannotChangeBecausePasswordsAreEqual, "OK");
            } else {
                UserDialogs.Instance.ShowLoading(Translations.Translations.ChangingPassword);
                ChangePasswordRequest request = new ChangePasswordRequest { New = this.newPassword1, Old = this.currentPassword };
                // A null response counts as a refusal, because null != true sets invalidPWD.
                DefaultResponse response = await restAPIClient.ChangePassword(request);
                // Local storage is updated and the success page pushed only when the server accepts
                // the change; a refusal shows the wrong-password popup.
                this.invalidPWD = response?.Valid != true;
                if (!this.invalidPWD) {
                    // Re-encrypting the new password keeps the local current-password check in
                    // step with the server.
                    secureStorage.SetValue("password", ELNELORCrypto.Encrypt(this.newPassword1, SymmetricKeyCrypto), false);
                }
                // Loading is hidden on both outcomes, before any navigation.
                UserDialogs.Instance.HideLoading();
                if (!this.invalidPWD)
                    await Application.Current.MainPage.Navigation.PushAsync(new Views.MySpace.SuccessChangePasswordPage());
            }
            // This is raised after every branch, so the popup reflects whatever value the chosen
            // branch left in invalidPWD.
            this.OnPropertyChanged("invalidPWD");
        }

        private async void CancelChange()
        {
            await Application.Current.MainPage.Navigation.PopToRootAsync();
        }

        private async void ChangePIN()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new Views.ChangePIN.ChangePINPage());
        }
    }
}
