using System;
using System.Linq;
using Acr.UserDialogs;
using DralaNor.Classes.UI;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Utils;
using DralaNor.ViewModels;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.PlatformConfiguration;
#if IOS
using Microsoft.Maui.Platform;
#endif

using Newtonsoft.Json;

namespace DralaNor.Views.MySpace
{
    public class OnSelectedAppointmentEventArgs : EventArgs
    {
        public string AppointmentId { get; set; }
    }
    public partial class AppointmentsPage : ELNELORContentPage, IAlertByVM, IConfirmByVM
    {
        bool archivedAppointmentsLoaded = false;
        bool patientsLoaded = false;
        private string PatientId;
        NoAppointmentsView noAppointmentsView;
        UpcomingAppointmentsView upcomingAppointmentsView;
        ArchivedAppointmentsView archivedAppointmentsView;
        private string _initialAppointmentId;
        private ScheduleAppointmentPage activeScheduleAppointmentPage;
        private bool _confirmReuseAppointment { get; set; }
        public bool confirmReuseAppointment
        {
            get
            {
                return _confirmReuseAppointment;
            }
            set
            {
                _confirmReuseAppointment = value;
                OnPropertyChanged("confirmReuseAppointment");
            }
        }

        public Appointment activatedAppointment { get; set; }  
        public bool _ShowErrorPopUp { get; set; }
        public bool ShowErrorPopUp
        {
            get
            {
                return _ShowErrorPopUp;
            }
            set
            {
                _ShowErrorPopUp = value;
                OnPropertyChanged("ErrorMsgPopUp");
                OnPropertyChanged("ShowErrorPopUp");
            }
        }
        public string ErrorMsgPopUp { get; set; } = "";
        public double DeviceWidth{ get; set; }
        public bool menuToggled {get;set;}
        public string TitlePopUp { get; set; }
        public string MsgPopUp { get; set; }
        public string CancelTextPopUp { get; set; }
        public string AcceptTextPopUp { get; set; }
        public bool ShowPopUp { get; set; }
        public bool showMySpaceToolbar { get; set; } = true;
        public Appointment appointmentClicked { get; set; }
        private bool isEditingAppointment { get; set; }

        ContentView activeContentView;
        StackLayout scrollLayoutContainer;

        ScheduleAppointmentViewModel ScheduleAppointmentViewModel;

        public AppointmentsPage(string _initialAppointmentId = null)
        {
			Console.WriteLine("Creació vistes Appointments " + DateTime.Now.ToString("HH:mm:ss.fff"));

			this._initialAppointmentId = _initialAppointmentId;
			noAppointmentsView = new NoAppointmentsView(this);
            upcomingAppointmentsView = new UpcomingAppointmentsView(this, PatientId);
            archivedAppointmentsView = new ArchivedAppointmentsView(this, PatientId);

			Console.WriteLine("Fi Creació vistes Appointments " + DateTime.Now.ToString("HH:mm:ss.fff"));

			//Configuració Page
			BindingContext = this;

			InitializeComponent();
			InitializePageConfiguration();
            MainThread.BeginInvokeOnMainThread(() =>
            {
				ScheduleAppointmentViewModel = new ScheduleAppointmentViewModel(null, null);
				popUpCancel.BindingContext = ScheduleAppointmentViewModel;
			});

		}

