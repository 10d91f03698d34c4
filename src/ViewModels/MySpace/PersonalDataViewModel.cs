/*
 * Loads, validates and saves the signed-in user's personal data. Nothing is fetched in the
 * constructor. LoadUserInfo fills the insurance catalogue and OriginalUser, reshapes phones and
 * insurance to fit the form, and binds a clone as CurrentUser, which the other methods then read.
 * ExecuteModifyUser checks CurrentUser with comprovaCampsObligatoris, strips placeholder values,
 * sends it, shows a result page and reloads. CheckIfUserChanged compares the clone with the
 * original so the page can ask before leaving; the confirm pop-up members end in acceptPopUpAction
 * popping the page.
 */
using DralaNor.Models;
using DralaNor.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using Acr.UserDialogs;
using Microsoft.Maui.Controls;
using System.Linq;
using DralaNor.Utils;
using DralaNor.Translations;
using System.Windows.Input;

namespace DralaNor.ViewModels.MySpace
{
    public class PersonalDataViewModel : BaseViewModel, IConfirmByVM
    {
        public string Username { get; set; }
        /// <summary>
        /// Snapshot from the last load; only CheckIfUserChanged compares against it.
        /// </summary>
        private User OriginalUser { get; set; }
        public User CurrentUser { get; set; }
        public List<Insurance> Insurances { get; set; }
        /// <summary>
        /// Title of the pop-up shown when saving fails.
        /// </summary>
        public string errorTitle { get; set; } = Translations.Translations.CouldNotCompleteUpdatePersonalData;

        public ICommand ModifyUserCommand { get; set; }
        public ICommand ClosePopUpCommand { get; set; }

        /// <summary>
        /// True while the missing-fields pop-up is shown. errorMessageFields holds its text, one
        /// line per problem.
        /// </summary>
        public bool emptyFieldsDetected { get; set; }
        public string errorMessageFields { get; set; }

        /// <summary>
        /// Result of the last CheckIfUserChanged; acceptPopUpAction resets it.
        /// </summary>
        public bool modifiedFields { get; set; }
        public string TitlePopUp { get; set; }
        public string MsgPopUp { get; set; }
        public string AcceptTextPopUp { get; set; }
        public string CancelTextPopUp { get; set; }
        public bool ShowPopUp { get; set; }
        public Section pageToNavigate { get; set; }


        public PersonalDataViewModel()
        {
            ModifyUserCommand = new Command(async () => await ExecuteModifyUser());
            // Hides the missing-fields pop-up without clearing its message.
            ClosePopUpCommand = new Command(() =>
            {
                emptyFieldsDetected = false;
                OnPropertyChanged("emptyFieldsDetected");
            });
        }

        /// <summary>
        /// On an invalid response, Insurances keeps its previous value, which is null before any
        /// successful load.
        /// </summary>
        private async Task LoadInsurances()
        {
            InsurancesResponse insurancesResponse = await getInsurances();
            if (insurancesResponse?.Valid == true)
            {
                Insurances = insurancesResponse.Insurances;
                // A blank entry with a null code stands for "no insurance"; ExecuteModifyUser
                // turns that choice into a null Insured.
                Insurances.Insert(0, new Insurance { Code = null, Name = "" });
            }

            OnPropertyChanged("Insurances");
        }

        /// <summary>
        /// Called again after every save attempt, so OriginalUser and CurrentUser are rebuilt from
        /// the server each time.
        /// </summary>
        public async Task LoadUserInfo()
        {
            UserDialogs.Instance.ShowLoading(Translations.Translations.GettingPersonalData);
            await LoadInsurances();
            UserResponse userResponse = await getUserInfo();
            OriginalUser = userResponse.user;
            // The form expects exactly two phones, mobile at index 0 and landline at index 1: with
            // two or more the list order is reversed, with one a blank landline is appended, and
            // with none a blank mobile comes first.
            if (OriginalUser.Phones.Count == 0) { OriginalUser.Phones.Add(new Phone { Type = "MOBILE", Number = "" }); }
            if (OriginalUser.Phones.Count > 1) { OriginalUser.Phones.Reverse(); }
            else { OriginalUser.Phones.Add(new Phone { Type = "LANDLINE", Number = "" }); }
            Username = userResponse.user.FullName;
            // Matching by code swaps in the catalogue's own Insurance object for that code, so the
            // user's choice is one of the items in Insurances.
            if(OriginalUser.Insured != null && OriginalUser.Insured.Insurance != null)
            {
                // If the catalogue did not load or lacks the code, the user's own insurance is kept.
                OriginalUser.Insured.Insurance = Insurances?.FirstOrDefault(x => x.Code == OriginalUser.Insured.Insurance.Code) ?? OriginalUser.Insured.Insurance;
            } else
            {
                // With no insurance, the form gets the same blank values as the catalogue's first
                // entry, so it starts on "no insurance".
                OriginalUser.Insured = new Insured() { Insurance = new Insurance { Code = null, Name = "" }, Policy = "" };
            }
            // CurrentUser is the copy the form edits; OriginalUser stays as loaded for
            // CheckIfUserChanged.
            CurrentUser = (User)OriginalUser.Clone();
            OnPropertyChanged("CurrentUser");
            OnPropertyChanged("Username");
            UserDialogs.Instance.HideLoading();
        }

