/*
 * Runs a PIN lock screen backed by LockScreenViewModel and offers fingerprint unlock when the
 * device reports biometrics as available. The constructor wires the view model with the forgot-PIN
 * callback, sizes the PIN input margins from the screen width, and subscribes to the view model's
 * "LockScreenPINIsValid" message to call the unlock callback. The biometric check starts from the
 * constructor without being awaited. When it finds biometrics, it prompts at once, using the
 * stored main patient's name. A failed prompt stores "locked" = "true" and shows an error popup
 * chosen by the result status. The dismiss button is visible only for cancelable instances; it
 * drops the subscription and runs the dismiss function.
 */
using DralaNor.Translations;
using DralaNor.Utils;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Xaml;
using DralaNor.ViewModels;
using DralaNor.Services;
using Acr.UserDialogs;
using Microsoft.Maui.Devices;
using DralaNor.Views.MySpace;

namespace DralaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LockScreenPage : ELNELORContentPage
{
    /// <summary>
    /// Set once from the constructor; it only decides whether DismissButton is shown.
    /// </summary>
    bool IsCancelable;

    LockScreenViewModel lockScreenViewModel;
    Func<bool> forgotPinCallback;

    /// <summary>
    /// Assigned directly rather than subscribed with +=, and it may stay null, so the invoke uses
    /// ?. .
    /// </summary>
    event Func<bool> OnDismissPageFunction;

    readonly IBiometricAuthenticationService bioService;
    
