/*
 * Runs a two-step sign-in. CheckUser asks the server whether the email exists. Unknown or invalid
 * addresses open EmailNotFoundPage, and known ones set UserCanLogin; a just-migrated account also
 * shows an information popup. SendCredentials authenticates with the username, the password and
 * the device id and, on success, asks the view to show the PIN setup. The constructor prefills an
 * email left under newRegisteredMail and starts the check at once.
 */
using System.Windows.Input;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Utils;
using DralaNor.Views;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels;

public class SignInViewModel : BaseViewModel, IAlertByVM
{
    private SignInView ViewDelegate;
    private string username = string.Empty;
    private string password = string.Empty;
    private bool _isPasswordHidden = true;
    private bool _userCanLogin { get; set; }

    public string ErrorTitlePopUp { get; set; } = "";
    public string ErrorMsgPopUp { get; set; } = "";
    /// <summary>
    /// Also raises UserCantLogin, which is computed from this value and has no notification of its
    /// own.
    /// </summary>
    public bool UserCanLogin
    {
        get => _userCanLogin;
        set
        {
            _userCanLogin = value;
            OnPropertyChanged(nameof(UserCanLogin));
            OnPropertyChanged(nameof(UserCantLogin));
        }
    }

    public bool UserCantLogin => !UserCanLogin;
    public string Username
    {
        get { return username; }
        set { SetProperty(ref username, value); }
    }
    public string Password
    {
        get { return password; }
        set { SetProperty(ref password, value); }
    }
    public bool IsPasswordHidden
    {
        get => _isPasswordHidden;
        set
        {
            _isPasswordHidden = value;
            OnPropertyChanged(nameof(IsPasswordHidden));
        }
    }

    public ICommand TogglePasswordCommand { get; }
    public string newRegisteredMail { get; set; }
    /// <summary>
    /// True when no newly registered email was handed over; it is notified only once, in the
    /// constructor.
    /// </summary>
    public bool isNotNewMail
    {
        get
        {
            return String.IsNullOrEmpty(newRegisteredMail);
        }
    }
    public bool ShowErrorPopUp { get; set; } = false;

    public SignInViewModel(SignInView viewDelegate)
    {
        SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
        ViewDelegate = viewDelegate;
        UserCanLogin = false;
        // The key is deleted after reading, so the prefill and the automatic check happen only
        // once per stored email.
        if (secureStorage.HasKey("newRegisteredMail"))
        {
            newRegisteredMail = secureStorage.GetValue("newRegisteredMail");
            secureStorage.DeleteKey("newRegisteredMail");
            // Set through the field, so no Username change notification is raised here.
            username = newRegisteredMail;
            // Execute starts the async check and returns at its first await, so the constructor
            // does not wait for the result.
            CheckUser.Execute(ViewDelegate);
        }
        OnPropertyChanged("isNotNewMail");
        TogglePasswordCommand = new Command(() =>
        {
            IsPasswordHidden = !IsPasswordHidden;
        });
    }

    public Command CheckUser
    {
        get
        {
            // Each read of CheckUser builds a new command, which resets view flags through both
            // ViewDelegate and the view passed as parameter.
            return new Command<SignInView>(async (SignInView _delegate) =>
            {
                Dialog.ShowLoading(Translations.Translations.Loading);
                CheckUserRequest request = new CheckUserRequest();
                request.email = Username;
                DefaultResponse checkResponse = await checkUser(request);
                // The delay runs after the reply arrives, so the loading dialog stays for at least
                // one second.
                await Task.Delay(1000);
                Dialog.HideLoading();
                ViewDelegate.IsValidatingCredentials = false;
                // A null reply leaves UserCanLogin unchanged, which is false unless an earlier
                // check set it.
                if (checkResponse == null)
                {
                    Dialog.Alert(Translations.Translations.CannotDoOperationTryAgainLater);
                }
                else if (!checkResponse.Valid || checkResponse.Message == "not_found" || checkResponse.Message == "email_not_valid")
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new EmailNotFoundPage());
                }
                else
                {
                    // "just_migrated" counts as found: the popup is shown and login is still
                    // enabled.
                    if (checkResponse.Message == "just_migrated")
                    {
                        ErrorTitlePopUp = Translations.Translations.UserImportedSuccessfully;
                        ErrorMsgPopUp = Translations.Translations.YourUserWasImportedSuccessfullyAndYourNewPasswordSMS;
                        ShowErrorPopUp = true;
                        OnPropertyChanged("ErrorTitlePopUp");
                        OnPropertyChanged("ErrorMsgPopUp");
                        OnPropertyChanged("ShowErrorPopUp");
                    }
                    UserCanLogin = true;
                }
                // Reached after every outcome unless an exception is thrown.
                _delegate.IsCheckingUser = false;
            });
        }
    }

    public Command SendCredentials
    {
        get
        {
            return new Command<SignInView>(async (SignInView _delegate) =>
            {
                Dialog.ShowLoading(Translations.Translations.Loading);
                AuthRequest request = new AuthRequest();
                request.Username = Username;
                request.Password = Password;
                // The device id from App is sent with the credentials as UUID.
                request.UUID = App.deviceId;
                AuthResponse authResponse = await sendCredentials(request);
                await Task.Delay(1000);
                Dialog.HideLoading();
                ViewDelegate.IsValidatingCredentials = false;
                if (authResponse == null)
                {
                    Dialog.Alert(Translations.Translations.CannotDoOperationTryAgainLater);
                }
                else if (!authResponse.Valid)
                {
                    Dialog.Alert("Usuari o contrasenya incorrectes.");
                }
                else
                {
                    SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>(); 
                    // bool.Parse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace; any other stored value throws FormatException.
                    if (secureStorage.HasKey("MustChangePassword") && bool.Parse(secureStorage.GetValue("MustChangePassword")))
                        Dialog.Alert(Translations.Translations.WeEncourageYouToChangeYourPassword);
                    _delegate.ShowSetupPINView();
                }
            });
        }
    }

    /// <summary>
    /// Resolves the auth service on each call and returns its reply, which SendCredentials treats
    /// as a failure when null.
    /// </summary>
    public async Task<AuthResponse> sendCredentials(AuthRequest authRequest)
    {
        AuthRestAPIClientService authService = DependencyService.Get<AuthRestAPIClientService>();
        return await authService.Authenticate(authRequest);
    }

    public async Task<DefaultResponse> checkUser(CheckUserRequest checkRequest)
    {
        RecoverPasswordRestAPIClientService userService = DependencyService.Get<RecoverPasswordRestAPIClientService>();
        return await userService.CheckUser(checkRequest);
    }

    /// <summary>
    /// Hides the popup raised for a just-migrated account.
    /// </summary>
    public void closePopUpView()
    {
        ShowErrorPopUp = false;
        OnPropertyChanged("ShowErrorPopUp");
    }
}