        public async Task ExecuteModifyUser()
        {
            // Defaults are applied before validation, so a missing country code never blocks
            // saving.
            CurrentUser.LastActivity = DateTime.Now;
            if (string.IsNullOrEmpty(CurrentUser.Address.Location.CountryCode)) { CurrentUser.Address.Location.CountryCode = "ES"; }
            // When fields are missing, the pop-up is shown and nothing is sent.
            emptyFieldsDetected = comprovaCampsObligatoris();
            OnPropertyChanged("emptyFieldsDetected");
            if (!emptyFieldsDetected)
            {
                // Also clears an insured whose chosen insurance is the blank entry.
                if (CurrentUser.Insured == null || CurrentUser.Insured.Insurance.Code == null) { CurrentUser.Insured = null; }
                // After LoadUserInfo, index 1 is the landline, and an empty landline is dropped
                // rather than sent blank. The mobile at index 0 has already been required by
                // validation.
                if (string.IsNullOrEmpty(CurrentUser.Phones[1].Number)) { CurrentUser.Phones.RemoveAt(1); }
                UserDialogs.Instance.ShowLoading(Translations.Translations.ModifyingUser);

                UserResponse response = await modifyUser();

                UserDialogs.Instance.HideLoading();
                if (response?.Valid == true)
                    await Application.Current.MainPage.Navigation.PushModalAsync(new PopUpPage(false, Translations.Translations.PersonalDataChanged, Translations.Translations.PersonalDataModifiedSuccessfully));
                else
                    await Application.Current.MainPage.Navigation.PushModalAsync(new PopUpPage(true, errorTitle, Translations.Translations.CannotDoOperationTryAgainLater));
                // Reloads after either outcome, so the form shows the server's data and the phone
                // list gets its two entries back.
                await LoadUserInfo();
            }
        }

