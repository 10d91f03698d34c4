/*
 * Hosts the home screen and swaps its central content between sign-in, PIN entry and the dashboard
 * (TramitsView), or opens PIN setup as a modal, based on flags read from secure storage in the
 * constructor. While visible, it subscribes to MessagingCenter messages that reload the active
 * patient, show an access-limit pop-up or toggle the appointment-type pop-up flag. A one-minute
 * timer polls the immediate-appointment assistance status. That status is kept in
 * estatCitesInmediates and passed to the dashboard whenever the dashboard is shown. A side menu
 * slides in and out horizontally.
 */
#region Dependencies

using DralaNor.Classes.UI;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Utils;
using DralaNor.ViewModels;
using DralaNor.Views.MySpace;
using DralaNor.Views.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

#endregion Dependencies

namespace DralaNor.Views
{
	public partial class MySpacePage : ELNELORContentPage, IAlertByVM
	{
		/// <summary>
		/// Cleared in OnDisappearing so the polling timer returns false and stops at its next tick.
		/// </summary>
		private volatile bool checkImmediateAppointmentsButton = false;
		/// <summary>
		/// Generation counter raised on each OnAppearing. After two appearances it is 2, so a timer
		/// that captured 1 stops at its next tick.
		/// </summary>
		private int immediateAppointmentsTimer = 0;

		private ContentView currentContentView;
		private bool UserIsLoggedIn;
		private bool UserHadCreatedPIN;
		private bool AppIsLocked;
		private bool ForceShowSetupPIN;
		private bool InvalidPin;
		private string OpenAppointmentId;
		private bool PageAppeared;
		public Patient ActivePatient { get; set; }
		private AssistanceStatus _estatCitesInmediates { get; set; } = new AssistanceStatus(0);
        /// <summary>
        /// The setter always stores the value. Only while TramitsView is the current content does
        /// it push the value into that view and raise PropertyChanged; otherwise the value waits
        /// until ShowTramits reapplies it.
        /// </summary>
        public AssistanceStatus estatCitesInmediates
        {
			get
            {
				return _estatCitesInmediates;
            }
            set
            {
				_estatCitesInmediates = value;
				if (currentContentView?.GetType() == (typeof(TramitsView)))
				{
					(currentContentView as TramitsView).updateAssistanceStatus(value);
					OnPropertyChanged();
				}
			}
        }
        public bool openedPopUpAppointmentType { get; set; }

		private bool _toolbarVisible { get; set; }
		public bool toolbarVisible {
			get
			{
				return _toolbarVisible;
			}
			set
			{
				_toolbarVisible = value;
				OnPropertyChanged();
			}
		}
		private bool _ShowErrorPopUp { get; set; }
		/// <summary>
		/// Also raises a change for ErrorMsgPopUp so the bound message text refreshes whenever the
		/// pop-up is shown or hidden.
		/// </summary>
		public bool ShowErrorPopUp
		{
			get
			{
				return _ShowErrorPopUp;
			}
			set
			{
				_ShowErrorPopUp = value;
				OnPropertyChanged();
				OnPropertyChanged("ErrorMsgPopUp");
			}
		}
		public string ErrorMsgPopUp { get; set; } = Translations.Translations.In2448YouWillHaveAccess;
		public double DeviceWidth { get; set; }

		public bool menuToggled { get; set; }