    public LockScreenPage(Func<bool> unlockApplicationCallback, Func<bool> _forgotPinCallback, bool _isCancelable = false, Func<bool> _onDismissPageFunction = null)
    {
        InitializeComponent();
        bioService = DependencyService.Get<IBiometricAuthenticationService>();
        
        NavigationPage.SetHasNavigationBar(this, false);
        IsCancelable = _isCancelable;
        DismissButton.IsVisible = IsCancelable;
        OnDismissPageFunction = _onDismissPageFunction; 
        lockScreenViewModel = new LockScreenViewModel(_forgotPinCallback);
        BindingContext = lockScreenViewModel;

        forgotPinCallback = _forgotPinCallback;
        // Stays hidden until the async availability check sets it.
        FingerprintIconButton.IsVisible = false;
        // Fire-and-forget: the constructor finishes before availability is known, so the
        // fingerprint prompt can appear after the page is built.
        CheckDeviceHasFingerprintReader();

        double width;
        // On iOS, or while the main page reports Width -1 (not laid out yet), it derives
        // device-independent width from display pixels divided by density. Otherwise it uses the
        // main page's laid-out width.
        if(DeviceInfo.Platform == DevicePlatform.iOS || Application.Current.MainPage.Width==-1)
        {
            width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        } else {
            width = Application.Current.MainPage.Width;
        }
        
        // Worked example: width 400 gives (400 - 40) / 3 / 2 - 18 = 42 for the left margin of the
        // input and both side margins of its label.
        double marginSize = ( width - 40 ) / 3 / 2 - 18;
        InputPin.Margin = new Thickness(marginSize, 0, 0, 0);
        LabelInputPin.Margin = new Thickness(marginSize, 20, marginSize, 0);
        StackLayoutContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 1));

        // The handler unsubscribes before calling unlock, so a repeated message cannot run the
        // unlock callback a second time.
        MessagingCenter.Subscribe<LockScreenViewModel>(this, "LockScreenPINIsValid", (obj) =>
        {
            MessagingCenter.Unsubscribe<LockScreenViewModel>(this, "LockScreenPINIsValid");
          
            unlockApplicationCallback();
        });

    }
    /// <summary>
    /// Sets the icon visibility from the availability result and, when true, opens the fingerprint
    /// prompt straight away.
    /// </summary>
    private async void CheckDeviceHasFingerprintReader()
    {
        bool hasFingerprintEnabled = await bioService.CheckIfBiometricsAreAvailableAsync();

        FingerprintIconButton.IsVisible = hasFingerprintEnabled;

        if(hasFingerprintEnabled)
        {
            ShowCaptureFingerprint();
        }
    }

    /// <summary>
    /// The optional sender/args let the same method run from code here or as an event handler.
    /// </summary>
    private async void ShowCaptureFingerprint(object sender = null, EventArgs args = null)
    { 
        var _secureStorage = DependencyService.Get<SecureStorageService>();

        // Without a "main_patient" entry, no prompt is shown and no popup messages are sent.
        if (_secureStorage.HasKey("main_patient"))
        {
            string patientJson = _secureStorage.GetValue("main_patient");
            var patient = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.Patient>(patientJson);

            // Paired with the false message near the end, which is sent on both the success and
            // failure paths.
            MessagingCenter.Instance.Send(this, "EnterFingerprintPopupIsVisible", true);
            var result = await bioService.AuthenticateAsync(Translations.Translations.Fingerprint, @$"{patient.Name}{Translations.Translations.IntroduceYourFingerprint}");
     
            // A null result has a null status, so it takes the else branch and reaches the switch
            // default.
            if (result?.Status == BiometricAuthenticationStatus.Success)
            {
                // The loading dialog stays up through the 2-second delay and SuccessUnlock, and is
                // hidden only after the popup-hidden message.
                UserDialogs.Instance.ShowLoading("Desbloquejant");
                await Task.Delay(2000);

                lockScreenViewModel.SuccessUnlock();
            }
            else
            {
                // Any non-success outcome, including a user cancel, records the app as locked in
                // secure storage.
                DependencyService.Get<SecureStorageService>().SetValue("locked", "true");
                bool canShowErrorFingerPrint = true;
                switch(result?.Status){
                    case BiometricAuthenticationStatus.Failed:
                        lockScreenViewModel.ErrorMsgPopUp = Translations.Translations.FingerPrintOperationFailed;
                        break;
                    case BiometricAuthenticationStatus.Denied:
                        lockScreenViewModel.ErrorMsgPopUp = Translations.Translations.FingerPrintAccessDenied;
                        break;
                    case BiometricAuthenticationStatus.Unknown:
                        lockScreenViewModel.ErrorMsgPopUp = Translations.Translations.FingerPrintUnknownOperation;      
                        break;
                    case BiometricAuthenticationStatus.FallbackRequest:
                        lockScreenViewModel.ErrorMsgPopUp = Translations.Translations.FingerPrintUnknownError;           
                        break;
                    // A user cancel shows no error popup; ShowErrorPopUp is set to false below.
                    case BiometricAuthenticationStatus.Canceled:
                        canShowErrorFingerPrint=false;
                        break;
                    case BiometricAuthenticationStatus.TooManyAttempts:
                        lockScreenViewModel.ErrorMsgPopUp = Translations.Translations.FingerPrintTooManyAttempts;      
                        break;
                    // Covers a null result and any status not listed above.
                    default:
                        lockScreenViewModel.ErrorMsgPopUp = Translations.Translations.FingerPrintServiceNotAvailable;      
                        break;
                    }
                lockScreenViewModel.ShowErrorPopUp = canShowErrorFingerPrint;
                // Keeps the error visible for 1.5 seconds before the fingerprint popup is reported
                // hidden.
                await Task.Delay(1500);
            }
            MessagingCenter.Instance.Send(this, "EnterFingerprintPopupIsVisible", false);
            // Also runs after a failure, where no loading dialog was shown.
            UserDialogs.Instance.HideLoading();
        }
    }

    void BackspacePressed(object sender, EventArgs args)
    {
        lockScreenViewModel.BackspacePressed();
    }

    void EnterPressed(object sender, EventArgs args)
    {
        lockScreenViewModel.EnterPressed();      
    }

    public async void ForgotPIN(object sender, EventArgs args)
    {
        lockScreenViewModel.showForgotPinPopUp();
    }

    public async void obreFormulariContacte(object sender, EventArgs args)
    { 
        await App.Current.MainPage.Navigation.PushAsync(new ContactPage(false));
    }

    /// <summary>
    /// Unsubscribing first means a later valid PIN on this page no longer triggers the unlock
    /// callback; the bool returned by the dismiss function is ignored.
    /// </summary>
    private void OnDismissButtonClicked(object sender, EventArgs _args)
    {
        MessagingCenter.Unsubscribe<LockScreenViewModel>(this, "LockScreenPINIsValid");
        OnDismissPageFunction?.Invoke();
    }
}
