/*
 * Runs the sign-up form: checking whether an email may register, validating the fields, building
 * the registration request and raising error or confirm pop-ups through bound flags. CheckUser
 * either sets UserCanRegister or opens a confirm pop-up. The sign-up command then validates with
 * comprovaCampsObligatoris, strips empty optional data, attaches any appointment stored before
 * login and registers, moving to the success page on a valid response. The constructor starts
 * loading insurances without waiting for them. Most pop-up state lives in plain auto-properties,
 * so each change is followed by an explicit property-change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Utils;
using DralaNor.Views;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace DralaNor.ViewModels;

public class SignUpViewModel : BaseViewModel, IAlertByVM, IConfirmByVM
{
	private bool _userCanRegister { get; set; }

	/// <summary>
	/// Raises change for itself and for UserCantRegister, which is computed and has no notification
	/// of its own.
	/// </summary>
	public bool UserCanRegister
	{
		get
		{
			return _userCanRegister;
		}
		set
		{
			_userCanRegister = value;
			OnPropertyChanged("UserCanRegister");
			OnPropertyChanged("UserCantRegister");
		}
	}

	public bool UserCantRegister => !UserCanRegister;

	public ICommand SignUpCommand { get; private set; }

	public ICommand ClosePopUpCommand { get; private set; }

	public User CurrentUser { get; set; }

	public List<Insurance> Insurances { get; set; } = new List<Insurance>();

	/// <summary>
	/// True whenever validation produced any message, including phone format, future birth date and
	/// age, not just empty fields.
	/// </summary>
	public bool emptyFieldsDetected { get; set; }

	public string errorMessageFields { get; set; }

	public string errorTitle { get; set; } = Translations.Translations.CouldNotCompleteSignUp;


	public bool ShowErrorPopUp { get; set; }

	public bool ShowConfirmPopUp { get; set; }

	public string ErrorMsgPopUp { get; set; } = "";


	public string TitlePopUp { get; set; } = "";


	public string MsgPopUp { get; set; } = "";


	public string CancelTextPopUp { get; set; } = "";

	public string AcceptTextPopUp { get; set; } = "";


	private bool _invalidFormatMail { get; set; }

	public bool invalidFormatMail
	{
		get
		{
			return _invalidFormatMail;
		}
		set
		{
			_invalidFormatMail = value;
			OnPropertyChanged("invalidFormatMail");
		}
	}

	/// <summary>
	/// Kept for the view model's life: AppointmentType, Insured and Gap set on one attempt stay on
	/// later attempts.
	/// </summary>
	public RegisterModel RegisterObject { get; set; } = new RegisterModel();


	public SignUpViewModel()
	{
		emptyFieldsDetected = false;
		// Wraps an async void method, so the command returns before registration finishes.
		SignUpCommand = new Command(() =>
		{
			ExecuteSignUpCommand();
		});
		ClosePopUpCommand = new Command(() =>
		{
			emptyFieldsDetected = false;
			OnPropertyChanged("emptyFieldsDetected");
		});
		CurrentUser = new User();
		// Validation reads Address, Address.Location and Phones[0] with no null checks, so they
		// must exist once this call returns.
		CurrentUser.initializeEmptyData();
		// Not awaited; Insurances stays the empty list until the response arrives.
		initializeLists();
	}

	private async void initializeLists()
	{
		InsurancesResponse insurancesResponse = await getInsurances();
		if (insurancesResponse == null)
		{
			return;
		}
		if (insurancesResponse.Valid)
		{
			Insurances = insurancesResponse.Insurances;
			// A blank entry with a null Code goes first so the picker can offer no insurance;
			// choosing it makes ExecuteSignUpCommand set Insured to null.
			Insurances.Insert(0, new Insurance
			{
				Code = null,
				Name = ""
			});
		}
		// Also raised when the response is invalid, with Insurances unchanged.
		OnPropertyChanged("Insurances");
	}

	/// <summary>
	/// Returns true when something is wrong. Every check runs and adds its own line, so the user
	/// sees all problems at once.
	/// </summary>
	private bool comprovaCampsObligatoris()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (string.IsNullOrEmpty(CurrentUser.Name))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheName);
		}
		if (string.IsNullOrEmpty(CurrentUser.Surname1))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheFirstSurname);
		}
		if (string.IsNullOrEmpty(CurrentUser.Surname2))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheSecondSurname);
		}
		if (string.IsNullOrEmpty(CurrentUser.DocumentType))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheIdType);
		}
		if (string.IsNullOrEmpty(CurrentUser.Nif))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheIdNumber);
		}
		if (string.IsNullOrEmpty(CurrentUser.Address.Street))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheAddress);
		}
		if (string.IsNullOrEmpty(CurrentUser.Address.Number))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheNumber);
		}
		if (string.IsNullOrEmpty(CurrentUser.Address.Location.Town))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheLocality);
		}
		if (string.IsNullOrEmpty(CurrentUser.Address.PostalCode))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInThePostalCode);
		}
		if (string.IsNullOrEmpty(CurrentUser.Phones[0].Number))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheMobilePhone);
		}
		else
		{
			// Exactly nine digits: "123456789" passes, while "+34123456789" or "123 456 789" fail.
			string pattern = "^\\d{9}$";
			if (!Regex.IsMatch(CurrentUser.Phones[0].Number, pattern))
			{
				stringBuilder.AppendLine(Translations.Translations.MobilePhoneFormatNotValid);
			}
		}
		if (string.IsNullOrEmpty(CurrentUser.Address.Location.CountryName))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheCountry);
		}
		if (string.IsNullOrEmpty(CurrentUser.Address.Location.State))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheState);
		}
		if (string.IsNullOrEmpty(CurrentUser.Login))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheEmail);
		}
		if (!CurrentUser.BirthDate.HasValue)
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheDateOfBirth);
		}
		else if (CurrentUser.BirthDate >= DateTime.Now)
		{
			stringBuilder.AppendLine(Translations.Translations.BirthDateGreaterThanToday);
		}
		else if (DateTime.Now.Year - CurrentUser.BirthDate.Value.Year - ((DateTime.Now.Month > CurrentUser.BirthDate.Value.Month || (DateTime.Now.Month == CurrentUser.BirthDate.Value.Month && DateTime.Now.Day >= CurrentUser.BirthDate.Value.Day)) ? 0 : 1) < 16)
		{
			// Age in whole years: the year difference, less one if this year's birthday is still
			// ahead. For someone who turns 16 tomorrow it gives 15 and is refused; on the birthday
			// itself the Day >= check gives 16 and passes.
			stringBuilder.AppendLine(Translations.Translations.CannotSignupIfLess16YearsOld);
		}
		if (string.IsNullOrEmpty(CurrentUser.Sex))
		{
			stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheSex);
		}
		errorMessageFields = stringBuilder.ToString();
		OnPropertyChanged("errorMessageFields");
		// Each AppendLine adds a newline, so any single error makes the text non-empty.
		return !string.IsNullOrEmpty(errorMessageFields);
	}

	private async void ExecuteSignUpCommand()
	{
		SecureStorageService serviceStorage = DependencyService.Get<SecureStorageService>();
		CurrentUser.LastActivity = DateTime.Now;
		// Culture names use underscores here, e.g. "ca-ES" becomes "ca_ES".
		CurrentUser.Locale = Thread.CurrentThread.CurrentUICulture.ToString().Replace("-", "_");
		CurrentUser.Address.Location.CountryCode = "ES";
		emptyFieldsDetected = comprovaCampsObligatoris();
		OnPropertyChanged("emptyFieldsDetected");
		if (emptyFieldsDetected)
		{
			// emptyFieldsDetected stays true until ClosePopUpCommand clears it.
			return;
		}
		CurrentUser.LastActivity = DateTime.Now;
		if (string.IsNullOrEmpty(CurrentUser.Address.Location.CountryCode))
		{
			CurrentUser.Address.Location.CountryCode = "ES";
		}
		if (CurrentUser.Insured == null || CurrentUser.Insured.Insurance == null || CurrentUser.Insured.Insurance.Code == null)
		{
			// If no insurance is picked, or the blank placeholder with a null Code is chosen, no
			// Insured is sent at all.
			CurrentUser.Insured = null;
		}
		// Phones[1] is the optional second phone; it is dropped when empty so it is not sent, and
		// stays dropped when the form is sent again after a refusal.
		if (CurrentUser.Phones.Count > 1 && string.IsNullOrEmpty(CurrentUser.Phones[1].Number))
		{
			CurrentUser.Phones.RemoveAt(1);
		}
		bool withAppointment = false;
		if (serviceStorage.HasKey("appointmentNoLogin"))
		{
			// An appointment picked before login is stored as JSON; its type, formatted gap and,
			// when set, its insurance go along with the registration.
			Appointment appointment = JsonConvert.DeserializeObject<Appointment>(serviceStorage.GetValue("appointmentNoLogin"));
			RegisterObject.AppointmentType = appointment.Type;
			if (!string.IsNullOrEmpty(appointment.InsuranceCode))
			{
				RegisterObject.Insured = new Insured
				{
					Policy = null,
					Insurance = new Insurance
					{
						Code = appointment.InsuranceCode,
						Name = appointment.InsuranceName
					}
				};
			}
			RegisterObject.Gap = appointment.Gap.formatData();
			withAppointment = true;
		}
		RegisterObject.User = CurrentUser;
		SignUpResponse res = await registerUser();
		// No response (no network) is told as an operation that could not be done.
		if (res?.Valid != true)
		{
			ErrorMsgPopUp = res?.Message ?? Translations.Translations.CannotDoOperationTryAgainLater;
			ShowErrorPopUp = true;
			OnPropertyChanged("ErrorMsgPopUp");
			OnPropertyChanged("ShowErrorPopUp");
		}
		else
		{
			// The appointment chosen before signing up went with the registration, so it is removed
			// from storage only now; a refused registration keeps it for a retry.
			if (withAppointment)
				serviceStorage.DeleteKey("appointmentNoLogin");
			// Stores the email for later use; cancelPopUpAction writes the same key.
			DependencyService.Get<SecureStorageService>().SetValue("newRegisteredMail", CurrentUser.Login);
			await Application.Current.MainPage.Navigation.PushAsync(new SuccessSignUpPage(withAppointment, res.Message));
		}
	}

	public async Task<InsurancesResponse> getInsurances()
	{
		return await DependencyService.Get<CatalogRestAPIClientService>().GetInsurances();
	}

	public async Task<SignUpResponse> registerUser()
	{
		return await DependencyService.Get<UserRestAPIClientService>().RegisterUser(RegisterObject);
	}

	internal async void FindCityByPostalCode()
	{
		// When several cities share the postal code, the last one is used. An invalid or empty
		// result leaves the address fields untouched; a found one fills state, town and country
		// and raises CurrentUser so bound fields refresh.
		CitiesResponse citiesResponse = await DependencyService.Get<CatalogRestAPIClientService>().GetCitiesByPostalCode(CurrentUser.Address.PostalCode);
		if (citiesResponse?.Valid == true && citiesResponse.Cities.Count > 0)
		{
			City city = citiesResponse.Cities.Last();
			CurrentUser.Address.Location.State = city.Province;
			CurrentUser.Address.Location.Town = city.CityName;
			CurrentUser.Address.Location.CountryName = Translations.Translations.Spain;
			OnPropertyChanged("CurrentUser");
		}
	}

	/// <summary>
	/// Expression-bodied, so each read makes a new Command. Its parameter must be the SignUpPage,
	/// whose IsCheckingUser is cleared at the end. The one-second delay keeps the loading dialog up
	/// after the response arrives.
	/// </summary>
	public Command CheckUser => new Command<SignUpPage>(async (SignUpPage _delegate) =>
	{
		Dialog.ShowLoading(Translations.Translations.Loading);
		CheckUserRequest checkRequest = new CheckUserRequest();
		checkRequest.email = CurrentUser.Login;
		DefaultResponse checkResponse = await checkUser(checkRequest);
		await Task.Delay(1000);
		Dialog.HideLoading();
		if (checkResponse == null)
		{
			Dialog.Alert(Translations.Translations.CannotDoOperationTryAgainLater);
		}
		else
		{
			// An invalid response, or the messages not_found or email_not_valid, lets the user
			// register. just_migrated and any other valid message open a pop-up whose accept
			// registers with another email and whose cancel logs in.
			if (!checkResponse.Valid || checkResponse.Message == "not_found" || checkResponse.Message == "email_not_valid")
			{
				UserCanRegister = true;
			}
			else if (checkResponse.Message == "just_migrated")
			{
				openConfirmPopUp(Translations.Translations.EmailFromOldSystemDetected, Translations.Translations.ImportedMailYouWantToRegisterWithAnotherMailOrLogin, Translations.Translations.RegisterWitOtherMail, Translations.Translations.LogIn);
			}
			else
			{
				openConfirmPopUp(Translations.Translations.CannotRegister, Translations.Translations.ThisEmailAlreadyExistsInOurSystem, Translations.Translations.RegisterWitOtherMail, Translations.Translations.LogIn);
			}
		}
		_delegate.IsCheckingUser = false;
	});

	public async Task<DefaultResponse> checkUser(CheckUserRequest checkRequest)
	{
		return await DependencyService.Get<RecoverPasswordRestAPIClientService>().CheckUser(checkRequest);
	}

	public void closePopUpView()
	{
		ShowErrorPopUp = false;
		ShowConfirmPopUp = false;
		OnPropertyChanged("ShowErrorPopUp");
		OnPropertyChanged("ShowConfirmPopUp");
	}

	/// <summary>
	/// Accept text comes before cancel text in the parameters.
	/// </summary>
	public void openConfirmPopUp(string title, string msg, string accept, string cancel)
	{
		TitlePopUp = title;
		MsgPopUp = msg;
		AcceptTextPopUp = accept;
		CancelTextPopUp = cancel;
		ShowConfirmPopUp = true;
		OnPropertyChanged("TitlePopUp");
		OnPropertyChanged("MsgPopUp");
		OnPropertyChanged("AcceptTextPopUp");
		OnPropertyChanged("CancelTextPopUp");
		OnPropertyChanged("ShowConfirmPopUp");
	}

	public void acceptPopUpAction()
	{
		closePopUpView();
		// Leaves UserCanRegister false, so registration stays blocked until another email passes
		// CheckUser.
		UserCanRegister = false;
	}

	public void cancelPopUpAction()
	{
		// Unlike acceptPopUpAction, this does not hide the pop-up; it saves the email and sends
		// SessionOpened with this view model as sender.
		DependencyService.Get<SecureStorageService>().SetValue("newRegisteredMail", CurrentUser.Login);
		UserCanRegister = false;
		MessagingCenter.Instance.Send<BaseViewModel>(this, "SessionOpened");
	}
}