		/// <summary>
		/// BindingContext is set to the page before InitializeComponent so XAML bindings resolve
		/// against these properties. The storage flags must be read before RenderComponents chooses
		/// the content.
		/// </summary>
		public MySpacePage(bool _forceShowSetupPIN = false, string _openAppointmentId = null) : base()
		{
			this.Section = new Section { Id = SectionIdentificator.HOME, Title = Translations.Translations.Home, IsRoot = true, Image = "", IsRestricted = false };
			ForceShowSetupPIN = _forceShowSetupPIN;


			this.OpenAppointmentId = _openAppointmentId;
			this.openedPopUpAppointmentType = false;
			this.BindingContext = this;
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

			SecureStorageService secureStorageService = Microsoft.Maui.Controls.DependencyService.Get<SecureStorageService>();
			if (secureStorageService.HasKey("active_patient"))
			{
				this.ActivePatient = JsonConvert.DeserializeObject<Patient>(secureStorageService.GetValue("active_patient"));
				OnPropertyChanged("ActivePatient");
			}

			// Logged in requires both a PIN and a main patient in storage. The app counts as
			// locked only when "locked" holds exactly "true".
			this.UserIsLoggedIn = secureStorageService.HasKey("pin") && secureStorageService.HasKey("main_patient");
			this.UserHadCreatedPIN = secureStorageService.HasKey("pin");
			this.AppIsLocked = secureStorageService.HasKey("locked") && secureStorageService.GetValue("locked") == "true";

            // The toolbar shows only for a logged-in user whose app is not locked.
            this.toolbarVisible = this.UserIsLoggedIn && !this.AppIsLocked;

            DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;

            // Starts the side menu off-screen at x = DeviceWidth over 500 ms. menuToggled false
            // matches that hidden position, which AnimateSideMenu relies on.
            sideMenu.TranslateTo(DeviceWidth, 0, 500);
            menuToggled = false;
            (sideMenu.Children.First() as SideMenu).ParentPage = this;

            RenderComponents();
		}

		/// <summary>
		/// Takes the first matching case: forced PIN setup, sign-in, PIN setup, PIN entry, then the
		/// dashboard. For example, with "pin" and "main_patient" stored and "locked" set to "true",
		/// it shows SignInPINView with the pending appointment id.
		/// </summary>
		private void RenderComponents()
		{
			// The refresh is not awaited, so the choice below uses the values read in the
			// constructor.
			this.UpdateLocalActivePatientIfNeeded().GetAwaiter();

			if (this.ForceShowSetupPIN)
			{
				this.ShowSetupPIN();
				return;
			}

			if (!this.UserIsLoggedIn)
			{
				this.ShowSignIn();
				return;
			}

			if (!this.UserHadCreatedPIN)
			{
				this.ShowSetupPIN();
				return;
			}

			if (this.AppIsLocked)
			{
				this.ShowEnterPIN(this.OpenAppointmentId);
				return;
			}

			this.ShowTramits(this.OpenAppointmentId);
		}

		/// <summary>
		/// Runs only when PIN, main patient and active patient are all stored. It then fetches the
		/// active patient from the server and overwrites the stored JSON. A null result leaves
		/// storage as it was, and the ActivePatient property is not touched here.
		/// </summary>
		private async Task UpdateLocalActivePatientIfNeeded()
		{
			SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
			if (secureStorage.HasKey("pin") && secureStorage.HasKey("main_patient") && secureStorage.HasKey("active_patient"))
			{
				PatientsRestAPIClientService patientsRestAPIClientService = DependencyService.Get<PatientsRestAPIClientService>();
				Patient patient = await patientsRestAPIClientService.GetActivePatient();
				if (patient != null)
				{
					secureStorage.SetValue("active_patient", JsonConvert.SerializeObject(patient));
				}
			}
		}

        public override bool ContentIsRestricted()
        {
            // True only while TramitsView is the displayed content; the type is compared by name.
            return ContentContainer.Content == currentContentView && currentContentView.GetType().Name == typeof(TramitsView).Name;
        }
        private void OnChangeActivePatient(object sender, EventArgs args)
		{
			if (this.Navigation.NavigationStack.Count == 0)
			{
				return;
			}

			this.ContentIsRestricted();
        }
		
		/// <summary>
		/// Reloads ActivePatient from the stored JSON. With no stored key, the previous value
		/// stays.
		/// </summary>
		public void LoadActivePatient()
		{
	
			SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
			if (secureStorage.HasKey("active_patient"))
			{
				String json = secureStorage.GetValue("active_patient");
				ActivePatient = JsonConvert.DeserializeObject<Patient>(json);

				OnPropertyChanged("ActivePatient");
			}
		}

