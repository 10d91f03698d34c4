/*
 * Collects a new PIN and its repetition from a digit keypad and stores it once it passes
 * validation. SelectDigitCommand and BackspacePressed edit whichever field entrySelected names.
 * ValidateAndSavePIN requires four numeric digits and two matching entries. On failure it sets
 * ErrorMsg and the errorRegisterPin flag behind the error popup, which ClosePopUpCommand clears.
 * On success it writes the PIN and an unlocked state to secure storage, reloads the side menu and
 * refreshes the notifications badge.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using DralaNor.Services;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DralaNor.ViewModels;

public class SetupPINViewModel : BaseViewModel
{
    /// <summary>
    /// Only the exact value "PIN" sends input to PIN; any other value sends it to RepeatedPIN.
    /// </summary>
    public string entrySelected = "PIN";
    private SetupPINPage ContentViewDelegate;
    public bool isRegisteringPIN = false;
    public bool IsRegisteringPIN
    {
        get { return isRegisteringPIN; }
        set
        {
            isRegisteringPIN = value;
            // Setting false also hides the loading dialog, while setting true shows nothing.
            if (!isRegisteringPIN)
                UserDialogs.Instance.HideLoading();
        }
    }

    public ICommand SelectDigitCommand { get; private set; }
    public ICommand ClosePopUpCommand { get; private set; }

    private string hiddenPIN = string.Empty;
    private string pin = string.Empty;
    private string repeatedPIN = string.Empty;
    /// <summary>
    /// Read once at construction from the main page width less 40, so a 400-wide page gives 360.
    /// </summary>
    private double buttonWidth = Application.Current.MainPage.Width - 20 - 20;
    public bool errorRegisterPin { get; set; } = false;
    public string ErrorMsg { get; set; } = "";

    public SetupPINViewModel(SetupPINPage contentViewDelegate)
    {
        ContentViewDelegate = contentViewDelegate;

        SelectDigitCommand = new Command<string>((string digit) =>
        {
            if (entrySelected == "PIN")
                PIN += digit;
            else
                RepeatedPIN += digit;
        });

        ClosePopUpCommand = new Command(() => {
            // errorRegisterPin has no change notification of its own, so the change is raised by
            // hand.
            errorRegisterPin = false;
            OnPropertyChanged("errorRegisterPin");
        });
    }

    public string HiddenPIN
    {
        get { return hiddenPIN; }
        set { SetProperty(ref hiddenPIN, value); }
    }
    public void BackspacePressed()
    {
        // Removes the last character of the active field and leaves an empty field as it is.
        if (entrySelected == "PIN")
        {
            if (PIN.Length > 0)
                PIN = PIN.Substring(0, PIN.Length - 1);
        }
        else if (RepeatedPIN.Length > 0)
            RepeatedPIN = RepeatedPIN.Substring(0, RepeatedPIN.Length - 1);
    }

    public async Task<bool> ValidateAndSavePIN()
    {
        bool isValid = true;
        // The checks run in order and the first failure sets the message: "12" fails the length
        // check, "12a4" fails the numeric check, and "1234" against "1243" fails the match.
        if (PIN.Length != 4)
        {
            ErrorMsg = Translations.Translations.Error4DigitsPIN;
            isValid = false;
        }
        else
        {
            if (!int.TryParse(PIN, out _))
            {
                ErrorMsg = Translations.Translations.ErrorNumericValuePIN;
                isValid = false;
            }
            else if (PIN != RepeatedPIN)
            {
                ErrorMsg = Translations.Translations.ErrorPINsNotEqual;
                isValid = false;
            }
        }
        
        if (!isValid)
        {
            // The loading dialog is hidden and 300 ms pass before the popup flags are raised.
            UserDialogs.Instance.HideLoading();
            await Task.Delay(300);
            ConfirmConfig.DefaultOkText = "D'acord";
            errorRegisterPin = true;
            OnPropertyChanged("ErrorMsg");
            OnPropertyChanged("errorRegisterPin");
        }
        else
        {
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            secureStorage.DeleteKey("pin");
            secureStorage.SetValue("pin", PIN);
            secureStorage.DeleteKey("locked");
            secureStorage.SetValue("locked", "false");
            MessagingCenter.Instance.Send(this, "ReloadSideMenu");
            // The load is awaited before the badge message is sent, so the badge is updated only
            // after the stored notifications are fetched.
            await DependencyService.Get<NotificationsClientService>().LoadNotificationsStoredInServer();
            MessagingCenter.Instance.Send(DependencyService.Get<NotificationsClientService>(), "UpdateNotificationsBadge");
        }
        return isValid;
    }

    public string PIN
    {
        get { return pin; }
        set
        {
            SetProperty(ref pin, value);
        }
    }
    public string RepeatedPIN
    {
        get { return repeatedPIN; }
        set { SetProperty(ref repeatedPIN, value); }
    }

    public double ButtonWidth
    {
        get { return buttonWidth; }
        set { SetProperty(ref buttonWidth, value); }
    }
}