        /// <summary>
        /// Returns true when at least one problem was found; each missing or invalid field appends
        /// one translated line to errorMessageFields. Address, Address.Location and Phones[0] must
        /// exist; LoadUserInfo guarantees the phone.
        /// </summary>
        private bool comprovaCampsObligatoris()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (string.IsNullOrEmpty(CurrentUser.Name)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheName);
            if (string.IsNullOrEmpty(CurrentUser.Surname1)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheFirstSurname);
            if (string.IsNullOrEmpty(CurrentUser.Surname2)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheSecondSurname);
            if (string.IsNullOrEmpty(CurrentUser.DocumentType)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheIdType);
            if (string.IsNullOrEmpty(CurrentUser.Nif)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheIdNumber);
            if (string.IsNullOrEmpty(CurrentUser.Address.Street)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheAddress);
            if (string.IsNullOrEmpty(CurrentUser.Address.Number)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheNumber);
            if (string.IsNullOrEmpty(CurrentUser.Address.Location.State)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheState);
            if (string.IsNullOrEmpty(CurrentUser.Address.Location.Town)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheLocality);
            if (string.IsNullOrEmpty(CurrentUser.Address.PostalCode)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInThePostalCode);
            if (string.IsNullOrEmpty(CurrentUser.Phones[0].Number)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheMobilePhone);
            if (string.IsNullOrEmpty(CurrentUser.Address.Location.CountryName)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheCountry);
            if (string.IsNullOrEmpty(CurrentUser.Login)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheEmail);
            // Only one birth-date message is given: missing, not before now, or under sixteen. Age
            // is the year difference, minus one if this year's birthday has not come yet. For
            // example, a year difference of 16 with the birthday next month gives 15, which is
            // rejected. On the birthday itself, month and day match, so the age is 16 and
            // accepted.
            if (!CurrentUser.BirthDate.HasValue) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheDateOfBirth);
            else if (CurrentUser.BirthDate >= DateTime.Now) stringBuilder.AppendLine(Translations.Translations.BirthDateGreaterThanToday);
            else if(DateTime.Now.Year - CurrentUser.BirthDate.Value.Year - ((DateTime.Now.Month > CurrentUser.BirthDate.Value.Month || (DateTime.Now.Month == CurrentUser.BirthDate.Value.Month && DateTime.Now.Day >= CurrentUser.BirthDate.Value.Day)) ? 0 : 1) < 16) stringBuilder.AppendLine(Translations.Translations.CannotSignupIfLess16YearsOld);
            if (string.IsNullOrEmpty(CurrentUser.Sex)) stringBuilder.AppendLine(Translations.Translations.NeedToFillInTheSex);
            errorMessageFields = stringBuilder.ToString();
            OnPropertyChanged("errorMessageFields");
            // The text is empty exactly when no line was appended.
            return !string.IsNullOrEmpty(errorMessageFields);
        }

        public async Task<InsurancesResponse> getInsurances()
        {
            CatalogRestAPIClientService catalogRestAPIClientService = DependencyService.Get<CatalogRestAPIClientService>();
            return await catalogRestAPIClientService.GetInsurances();
        }

        public async Task<UserResponse> getUserInfo()
        {
            UserRestAPIClientService userRestAPIClientService = DependencyService.Get<UserRestAPIClientService>();
            return await userRestAPIClientService.GetUserInfo();
        }

        public async Task<UserResponse> modifyUser()
        {
            UserRestAPIClientService userRestAPIClientService = DependencyService.Get<UserRestAPIClientService>();
            return await userRestAPIClientService.ModifyUser(CurrentUser);
        }

        internal async void FindCityByPostalCode()
        {
            CatalogRestAPIClientService catalogRestAPIClientService = DependencyService.Get<CatalogRestAPIClientService>();
            // Uses the postal code as currently typed in the form.
            CitiesResponse cities = await catalogRestAPIClientService.GetCitiesByPostalCode(CurrentUser.Address.PostalCode);
            if (cities?.Valid == true && cities.Cities.Count > 0)
            {
                // When several cities share the postal code, the last one in the response is
                // taken.
                City city = cities.Cities.Last();
                CurrentUser.Address.Location.State = city.Province;
                CurrentUser.Address.Location.Town = city.CityName;
                // Raised for CurrentUser as a whole, since State and Town are set on nested
                // objects.
                OnPropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// Stops comparing at the first difference. Floor and Letter count as changes even though
        /// they are not required; CountryCode, LastActivity and phone types are not compared. Reads
        /// Phones[1] and Insured.Insurance, which LoadUserInfo always creates on the loaded user.
        /// </summary>
        internal bool CheckIfUserChanged()
        {
            modifiedFields = false;
            if (!modifiedFields && OriginalUser.Name != CurrentUser.Name) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Surname1 != CurrentUser.Surname1) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Surname2 != CurrentUser.Surname2) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.DocumentType != CurrentUser.DocumentType) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Nif != CurrentUser.Nif) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Street != CurrentUser.Address.Street) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Number != CurrentUser.Address.Number) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Floor != CurrentUser.Address.Floor) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Letter != CurrentUser.Address.Letter) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.PostalCode != CurrentUser.Address.PostalCode) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Phones[0].Number != CurrentUser.Phones[0].Number) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Phones[1].Number != CurrentUser.Phones[1].Number) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Location.CountryName != CurrentUser.Address.Location.CountryName) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Location.State != CurrentUser.Address.Location.State) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Address.Location.Town != CurrentUser.Address.Location.Town) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Login != CurrentUser.Login) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.BirthDate != CurrentUser.BirthDate) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Sex != CurrentUser.Sex) { modifiedFields = true; }
            if (!modifiedFields && OriginalUser.Insured.Insurance.Code != CurrentUser.Insured.Insurance.Code) { modifiedFields = true; }
            return modifiedFields;
        }

        /// <summary>
        /// Fills the confirm pop-up texts and shows it. Accepting leaves the page; cancelling only
        /// hides the pop-up.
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

        public void closePopUpView()
        {
            ShowPopUp = false;
            OnPropertyChanged("ShowPopUp");
        }

        public async void acceptPopUpAction()
        {
            // Cleared so the page being left no longer counts as having unsaved changes.
            modifiedFields = false;
            // Pops the current page from the main page's navigation stack.
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        public void cancelPopUpAction()
        {
            closePopUpView();
        }
    }
}