        protected override void OnAppearing()
        {
			base.OnAppearing();
			// Starts the loading animation on the dispatcher 25 ms after appearing begins.
			Application.Current.Dispatcher.Dispatch(async () =>
			{
				await Task.Delay(25);
				loadingImg.IsAnimationPlaying = true;
			});
            this.ContentIsRestricted();
			Device.BeginInvokeOnMainThread(async () => {
				await Task.Delay(300);
			});

			// Each subscription is removed before being added again, so repeated appearances do
			// not register the handler twice.
			MessagingCenter.Unsubscribe<HTTPClientService>(this, "ActivePatientHasChanged");
			MessagingCenter.Subscribe<HTTPClientService>(this, "ActivePatientHasChanged", (obj) =>
			{
				LoadActivePatient();
			});

			MessagingCenter.Unsubscribe<SuccessSetupPINPage>(this, "MessageNoDataUntil2448");
			MessagingCenter.Subscribe<SuccessSetupPINPage>(this, "MessageNoDataUntil2448", async (obj) =>
			{
				var secureStorage = DependencyService.Get<SecureStorageService>();
				// The access-limit pop-up is pushed modally only when the stored AccessLevel is
				// "BASIC". Messages from SuccessSetupPINPage and from SignInPINViewModel lead to
				// the same check.
				if (secureStorage.HasKey("AccessLevel")
				&& secureStorage.GetValue("AccessLevel") == "BASIC")
				{
					var popUp = new PopUpPage(true, Translations.Translations.In2448YouWillHaveAccessTitle, Translations.Translations.In2448YouWillHaveAccess);
					await Application.Current.MainPage.Navigation.PushModalAsync(popUp);
				}
			});

			MessagingCenter.Unsubscribe<SignInPINViewModel>(this, "MessageNoDataUntil2448");
			MessagingCenter.Subscribe<SignInPINViewModel>(this, "MessageNoDataUntil2448", async (obj) =>
			{
				var secureStorage = DependencyService.Get<SecureStorageService>();
				if (secureStorage.HasKey("AccessLevel")
				&& secureStorage.GetValue("AccessLevel") == "BASIC")
                {
					var popUp = new PopUpPage(true, Translations.Translations.In2448YouWillHaveAccessTitle, Translations.Translations.In2448YouWillHaveAccess);
					await Application.Current.MainPage.Navigation.PushModalAsync(popUp);
				}

			});

            MessagingCenter.Unsubscribe<PatientsManagmentViewModel>(this, "ActivePatientHasChanged");
            MessagingCenter.Subscribe<PatientsManagmentViewModel>(this, "ActivePatientHasChanged", (obj) =>
            {
                LoadActivePatient();
            });

			// These two subscriptions are not removed first here; OnDisappearing removes them
			// instead.
			MessagingCenter.Subscribe<TramitsView>(this, "ShowPopUpAppointmentType", (obj) =>
			{
				openedPopUpAppointmentType = true;
				OnPropertyChanged("openedPopUpAppointmentType");
			});
            MessagingCenter.Subscribe<SelectAppointmentTypeView>(this, "ClosePopUpAppointmentType", (obj) =>
            {
				openedPopUpAppointmentType = false;
				OnPropertyChanged("openedPopUpAppointmentType");
			});
			// A new timer starts on every appearance; one from an earlier appearance stops at its
			// next tick, even when the flag is set again.
			this.checkImmediateAppointmentsButton = true;
			int timer = ++this.immediateAppointmentsTimer;
			// Returning true keeps the one-minute timer running. With no active patient it skips
			// the check but keeps ticking.
			this.Dispatcher.StartTimer(new TimeSpan(0, 1, 0), () =>
			{
				if(checkImmediateAppointmentsButton && timer == this.immediateAppointmentsTimer)
                {
                    if (this.ActivePatient != null)
                    {
                        this.comprovaCitesInmediates();
                    }
                    return true;
				}
				return false;
			});
            // Checks once right away instead of waiting for the first tick.
            if (this.ActivePatient != null)
            {
                this.comprovaCitesInmediates();
            }
        }
		/// <summary>
		/// A null or invalid response keeps the previous status, but PropertyChanged is raised
		/// either way.
		/// </summary>
		private async void comprovaCitesInmediates()
        {
			PatientsRestAPIClientService patientsService = DependencyService.Get<PatientsRestAPIClientService>();
			AssistenceStatusResponse responseStatus = await patientsService.GetAssistenceStatus();
            if (responseStatus != null )
            {
				if (responseStatus.Valid)
				{
					this.estatCitesInmediates = new AssistanceStatus(responseStatus.options);
				}
			}
			OnPropertyChanged("estatCitesInmediates");
		}
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
			// Resets the appointment-type pop-up flag so the pop-up is closed when the page shows
			// again.
			this.openedPopUpAppointmentType = false;
			this.OnPropertyChanged("openedPopUpAppointmentType");
            MessagingCenter.Unsubscribe<TramitsView>(this, "ShowPopUpAppointmentType");
            MessagingCenter.Unsubscribe<SelectAppointmentTypeView>(this, "ClosePopUpAppointmentType");
			this.checkImmediateAppointmentsButton = false;
        }
        private void OnTramitsTabSelected(object sender, EventArgs args)
		{
		}

