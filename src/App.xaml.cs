using Plugin.Firebase.CloudMessaging.EventArgs;

namespace DralaNor
{
    using Acr.UserDialogs;
#if ANDROID
    using Android.Content.Res;
#endif
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Microsoft.Maui.Controls.Platform;
    using Microsoft.Maui.Controls;
    using Newtonsoft.Json;
    using DralaNor.Models;
    using DralaNor.Services;
    using DralaNor.Utils;
    using DralaNor.Views;
    using DralaNor.Views.Shared;
    using DralaNor.Classes.UI;
#if ANDROID
    using Microsoft.Maui.Controls.Compatibility.Platform.Android;
#endif
    using Microsoft.Maui.Devices;
    using Microsoft.Maui.ApplicationModel;
#if ANDROID
    using Android.Views;
#endif
    using Microsoft.Maui.Handlers;
    using Plugin.Firebase.CloudMessaging;
    using Microsoft.Maui.Graphics;
    using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;

    public partial class App : Application
    {
        /// <summary>
        /// This is read once, when the type initializes, and is shared by the device report and the
        /// session check.
        /// </summary>
        public static string deviceId = DeviceUtils.getDeviceId();

        private Page MainNavigation;

        private NotificationsClientService NotificationsService;
        private Notification NotificationToBeOpened;
        private PatientsRestAPIClientService PatientsService;
        private string lastNotificationIdReceived = string.Empty;
        private bool enterFingerprintPopupIsVisible = false;
        private bool lockScreenIsVisible = false;
        private SecureStorageService SecureStorage;

        public App()
        {
            // Border removal is set up before InitializeComponent, so the controls created from
            // XAML pick it up.
            FormHandler.RemoveBorders();
            InitializeComponent();

            // Registration must happen before the DependencyService.Get calls that follow, or they
            // return nothing.
            RegisterDependencyServices();
            // Do not remove, it's to call renewal tokenservice
            DependencyService.Get<RenewAuthTokenService>();

            SecureStorage = DependencyService.Get<SecureStorageService>();
            // The duplicate-notification check starts fresh on every launch.
            SecureStorage.DeleteKey("lastNotiId");
            NotificationToBeOpened = null;
            NotificationsService = DependencyService.Get<NotificationsClientService>();
            PatientsService = DependencyService.Get<PatientsRestAPIClientService>();

            SendDeviceInformation();

            // if the user is logged in, than lock should be activated just in case the app is killed
            if (SecureStorage.HasKey("pin") && SecureStorage.HasKey("main_patient"))
            {
                SecureStorage.SetValue("locked", "true");
            }
            else
            {
                // Without a session the culture is forced to ca-ES. A logged-in user keeps the
                // culture already in effect.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("ca-ES");
                CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            }

            MainNavigation = new NavigationPage(new InitialPage());

            MainPage = MainNavigation;

            MessagingCenter.Subscribe<SideMenu, LockScreenWithSelectedSectionPageData>(this, "LockScreen", (sender, msgParams) =>
            {
                this.LockScreen(msgParams.SectionId, msgParams.IsCancelable, msgParams.AppointmentId, msgParams.ReferenceId, msgParams.NavigationPage);
            });

            MessagingCenter.Subscribe<NotificationsPage, LockScreenWithSelectedSectionPageData>(this, "LockScreen", (sender, msgParams) =>
            {
                this.LockScreen(msgParams.SectionId, msgParams.IsCancelable, msgParams.AppointmentId, msgParams.ReferenceId, msgParams.NavigationPage, msgParams.OnUnlockCallback);
            });

            MessagingCenter.Subscribe<NotificationsClientService, LockScreenWithSelectedSectionPageData>(this, "LockScreen", (sender, msgParams) =>
            {
                this.LockScreen(msgParams.SectionId, msgParams.IsCancelable, msgParams.AppointmentId, msgParams.ReferenceId, msgParams.NavigationPage, msgParams.OnUnlockCallback);
            });

            MessagingCenter.Subscribe<LockScreenPage, bool>(this, "EnterFingerprintPopupIsVisible", (sender, value) =>
            {
                this.enterFingerprintPopupIsVisible = value;
            });

            // Opening a session replaces the whole stack, so the user cannot go back to the login
            // pages.
            MessagingCenter.Subscribe<ViewModels.BaseViewModel>(this, "SessionOpened", (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    this.MainNavigation = new NavigationPage(new MySpacePage());
                    MainPage = this.MainNavigation;
                });
            });

