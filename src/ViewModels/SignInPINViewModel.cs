/*
 * Unlocks the app with the stored PIN. Keypad digits build SecretPIN, and EnterPressed compares it
 * with the "pin" value in secure storage. A mismatch raises the invalid-PIN popup, and a match
 * runs SuccessUnlock, which marks the app unlocked and navigates through the view. A
 * LockScreenPINIsValid message from LockScreenViewModel also triggers SuccessUnlock.
 * ForgotPINCommand erases the stored session and sends SessionOpened. Popup flags are plain
 * properties, so each change raises its notification by hand.
 */
using System.Windows.Input;
using DralaNor.Services;
using DralaNor.Utils;
using DralaNor.Views;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels;

public class SignInPINViewModel : BaseViewModel, IAlertByVM
{
    private SignInPINView ContentViewDelegate;
    public string ErrorMsgPopUp { get; set; } = "";
    public bool invalidPIN { get; set; } = false;
    public bool forgotPinActivated { get; set; } = false;
    public bool ShowErrorPopUp { get; set; } = false;

    public SignInPINViewModel(SignInPINView contentViewDelegate, MySpacePage contentParentPageDelegate = null)
    {
        ContentViewDelegate = contentViewDelegate;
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
        ForgotPINCommand = new Command(() => {
            // Removes the PIN, the jwt entry, the patient selection and permission keys and the
            // lock state, so no stored session remains.
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            secureStorage.DeleteKey("pin");
            secureStorage.DeleteKey("jwt");
            secureStorage.DeleteKey("main_patient");
            secureStorage.DeleteKey("active_patient");
            secureStorage.DeleteKey("active_patient_can_choose_menu");
            secureStorage.DeleteKey("active_patient_can_enter_waiting_room");
            secureStorage.DeleteKey("active_patient_can_confirm_appointments");
            secureStorage.DeleteKey("locked");
            secureStorage.DeleteKey("HisId");
            secureStorage.DeleteKey("MustChangePassword");
            secureStorage.DeleteKey("AccessLevel");
            // The sender is typed as BaseViewModel, so only subscribers registered for that sender
            // type receive it.
            MessagingCenter.Instance.Send<BaseViewModel>(this, "SessionOpened");
        });
        MessagingCenter.Subscribe<LockScreenViewModel>(this, "LockScreenPINIsValid", async (obj) =>
        {
            // The handler unsubscribes itself first, so only the first such message unlocks
            // through this instance.
            MessagingCenter.Unsubscribe<LockScreenViewModel>(this, "LockScreenPINIsValid");
            await SuccessUnlock();
        });
    }

    public ICommand SelectDigit { get; private set; }
    public ICommand ClosePopUpCommand { get; private set; }
    public ICommand ForgotPINCommand { get; private set; }

    private string secretPIN = string.Empty;
    public string SecretPIN
    {
        get { return secretPIN; }
        set { SetProperty(ref secretPIN, value); }
    }
    public void BackspacePressed()
    {
        if (SecretPIN.Length > 0)
            SecretPIN = SecretPIN.Substring(0, SecretPIN.Length - 1);
    }
    public async void EnterPressed()
    {
        if (DependencyService.Get<SecureStorageService>().GetValue("pin") != SecretPIN)
        {
            invalidPIN = true;
            OnPropertyChanged("invalidPIN");
        }
        else
        {
            await SuccessUnlock();
        }

        // Cleared on both outcomes, and after a match only once SuccessUnlock's navigation has
        // finished.
        SecretPIN = string.Empty;
    }

    public async Task SuccessUnlock()
    {
        var secureStorage = DependencyService.Get<SecureStorageService>();
        secureStorage.DeleteKey("locked");
        secureStorage.SetValue("locked", "false");
        await ContentViewDelegate.NavigateToTramits();
        // This message is sent only after navigation completes.
        MessagingCenter.Instance.Send(this, "MessageNoDataUntil2448");
    }

    internal void showForgotPinPopUp()
    {
        // invalidPIN is cleared before forgotPinActivated is set, so after this call only the
        // forgot-PIN popup flag is on.
        invalidPIN = false;
        OnPropertyChanged("invalidPIN");
        forgotPinActivated = true;
        OnPropertyChanged("forgotPinActivated");
    }

    public void closePopUpView()
    {
        ShowErrorPopUp = false;
        OnPropertyChanged("ShowErrorPopUp");
    }
}
