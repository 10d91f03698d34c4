/*
 * Holds the state for choosing a new four-digit PIN. A digit command and a backspace method edit
 * either the PIN or the repeated PIN, depending on which entry the page last reported through
 * entrySelected. ValidateAndSavePIN checks length, numeric content and equality, in that order. It
 * then either stores the PIN in secure storage under the "pin" key, or fills the error pop-up
 * properties and raises their change notifications by hand, since those are plain auto-properties.
 */
using DralaNor.ViewModels;

using DralaNor.Services;
using DralaNor.Utils;
using DralaNor.Views.ChangePIN;

using Acr.UserDialogs;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Maui.ApplicationModel;

namespace DralaNor.ViewModels
{
    public class ChangePINViewModel : BaseViewModel, Utils.IAlertByVM
    {
        /// <summary>
        /// Read once when the view model is created: with a main page 400 units wide, the button
        /// width starts at 360.
        /// </summary>
        private double buttonWidth = (Microsoft.Maui.Controls.Application.Current.MainPage.Width - 40);
        private ChangePINPage PageDelegate;
        public string ErrorTitlePopUp { get; set; } = "";
        public string ErrorMsgPopUp { get; set; } = "";
        public bool ShowErrorPopUp { get; set; }

        public Command SelectDigitCommand { get; private set; }
        private string SecretPIN = string.Empty;
        /// <summary>
        /// Any value other than "PIN" sends digits and backspaces to RepeatedPIN.
        /// </summary>
        public string entrySelected = "PIN";

        public ChangePINViewModel(ChangePINPage _pageDelegate)
        {
            PageDelegate = _pageDelegate;
            // Each press appends one character to the chosen field, and its setter raises
            // PropertyChanged. No length limit is applied here; length is only checked on save.
            SelectDigitCommand = new Command<string>(digit =>
            {
                if (entrySelected == "PIN")
                {
                    PIN += digit;
                }
                else
                {
                    RepeatedPIN += digit;
                }
            });
        }

        private string hiddenPIN = string.Empty;
        public string HiddenPIN
        {
            get => hiddenPIN;
            set => SetProperty(ref hiddenPIN, value);
        }
        
        public double ButtonWidth
        {
            get => buttonWidth;
            set => SetProperty(ref buttonWidth, value);

        }

        public void BackspacePressed()
        {
            if (entrySelected == "PIN")
            {
                if (PIN.Length > 0)
                {
                    PIN = PIN.Substring(0, PIN.Length - 1);
                }
            }
            else
            {
                if (RepeatedPIN.Length > 0)
                {
                    RepeatedPIN = RepeatedPIN.Substring(0, RepeatedPIN.Length - 1);
                }
            }
        }

        public async Task<bool> ValidateAndSavePIN()
        {
            SecureStorageService storageService = Microsoft.Maui.Controls.DependencyService.Get<SecureStorageService>();
            string errorMessage = "";
            bool correctPIN = false;
            // The first failing check wins. For example, "12a4" has four characters but fails
            // parsing, while "1234" against "1243" reaches the equality check.
            if (PIN.Length != 4)
            {
                errorMessage = Translations.Translations.Error4DigitsPIN;
            }
            else if (!int.TryParse(PIN, out _))
            {
                errorMessage = Translations.Translations.ErrorNumericValuePIN;
            }
            else if (!PIN.Equals(RepeatedPIN))
            {
                errorMessage = Translations.Translations.ErrorPINsNotEqual;
            }
            else
            {
                correctPIN = true;
            }

            if (!correctPIN)
            {
                // Changes the dialog library's global default OK text, not just the text of this
                // pop-up.
                Acr.UserDialogs.ConfirmConfig.DefaultOkText = DralaNor.Translations.Translations.Agree;
                ErrorMsgPopUp = errorMessage;
                ErrorTitlePopUp = DralaNor.Translations.Translations.Error;
                ShowErrorPopUp = true;
                OnPropertyChanged("ErrorMsgPopUp");
                OnPropertyChanged("ErrorTitlePopUp");
                OnPropertyChanged("ShowErrorPopUp");
            }
            else
            {
                // The old value is removed before the new one is written under the same key.
                storageService.DeleteKey("pin");
                storageService.SetValue("pin", PIN);
            }

            return correctPIN;
        }

        public string CurrentPIN
        {
            get => currentPIN;
            set => SetProperty(ref currentPIN, value);
        }
        private string currentPIN = string.Empty;

        public string PIN
        {
            get => pin;
            set => SetProperty(ref pin, value);
        }
        private string pin = string.Empty;

        public string RepeatedPIN
        {
            get => repeatedPIN;
            set => SetProperty(ref repeatedPIN, value);
        }
        private string repeatedPIN = string.Empty;
        public void closePopUpView()
        {
            ShowErrorPopUp = false;
            OnPropertyChanged("ShowErrorPopUp");
        }
    }
}