            MessagingCenter.Subscribe<ELNELORContentPage>(this, "SessionOpened", (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    this.MainNavigation = new NavigationPage(new MySpacePage());
                    MainPage = this.MainNavigation;
                });
            });

            MessagingCenter.Subscribe<HTTPClientService, bool>(this, "SessionClosed", (sender, popToRoot) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.HideLoading();

                    // When popToRoot is false, the current page stays and only the loading overlay
                    // is hidden.
                    if (popToRoot)
                    {
                        this.MainNavigation = new NavigationPage(new LogInPage());
                        MainPage = MainNavigation;
                    }

                });
            });

            MessagingCenter.Subscribe<ELNELORContentPage>(this, "SessionClosedAndSignUp", (sender) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.HideLoading();

                    this.MainNavigation = new NavigationPage(new LogInPage());
                    // SignUpPage is pushed onto the login stack, so going back from it returns to
                    // LogInPage.
                    await MainNavigation.Navigation.PushAsync(new SignUpPage());
                    MainPage = MainNavigation;
                });
            });

            MessagingCenter.Subscribe<object, string>(this, "OpenUrl", (sender, url) =>
            {
                Uri uri = new Uri(url);
                var token = System.Web.HttpUtility.ParseQueryString(uri.Query)["token"];

                if (token != null)
                {
                    var host = uri.Host.ToLower();
                }
            });

            MessagingCenter.Subscribe<DralaNor.ViewModels.SettingsViewModel>(this, "RebootAfterChangeLanguage", (sender) =>
            {
                this.MainNavigation = new NavigationPage(new MySpacePage());
                Application.Current.MainPage = this.MainNavigation;
            });

            // Subscribing runs only until the "subscribed_to_news" key exists, so it is not
            // repeated on every launch.
            if (!SecureStorage.HasKey("subscribed_to_news"))
            {
                _ = NotificationsService.SubscribeDeviceToELNELORNews();
            }

            if (!SecureStorage.HasKey("subscribed_to_events"))
            {
                _ = NotificationsService.SubscribeDeviceToELNELOREvents();
            }



            CrossFirebaseCloudMessaging.Current.NotificationReceived += (s, p) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    SecureStorageService storage = DependencyService.Get<SecureStorageService>();
                    Notification notification = new Notification(p.Notification.Data);


                    // here we verify the received notificationId to avoid doubling notifications
                    if (!storage.HasKey("lastNotiId") || notification.Id != storage.GetValue("lastNotiId"))
                    {
                        storage.SetValue("lastNotiId", notification.Id);
                        NotificationsService.AddNotification(notification);
                        NotificationsService.OpenNotification(notification);
                    }
                });
            };

            // userDidTapOnNotification
            CrossFirebaseCloudMessaging.Current.NotificationTapped += (s, p) =>
            {
                // A payload with one entry or fewer is not treated as an openable notification.
                if (p.Notification.Data.Count <= 1)
                {
                    NotificationToBeOpened = null;
                }
                else
                {
                    // The tap only records the notification here. OnStart or OnResume decides
                    // whether it opens directly or after unlocking.
                    this.NotificationToBeOpened = new Notification(p.Notification.Data);

                    SecureStorageService storage = DependencyService.Get<SecureStorageService>();
                    Notification notification = new Notification(p.Notification.Data);

                    // here we verify the received notificationId to avoid doubling notifications
                    if (!storage.HasKey("lastNotiId") || notification.Id != storage.GetValue("lastNotiId"))
                        {
                            storage.SetValue("lastNotiId", notification.Id);
                            NotificationsService.AddNotification(notification);

                        }
                }
                   

            };


            checkIfUserIsLogged();

