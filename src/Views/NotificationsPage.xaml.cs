/*
 * Shows a list of notifications from a view model that loads them when the page is built, and
 * opens the related appointment when one is tapped. On selection, the page checks for a stored PIN
 * and main patient, then sends appointment notifications to ShowAppointment. ShowAppointment
 * either asks for the lock screen through the messaging center or pushes the appointments page.
 * Every selected notification is then marked as read. While visible, the page sizes its list to
 * the main page height and keeps the toolbar badge current through a subscription that
 * OnDisappearing removes.
 */
using Acr.UserDialogs;
using DralaNor.Classes;
using DralaNor.Classes.UI;
using DralaNor.Models;
using DralaNor.Services;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using static System.Collections.Specialized.BitVector32;
using DralaNor.ViewModels;

namespace DralaNor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : Shared.ELNELORContentPage
    {
        /// <summary>
        /// Created in the constructor; the same instance is the BindingContext and supplies the
        /// list's items.
        /// </summary>
        NotificationsViewModel viewModel;

        public NotificationsPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new NotificationsViewModel(this);
            NotificationsItemsList.ItemsSource = viewModel.Notifications;
            // Loading runs once per page instance, here in the constructor, not on each
            // appearance.
            viewModel.LoadNotificationsCommand.Execute(null);
        }

        private async void ShowNotificationDetails(object sender, SelectedItemChangedEventArgs args)
        {
            // A null selection is ignored, so neither the cast nor the read marking runs for it.
            if (args.SelectedItem == null)
                return;

            var secureStorageService = DependencyService.Get<SecureStorageService>();
            // Only the presence of both keys is checked; their stored values are not read.
            var isSessionActive = (secureStorageService.HasKey("pin", false) && secureStorageService.HasKey("main_patient", false));

            // Items that are not NotificationExtended make this cast throw InvalidCastException.
            NotificationExtended notification = (NotificationExtended)args.SelectedItem;

            switch (notification.Type)
            {
                // The four APPOINTMENT types all open the same appointment flow; other types fall
                // through to marking as read.
                case NotificationType.APPOINTMENT:
                case NotificationType.APPOINTMENT_NEW:
                case NotificationType.APPOINTMENT_CANCEL:
                case NotificationType.APPOINTMENT_UPDATE:
                    {
                        if (!isSessionActive)
                        {
                            // Without a session only the alert is shown and nothing is opened,
                            // though the notification is still marked as read below.
                            await ShowMessage("Cal que estigui autentificat per a poder accedir a la fitxa de la cita.");
                        }
                        else
                            ShowAppointment(notification.IdAppointment);
                    }
                    break;
            }

            // Runs after the switch for every type, including appointment notifications that
            // failed the session check.
            DependencyService.Get<NotificationsClientService>().MarkNotificationAsRead(notification.Id);
        }

        /// <summary>
        /// Sends the lock-screen request when the stored "locked" flag is exactly the string
        /// "true"; a missing key counts as unlocked, and the appointments page opens.
        /// </summary>
        private void ShowAppointment(string AppointmentId)
        {
            bool isLocked = false;
            var secureStorageService = DependencyService.Get<SecureStorageService>();
            if (secureStorageService.HasKey("locked", false))
            {
                isLocked = (secureStorageService.GetValue("locked", false) == "true");
            }

            if (isLocked)
            {
                // Passes OnUnlockCallbackEventHandler as the callback, with section NONE and a
                // cancelable lock screen.
                var lockScreenWithSelectedSectionPageData = new LockScreenWithSelectedSectionPageData
                {
                    SectionId = SectionIdentificator.NONE,
                    IsCancelable = true,
                    AppointmentId = AppointmentId,
                    OnUnlockCallback = OnUnlockCallbackEventHandler
                };

                MessagingCenter.Instance.Send<NotificationsPage, LockScreenWithSelectedSectionPageData>(this, "LockScreen", lockScreenWithSelectedSectionPageData);
            }
            else
            {
                var appointmentsPage = new MySpace.AppointmentsPage(AppointmentId);
                appointmentsPage.showUpcomingAppointments();
                // Not awaited, so ShowAppointment returns before navigation finishes.
                Navigation.PushAsync(appointmentsPage);
            }
        }
        private void OnUnlockCallbackEventHandler(object sender, OnUnlockCallbackEventArgs args)
        {
            // No hi ha nada a fer en aquest cas
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Header height is 64 on iOS and 55 on other platforms.
            int browserHeaderHeight = Device.RuntimePlatform == Device.iOS?
                                                64 :
                                                55;

            // For example, a main page 800 high on Android gives the list 800 - 55 = 745.
            this.NotificationsItemsList.HeightRequest = Application.Current.MainPage.Height - browserHeaderHeight;

            // For it to work as expected, it must wait a little while for services to have initialized.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Wait to allow time for any other, above-mentioned, background activity to complete 
                await Task.Delay(300);

                // The badge is refreshed once here, then again on each "UpdateNotificationsBadge"
                // message.
                DependencyService.Get<NotificationsClientService>().UpdateToolbarItemBadge(this, NotificationToolbarItem);

                // Removed by the Unsubscribe in OnDisappearing, which uses the same sender type
                // and message name.
                MessagingCenter.Subscribe<NotificationsClientService>(this, "UpdateNotificationsBadge", (sender) =>
                    {
                        DependencyService.Get<NotificationsClientService>().UpdateToolbarItemBadge(this, NotificationToolbarItem);
                    });
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<NotificationsClientService>(this, "UpdateNotificationsBadge");
        }


        /// <summary>
        /// Awaiting this completes only when the user dismisses the alert.
        /// </summary>
        private async Task ShowMessage(string _message)
        {
            await UserDialogs.Instance.AlertAsync(_message);
        }

        //Show Notifications Buttons
        async private void ShowNotifications(object sender, EventArgs e)
        {
        }
    }
}