		public void ShowSignIn()
		{
			// Replaces the content with a new sign-in view and gives the container bounds (0, 0,
			// 1, 1).
			this.currentContentView = new SignInView(this);
			this.StackLayoutContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 1));
			this.ContentContainer.Content = currentContentView;
		}

		public void ShowEnterPIN(string openAppointmentId = null)
		{
			this.currentContentView = new SignInPINView(this, openAppointmentId);
			this.StackLayoutContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 1));
			this.ContentContainer.Content = currentContentView;
		}

		public void ShowSetupPIN()
		{
			// Pushes SetupPINPage modally inside its own NavigationPage. The push is not awaited,
			// so callers return before it finishes.
			Navigation.PushModalAsync(new NavigationPage(new SetupPINPage(this)));
		}

		public void ShowTramits(string openAppointmentId = null)
		{
			// Unlike sign-in and PIN entry, this shows the toolbar and navigation bar and gives
			// the container a height of 0.9 instead of 1.
			this.popUp.refresh();
			this.toolbarVisible = true;
			NavigationPage.SetHasNavigationBar(this, true);

			this.currentContentView = new TramitsView(this);
			// Assigning the property to itself runs the setter again now that TramitsView is
			// current, which pushes the stored status into the new view.
			this.estatCitesInmediates = this.estatCitesInmediates;
			this.StackLayoutContainer.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rect(0, 0, 1, 0.9));
			this.ContentContainer.Content = currentContentView;

			// A pending appointment opens AppointmentsPage on top, dispatched to the main thread
			// after the dashboard is set.
			if(openAppointmentId != null)
            {
				Device.BeginInvokeOnMainThread(async () => {
					await Navigation.PushAsync(new AppointmentsPage(openAppointmentId));
				});
			}
		}

		public void ShowInfoEspaiELNELOR()
		{
			// Both info and password recovery open as modals in a NavigationPage whose bar uses
			// the PrimaryColor resource.
			Navigation.PushModalAsync(new NavigationPage(new InfoEspaiELNELORPage()) { BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"] });
		}

		public void ShowRecoverPassword()
		{
			Navigation.PushModalAsync(new NavigationPage(new RecoverPasswordPage()) { BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"] });
		}

		private async void ShowNotifications(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new NotificationsPage());
		}

        /// <summary>
        /// Toggles between x = DeviceWidth (hidden) and x = 0 (shown) over 500 ms. The flag flips
        /// only after the animation completes.
        /// </summary>
        public async override void AnimateSideMenu(object sender, EventArgs e)
        {
            var finalX = DeviceWidth;
            if(menuToggled)
            {
				await sideMenu.TranslateTo(finalX, 0, 500);
				menuToggled = !menuToggled;
			} else
            {
				await sideMenu.TranslateTo(0, 0, 500);
				menuToggled= !menuToggled;
			}
		}
        public void closePopUpView()
        {
            // Hides the error pop-up through its setter, which also refreshes ErrorMsgPopUp.
            ShowErrorPopUp = false;
            OnPropertyChanged("ShowErrorPopUp");
        }
    }
}