#if ANDROID
            // The mapping runs for every Entry, but only BorderlessEntry gets the transparent
            // tint, which hides the Android underline.
            EntryHandler.Mapper.AppendToMapping("BorderlessEntry", (handler, view) =>
            {
                if (view is BorderlessEntry)
                {
                    handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
                }
            });

            PickerHandler.Mapper.AppendToMapping("BorderlessPicker", (handler, view) =>
            {
                if (view is BorderlessPicker)
                {
                    handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
                }
            });

            DatePickerHandler.Mapper.AppendToMapping("BorderlessDatePicker", (handler, view) =>
            {
                if (view is BorderlessDatePicker)
                {
                    handler.PlatformView.BackgroundTintList = ColorStateList.ValueOf(Colors.Transparent.ToAndroid());
                }
            });
#endif
        }

        private async void checkIfUserIsLogged()
        {
            
            if (SecureStorage.HasKey("pin") && SecureStorage.HasKey("main_patient"))
            {
                // The short wait comes before the token renewal at startup. The root is then
                // chosen from whether a stored PIN and main patient exist.
                await Task.Delay(300);
                AuthRestAPIClientService authService = DependencyService.Get<AuthRestAPIClientService>();
                await authService.RenewToken();


                this.MainNavigation = new NavigationPage(new MySpacePage());
            }
            else
                this.MainNavigation = new NavigationPage(new LogInPage());

            MainPage = MainNavigation;
        }

        protected override void OnStart()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await DependencyService.Get<AuthRestAPIClientService>().RenewToken();
                if (await DeviceIsValid())
                {
                    await UpdateLocalActivePatientIfNeeded();


                    // A public notification opens at once. A private one, with a full session,
                    // goes through the lock screen first. Without a session, the notification is
                    // opened directly.
                    if (NotificationToBeOpened != null && !NotificationHasPrivateContent(NotificationToBeOpened))
                    {
                        await ((NavigationPage)MainNavigation).PopToRootAsync(false);
                        MainPage = MainNavigation;
                        NotificationsService.OpenNotification(NotificationToBeOpened);
                    }
                    else if (SecureStorage.HasKey("pin") && SecureStorage.HasKey("main_patient") && NotificationToBeOpened != null && NotificationHasPrivateContent(NotificationToBeOpened))
                    {
                        // The delay gives the restored MainPage time to settle before it is
                        // replaced by the lock page.
                        await Task.Delay(300);
                        this.LockScreen();
                    }
                    else if (NotificationToBeOpened != null)
                    {
                        NotificationsService.OpenNotification(NotificationToBeOpened);
                    }

                    await NotificationsService.LoadNotificationsStoredInServer();
                }
                else
                {
                    // The device is no longer the valid session holder. Subscriptions are restored
                    // and the session data is reset, so the user must log in again.
                    await DependencyService.Get<NotificationsClientService>().RestoreSubscriptions();
                    DependencyService.Get<AuthRestAPIClientService>().ResetSessionData(true);
                }

                // The hospital, legal notice and promotion stores refresh whether or not the
                // device is valid.
                DependencyService.Get<GroupSubscriptionsClientService>().Reload();

                await DependencyService.Get<HospitalPersistentDataStore>().UpdateLocalDataFromServer();
                await DependencyService.Get<LegalNoticePersistentDataStore>().UpdateLocalDataFromServer();
                await DependencyService.Get<PromotionPersistentDataStore>().UpdateLocalDataFromServer();
            });
        }

        protected override void OnSleep()
        {
            // While the fingerprint popup is up, the app can go to sleep and resume under the lock
            // screen. The pending notification is kept in that case so the unlock can still open
            // it.
            if (!enterFingerprintPopupIsVisible)
            {
                // Notification should not be opened after the lock screen appears
                this.NotificationToBeOpened = null;
            }

            bool isCurrentPageRestricted = CurrentNavigationStackHasRestrictedPages();

            // Locks only when a full session exists and a restricted page is on the stack. The
            // loading overlay covers that content until OnResume hides it.
            if (SecureStorage.HasKey("pin") && SecureStorage.HasKey("main_patient") && isCurrentPageRestricted && !enterFingerprintPopupIsVisible)
            {
                SecureStorage.SetValue("locked", "true");
                UserDialogs.Instance.ShowLoading(Translations.Translations.Loading);
            }
        }

        protected override async void OnResume()
        {
            DependencyService.Get<HTTPDebugClientService>().SendDebugData("OnResume() - await DependencyService.Get<AuthRestAPIClientService>().RenewToken();");
            await DependencyService.Get<AuthRestAPIClientService>().RenewToken();

            
            Device.BeginInvokeOnMainThread(async () =>
            {
                DependencyService.Get<HTTPDebugClientService>().SendDebugData("OnResume() - await NotificationsService.LoadNotificationsStoredInServer()");
                await NotificationsService.LoadNotificationsStoredInServer();
            });

            // A pending notification counts as restricted, so a private one can reach the lock
            // branch even when no restricted page is open.
            bool currentNavigationStackHasRestrictedPages = this.NotificationToBeOpened != null || this.CurrentNavigationStackHasRestrictedPages();

            // A public notification needs no unlock. The stack is popped to root first, so the
            // notification page opens on a known base.
            if (NotificationToBeOpened != null && !NotificationHasPrivateContent(NotificationToBeOpened))
            {
                ((NavigationPage)MainNavigation).PopToRootAsync(false).GetAwaiter();
                MainPage = MainNavigation;
                NotificationsService.OpenNotification(NotificationToBeOpened);
            }
            else if (SecureStorage.HasKey("pin") && SecureStorage.HasKey("main_patient") && currentNavigationStackHasRestrictedPages && !enterFingerprintPopupIsVisible)
            {
                LockScreen();
            }
            else if (!enterFingerprintPopupIsVisible)
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {

                    SecureStorage.SetValue("locked", "true");
                    await DependencyService.Get<AuthRestAPIClientService>().RenewToken();
                    await UpdateLocalActivePatientIfNeeded();

                    await DependencyService.Get<HospitalPersistentDataStore>().UpdateLocalDataFromServer();
                    await DependencyService.Get<LegalNoticePersistentDataStore>().UpdateLocalDataFromServer();
                    await DependencyService.Get<PromotionPersistentDataStore>().UpdateLocalDataFromServer();
                    NotificationsService.OpenNotification(NotificationToBeOpened);
                });

            }

            // This hides the overlay shown by OnSleep in every branch.
            UserDialogs.Instance.HideLoading();
        }

        private bool NotificationHasPrivateContent(Notification _notification)
        {
            // A null notification counts as not private.
            if (_notification == null)
                return false;

            NotificationType notificationType = _notification.Type;

            // Only appointment notifications are private and need unlocking.
            return notificationType == NotificationType.APPOINTMENT ||
                    notificationType == NotificationType.APPOINTMENT_NEW ||
                    notificationType == NotificationType.APPOINTMENT_UPDATE ||
                    notificationType == NotificationType.APPOINTMENT_CANCEL;
        }

        private bool CurrentNavigationStackHasRestrictedPages()
        {
            // Before any root is set, nothing counts as restricted.
            if (MainNavigation == null)
                return false;

            bool isRestricted = false;
            foreach (var p in ((NavigationPage)MainNavigation).Navigation.NavigationStack)
            {
                // Every page on the stack must be an ELNELORContentPage, or the cast throws. A
                // single restricted page is enough to mark the whole stack restricted.
                if (((ELNELORContentPage)p).ContentIsRestricted())
                {
                    isRestricted = true;
                }
            }

            return isRestricted;
        }
        private void LockScreen(SectionIdentificator sectionPageToLoadOnUnlockId = SectionIdentificator.NONE, bool isCancelable = false,
            string appointmentId = null, string referenceId = null, NavigationPage navigationPage = null, EventHandler<OnUnlockCallbackEventArgs> onUnlockCallback = null)

        {
            // Only one lock page may exist at a time. Each of the three delegates passed to
            // LockScreenPage resets this flag, so a path that leaves the lock page without going
            // through them would block every later lock.
            if (lockScreenIsVisible)
                return;
            lockScreenIsVisible = true;

            // The lock page replaces MainPage, but MainNavigation is left untouched, so unlocking
            // restores the same navigation stack the user had. The arguments are, in order: the
            // unlock handler, a handler that clears the session, the cancelable flag and the
            // cancel handler.
            MainPage = new NavigationPage(new LockScreenPage(delegate
            {
                lockScreenIsVisible = false;
                SecureStorage.DeleteKey("locked");
                // After a successful unlock, "locked" ends up stored as "false".
                SecureStorage.SetValue("locked", "false");
                MainPage = MainNavigation;

                // A successful unlock leads to a token renewal and a refresh of the patient and
                // catalogue data.
                Task.Delay(300).GetAwaiter();

                // With no target section but an appointment or reference id, the ids are handed
                // back to the caller's callback instead of refreshing data here. The 300 ms delay
                // lets MainPage switch back before the callback navigates.
                if ((sectionPageToLoadOnUnlockId == SectionIdentificator.NONE) && (appointmentId != null || referenceId != null))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(300);
                        OnUnlockCallbackEventArgs args = new OnUnlockCallbackEventArgs()
                        {
                            AppointmentId = appointmentId,
                            ReferenceId = referenceId,
                            NavigationPage = navigationPage
                        };

                        onUnlockCallback?.Invoke(this, args);
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (sectionPageToLoadOnUnlockId == SectionIdentificator.HOME)
                            await ((NavigationPage)MainNavigation).PushAsync(new MySpacePage(), true);

                        await DependencyService.Get<AuthRestAPIClientService>().RenewToken();
                        await UpdateLocalActivePatientIfNeeded();

                        await DependencyService.Get<HospitalPersistentDataStore>().UpdateLocalDataFromServer();
                        await DependencyService.Get<LegalNoticePersistentDataStore>().UpdateLocalDataFromServer();
                        await DependencyService.Get<PromotionPersistentDataStore>().UpdateLocalDataFromServer();
                    });

                    // This is where a private notification held back by OnStart or OnResume
                    // finally opens, once the user has unlocked.
                    NotificationsService.OpenNotification(NotificationToBeOpened);
                    MessagingCenter.Instance.Send(NotificationsService, "UpdateNotificationsBadge");
                }

                return true;
            }, delegate
            {
                lockScreenIsVisible = false;
                // Clearing every session key makes the later "pin" and "main_patient" checks fail,
                // so the app then behaves as logged out.
                SecureStorage.DeleteKey("pin");
                SecureStorage.DeleteKey("jwt");
                SecureStorage.DeleteKey("main_patient");
                SecureStorage.DeleteKey("active_patient");
                SecureStorage.DeleteKey("active_patient_can_choose_menu");
                SecureStorage.DeleteKey("active_patient_can_enter_waiting_room");
                SecureStorage.DeleteKey("active_patient_can_confirm_appointments");
                SecureStorage.DeleteKey("locked");
                SecureStorage.DeleteKey("uid");
                SecureStorage.DeleteKey("HisId");
                SecureStorage.DeleteKey("MustChangePassword");
                SecureStorage.DeleteKey("AccessLevel");
                MainPage = MainNavigation;

                System.Threading.Thread.Sleep(300);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The stack is rebuilt on the main thread after MainPage is restored, so the
                    // pushed page lands on the visible navigation.
                    await ((NavigationPage)MainNavigation).PopToRootAsync();
                    await ((NavigationPage)MainNavigation).PushAsync(new MySpacePage(), true);
                });
                return true;
            }, isCancelable, delegate
            {
                lockScreenIsVisible = false;
                MainPage = MainNavigation;
                return true;
            }))
            {
                // The "PrimaryColor" key must exist in App.xaml, or this lookup throws.
                BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                BarTextColor = Colors.White
            };
        }

        private async Task UpdateLocalActivePatientIfNeeded()
        {
            try
            {
                // The refresh runs only with a full session and an active patient already stored.
                // A null result or a failed call keeps the previous stored value.
                if (SecureStorage.HasKey("pin") && SecureStorage.HasKey("main_patient") && SecureStorage.HasKey("active_patient"))
                {
                    var activePatient = await PatientsService.GetActivePatient();

                    if (activePatient != null)
                    {
                        var storedActivePatient = JsonConvert.SerializeObject(activePatient);
                        SecureStorage.SetValue("active_patient", storedActivePatient);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void RegisterDependencyServices()
        {
            DependencyService.Register<HTTPDebugClientService>();
            DependencyService.Register<SecureStorageService>();
            DependencyService.Register<IUserDialogs>();
            DependencyService.Register<NotificationsClientService>();
            DependencyService.Register<DeviceRestAPIClientService>();

            DependencyService.Register<HospitalPersistentDataStore>();
            DependencyService.Register<PromotionPersistentDataStore>();
            DependencyService.Register<LegalNoticePersistentDataStore>();
            DependencyService.Register<SettingsPersistentDataStore>();
            DependencyService.Register<NotificationsPersistentDataStore>();
            DependencyService.Register<GroupSubscriptionsClientService>();

            DependencyService.Register<NotificationsClientService>();
            DependencyService.Register<AppointmentsRestAPIClientService>();
            DependencyService.Register<PatientsRestAPIClientService>();
            DependencyService.Register<SurveysRestAPIClientService>();
            DependencyService.Register<RecoverPasswordRestAPIClientService>();
            DependencyService.Register<ContactRestAPIClientService>();
            DependencyService.Register<AuthRestAPIClientService>();
            DependencyService.Register<RenewAuthTokenService>();
            DependencyService.Register<PendingRequestsRestAPIClientService>();
            DependencyService.Register<CatalogRestAPIClientService>();
            DependencyService.Register<UserRestAPIClientService>();
            DependencyService.Register<BiometricAuthenticationService>();
            DependencyService.Register<IToolbarItemBadgeService, ToolbarItemBadgeService>();
        }

        private async void SendDeviceInformation()
        {
            DeviceRestAPIClientService deviceService = DependencyService.Get<DeviceRestAPIClientService>();

            var deviceInformation = new Models.DeviceInfo
            {
                Id = deviceId,
                Model = DeviceInfo.Current.Model,
                Manufacturer = DeviceInfo.Current.Manufacturer,
                Name = DeviceInfo.Current.Name,
                Version = DeviceInfo.Current.VersionString,
                VersionNumber = DeviceInfo.Current.Version.Revision.ToString(),
                AppVersion = VersionTracking.CurrentVersion,
                AppBuild = VersionTracking.CurrentBuild,
                Platform = DeviceInfo.Current.Platform.ToString(),
                Idiom = DeviceInfo.Current.Idiom.ToString(),
                IsDevice = DeviceInfo.Current.DeviceType == DeviceType.Physical ? "True" : "False",
                NotificationToken = SecureStorage.HasKey("notificationsToken") ? SecureStorage.GetValue("notificationsToken") : "",
            };
            await deviceService.SendDeviceInformation(deviceInformation);
        }

        // Checks if the token stored in the local storage is the current one for this device
        private async Task<bool> DeviceIsValid()
        {
            // Without a full stored session the device counts as valid, and the server is not
            // asked. The server check runs only last, when every key is present.
            return (!SecureStorage.HasKey("pin")
                || !SecureStorage.HasKey("main_patient")
                || !SecureStorage.HasKey("active_patient")
                || await DependencyService.Get<DeviceRestAPIClientService>().SessionIsValid(deviceId));
        }
    }
}