		private void InitializePageConfiguration()
        {
			Section = new Section()
			{
				Id = SectionIdentificator.ARCHIVED_APPOINTMENTS,
				Title = Translations.Translations.ArchivedAppointments,
				IsRoot = true,
				Image = "cites_anteriors_icon",
				IsRestricted = true
			};

			NavigationPage.SetBackButtonTitle(this, "");

			Title = Translations.Translations.YourAppointments;

			//Afegir la vista de visualització del llistat inicial
			activeContentView = new ContentView
			{
				BackgroundColor = Colors.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = upcomingAppointmentsView
			};

			scrollLayoutContainer = new StackLayout
			{
				Spacing = 0,
				BackgroundColor = Colors.Transparent,
				Margin = new Thickness(0, 0, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			scrollLayoutContainer.Children.Add(activeContentView);

			ContentContainer.Content = scrollLayoutContainer;
			DeviceWidth = DeviceDisplay.MainDisplayInfo.Width;
			sideMenu.TranslateTo(DeviceWidth, 0, 500);
			menuToggled = false;
			var sideMenuObject = sideMenu.Children.First() as SideMenu;
			sideMenuObject.ParentPage = this;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			MessagingCenter.Subscribe<ArchivedAppointmentItemView, Appointment>(this, "reuseAppointment", (obj, cita) =>
			{
				confirmReuseAppointment = true;
				cita.UUID = null;
				activatedAppointment = cita;
			});

			MessagingCenter.Subscribe<App>((App)App.Current, "hideLoading", (obj) =>
			{
				UserDialogs.Instance.HideLoading();
			});

			MessagingCenter.Subscribe<ArchivedAppointmentItemView, Appointment>(this, "openReceipt", async (obj, cita) =>
			{
				UserDialogs.Instance.ShowLoading(Translations.Translations.GettingReceipt);
				DependencyService.Get<AppointmentsRestAPIClientService>().OpenJustificationFile(App.deviceId, cita.ProofUUID);
			});

			MessagingCenter.Subscribe<AppointmentItemView, Appointment>(this, "modifyAppointment", (obj, cita) =>
			{
				if (isEditingAppointment)
					return;

				showScheduleAppointment(cita);
			});

			MessagingCenter.Subscribe<AppointmentItemView, Appointment>(this, "showPopUpCancelAppointment", (obj, cita) =>
			{
				ScheduleAppointmentViewModel.appointment = cita;
				ScheduleAppointmentViewModel.CancelAppointmentCommand.Execute(null);
			});

			MessagingCenter.Subscribe<AppointmentItemView, string>(this, "showPopUp", (obj, msg) =>
			{
				ErrorMsgPopUp = msg;
				ShowErrorPopUp = true;
			});

			MessagingCenter.Subscribe<UpcomingAppointmentsViewModel, bool>(this, "noAppointmentsToShow", (obj, noHiHaAppointments) =>
			{
				if (noHiHaAppointments && activeContentView.Content.GetType() == typeof(UpcomingAppointmentsView))
					activeContentView.Content = noAppointmentsView;
			});

			MessagingCenter.Unsubscribe<ScheduleAppointmentViewModel>(this, "refreshAppointments");
			MessagingCenter.Subscribe<ScheduleAppointmentViewModel>(this, "refreshAppointments", async (obj) =>
			{
				await upcomingAppointmentsView.LoadAppointments(true);
			});
		}

		private void LoadData()
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				UserDialogs.Instance.ShowLoading("Carregant cites...");
			});

			if (!patientsLoaded)
			{
				patientsLoaded = true;
				UpdateLocalActivePatientIfNeeded().GetAwaiter();
			}

			var secureStorage = DependencyService.Get<SecureStorageService>();

