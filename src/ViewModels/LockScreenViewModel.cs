/*
 * Backs the lock screen. Digits accumulate in SecretPIN, and EnterPressed compares them with the
 * value stored under "pin" in secure storage. A match is announced through MessagingCenter as
 * "LockScreenPINIsValid". Pop-up visibility flags are plain auto-properties, so each method raises
 * their change notifications itself after setting them. The forgot-PIN flow goes through a
 * callback passed to the constructor, reached from both ForgotPINCommand and the confirm pop-up's
 * accept action.
 */
using System;

using Plugin.Fingerprint;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

using DralaNor.ViewModels;
using System.Windows.Input;
using System.Threading.Tasks;

using DralaNor.Services;
using DralaNor.Utils;
using Plugin.Fingerprint.Abstractions;

namespace DralaNor.ViewModels
{
    public class LockScreenViewModel : BaseViewModel, Utils.IAlertByVM, Utils.IConfirmByVM
    {
        public bool invalidPIN { get; set; }
        public bool forgotPinActivated { get; set; }

        public string TitlePopUp { get; set; }
        public string MsgPopUp { get; set; }
        public string CancelTextPopUp { get; set; }
        public string AcceptTextPopUp { get; set; }
        public bool ShowPopUp { get; set; }

        private bool _ShowErrorPopUp { get; set; }
        public bool ShowErrorPopUp {
            get {
                return _ShowErrorPopUp;
            }
            // Also notifies ErrorMsgPopUp, so the message refreshes whenever visibility changes.
            set {
                _ShowErrorPopUp = value;
                OnPropertyChanged("ShowErrorPopUp");
                OnPropertyChanged("ErrorMsgPopUp");
            }
        }
        public string ErrorTitlePopUp { get; set; } = "";
        public string ErrorMsgPopUp { get; set; } = "";
        public bool ShowErrorWithDescripPopUp { get; set; }

        public LockScreenViewModel(Func<bool> _forgotPinCallback = null)
        {
            SelectDigit = new Command<string>((string digit) =>
            {
                SecretPIN += digit;
            });
            ClosePopUpCommand = new Command(() => { 
                invalidPIN = false;
                forgotPinActivated = false;
                OnPropertyChanged("invalidPIN");
                OnPropertyChanged("forgotPinActivated");
            });
            // The lambda reads the callback field when it is invoked, so assigning the field after
            // creating the command is enough.
            ForgotPINCommand = new Command(() => { 
                forgotPinCallback(); 
            });
            forgotPinCallback = _forgotPinCallback;
        }
        public ICommand SelectDigit { get; private set; }
        public ICommand ClosePopUpCommand { get; private set; }
        public ICommand ForgotPINCommand { get; private set; }

        private string secretPIN = string.Empty;

        private Func<bool> forgotPinCallback { get; set; }

        public string SecretPIN
        {
            get => secretPIN;
            set
            {
                // SetProperty already notifies on a change; the extra call below also notifies
                // when the value is unchanged.
                SetProperty(ref secretPIN, value);
                OnPropertyChanged("SecretPIN");
            }
        }

        public void BackspacePressed()
        {
            if (SecretPIN.Length > 0)
            {
                SecretPIN = SecretPIN.Substring(0, SecretPIN.Length - 1);
            }
        }

        public async void EnterPressed()
        {
            SecureStorageService storageService = DependencyService.Get<SecureStorageService>();

            // On a mismatch the error flag is shown and the entered digits are cleared 300 ms
            // later. The flag stays set until ClosePopUpCommand or showForgotPinPopUp resets it.
            if (storageService.GetValue("pin") != SecretPIN)
            {
                invalidPIN = true;
                OnPropertyChanged("invalidPIN");
                await Task.Delay(TimeSpan.FromMilliseconds(300))
                    .ContinueWith((t) => { SecretPIN = string.Empty; });
            }
            else
            {
                SuccessUnlock();
            }
        }

        public void SuccessUnlock()
        {
            MessagingCenter.Instance.Send<LockScreenViewModel>(this, "LockScreenPINIsValid");
        }
        /// <summary>
        /// Setting ShowErrorPopUp already raises its notification, so that property is announced
        /// twice here.
        /// </summary>
        public void closePopUpView()
        {
            ShowErrorPopUp = false;
            ShowErrorWithDescripPopUp = false;
            ShowPopUp = false;
            OnPropertyChanged("ShowErrorPopUp");
            OnPropertyChanged("ShowErrorWithDescripPopUp");
            OnPropertyChanged("ShowPopUp");
        }

        /// <summary>
        /// All texts are stored and announced before ShowPopUp, so the pop-up opens with its new
        /// content.
        /// </summary>
        public void openConfirmPopUp(string title, string msg, string accpet, string cancel)
        {
            TitlePopUp = title;
            MsgPopUp = msg;
            AcceptTextPopUp = accpet;
            CancelTextPopUp = cancel;
            
            ShowPopUp = true;
            OnPropertyChanged("TitlePopUp");
            OnPropertyChanged("MsgPopUp");
            OnPropertyChanged("AcceptTextPopUp");
            OnPropertyChanged("CancelTextPopUp");
            OnPropertyChanged("ShowPopUp");
        }

        /// <summary>
        /// Turns the invalid-PIN state off before turning the forgot-PIN state on.
        /// </summary>
        internal void showForgotPinPopUp()
        {
            invalidPIN = false;
            OnPropertyChanged("invalidPIN");
            forgotPinActivated = true;
            OnPropertyChanged("forgotPinActivated");
        }

        public void acceptPopUpAction()
        {
            forgotPinCallback();
        }

        /// <summary>
        /// Cancelling only hides the pop-ups; the forgot-PIN callback is not called.
        /// </summary>
        public void cancelPopUpAction()
        {
            closePopUpView();
        }
    }
}