			if (secureStorage.HasKey("active_patient", false))
			{
				Task.Run(async () =>
				{

					if (activeContentView.Content.GetType() == typeof(UpcomingAppointmentsView))
					{
						await upcomingAppointmentsView.LoadAppointments(true);
					}
					else if (activeContentView.Content.GetType() == typeof(ArchivedAppointmentsView))
					{
						await archivedAppointmentsView.LoadAppointments(true);
					}

					// Reset initial appoitment when it was already selected
					if (_initialAppointmentId != null)
					{
						_initialAppointmentId = null;
					}

					MainThread.BeginInvokeOnMainThread(() =>
					{
						UserDialogs.Instance.HideLoading();
					});
				});
			}
			else
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					UserDialogs.Instance.HideLoading();
				});
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<ArchivedAppointmentItemView, Appointment>(this, "reuseAppointment");
			MessagingCenter.Unsubscribe<App>((App)App.Current, "hideLoading");
			MessagingCenter.Unsubscribe<ArchivedAppointmentItemView, Appointment>(this, "openReceipt");
			MessagingCenter.Unsubscribe<AppointmentItemView, Appointment>(this, "modifyAppointment");
			MessagingCenter.Unsubscribe<AppointmentItemView, Appointment>(this, "showPopUpCancelAppointment");
			MessagingCenter.Unsubscribe<AppointmentItemView, string>(this, "showPopUp");
			MessagingCenter.Unsubscribe<UpcomingAppointmentsViewModel, bool>(this, "noAppointmentsToShow");
			MessagingCenter.Unsubscribe<NotificationsClientService>(this, "UpdateNotificationsBadge");
		}

		async Task UpdateLocalActivePatientIfNeeded()
		{
			var secureStorage = DependencyService.Get<SecureStorageService>();
			var patientsApiService = DependencyService.Get<PatientsRestAPIClientService>();

			if (secureStorage.HasKey("pin") && secureStorage.HasKey("main_patient") && secureStorage.HasKey("active_patient"))
			{
				var activePatient = await patientsApiService.GetActivePatient();
				if (activePatient != null)
				{
					secureStorage.SetValue("active_patient", JsonConvert.SerializeObject(activePatient));
				}
			}
		}


		public override bool ContentIsRestricted()
		{
			return true;
		}

		internal void showScheduleAppointment(Appointment _appointment) 
		{
			isEditingAppointment = true;
			activeScheduleAppointmentPage = new ScheduleAppointmentPage(_appointment);
			Device.BeginInvokeOnMainThread(async () =>
			{
				await Application.Current.MainPage.Navigation.PushAsync(activeScheduleAppointmentPage);
				isEditingAppointment = false;
			});
        }

        public async void showUpcomingAppointments(){
            AbsoluteLayout.SetLayoutBounds(ContentContainer, new Rect(0, 0, 1, 0.9));
            ContentContainer.ScrollToAsync(0, 0, false);
            activeContentView.Content = upcomingAppointmentsView;
            
            LoadData();
            
            showMySpaceToolbar = true;

            OnPropertyChanged("showMySpaceToolbar");
            this.Title = Translations.Translations.YourAppointments;
        }
        public void showArchivedAppointments(){
            AbsoluteLayout.SetLayoutBounds(ContentContainer, new Rect(0, 0, 1, 1));
            ContentContainer.ScrollToAsync(0, 0, false);
            activeContentView.Content = archivedAppointmentsView;

            LoadData();

            showMySpaceToolbar = false;

            OnPropertyChanged("showMySpaceToolbar");
            this.Title = Translations.Translations.AppointmentsHistoryTitle;
        }

        async void ShowNotifications(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new DralaNor.Views.NotificationsPage());
        }

		public void closePopUpView()
		{
			ShowErrorPopUp = false;
			this.ShowPopUp = false;
			OnPropertyChanged("ShowErrorPopUp");
			OnPropertyChanged("ShowPopUp");
		}

		public void openConfirmPopUp(string title, string msg, string accpet, string cancel)
		{
			this.TitlePopUp = title;
			this.MsgPopUp = msg;
			this.AcceptTextPopUp = accpet;
			this.CancelTextPopUp = cancel;
			this.ShowPopUp = true;
			OnPropertyChanged("TitlePopUp");
			OnPropertyChanged("MsgPopUp");
			OnPropertyChanged("AcceptTextPopUp");
			OnPropertyChanged("CancelTextPopUp");
			OnPropertyChanged("ShowPopUp");
		}

		public void acceptPopUpAction()
		{
			UserDialogs.Instance.ShowLoading(Translations.Translations.GettingReceipt);
			DependencyService.Get<AppointmentsRestAPIClientService>().OpenJustificationFile(App.deviceId, appointmentClicked.ProofUUID);
			closePopUpView();
		}

		public void cancelPopUpAction()
		{
			closePopUpView();
		}
        public override async void AnimateSideMenu(object sender, EventArgs e){
            double startPos = DeviceWidth;
            if(menuToggled){
                await sideMenu.TranslateTo(startPos, 0, 500);
                menuToggled = !menuToggled;
            }
            else
            {
                await sideMenu.TranslateTo(0, 0, 500);
                menuToggled = !menuToggled;
            }
        }
	}


}
