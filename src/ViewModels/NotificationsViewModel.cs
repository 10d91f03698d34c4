/*
 * Keeps two views of the device's notifications: the flat Notifications list and
 * GroupedNotifications, which buckets them by Id for a grouped list. Both are rebuilt from
 * NotificationsClientService.GetNotifications when the load or redraw command runs. They are also
 * rebuilt when that service sends "ReloadNotificationsList" or "RedrawNotificationsList" through
 * MessagingCenter. The two rebuild methods do identical work, so either trigger gives the same
 * result. Each subscription removes itself, instead of rebuilding, the first time it fires after
 * the page's navigation stack is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DralaNor.Classes.Utils;
using DralaNor.Services;
using DralaNor.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
        public string PatientId;
        /// <summary>
        /// The page is kept so the message handlers can check whether it is still on a navigation
        /// stack.
        /// </summary>
        NotificationsPage PageDelegate;

        private ObservableCollection<BindableGroup<string, NotificationItemViewModel>> _groupedNotifications;
        public ObservableCollection<BindableGroup<string, NotificationItemViewModel>> GroupedNotifications
        {
            get { return _groupedNotifications; }
            set
            {
                SetProperty(ref _groupedNotifications, value);
            }
        }

        private ObservableCollection<NotificationExtended> _notifications;
        public ObservableCollection<NotificationExtended> Notifications {
            get { return _notifications; }
            set {
                SetProperty(ref _notifications, value);
            }
        }

        public Command LoadNotificationsCommand { get; set; }
        public Command RedrawNotificationsCommand { get; set; }

        private bool _showNoNotificationsMsg;
        public bool ShowNoNotificationsMsg
        {
            get { return _showNoNotificationsMsg; }
            set
            {
                SetProperty(ref _showNoNotificationsMsg, value);
            }
        }

        public NotificationsViewModel(NotificationsPage pageDelegate, string _patientId = null)
        {

            this.PageDelegate = pageDelegate;
            this.PatientId = _patientId;

            ShowNoNotificationsMsg = false;
            this.Notifications = new ObservableCollection<NotificationExtended>();

            LoadNotificationsCommand = new Command(
                async () => await ExecuteLoadNotificationsCommand());
            RedrawNotificationsCommand = new Command(
                async () => await ExecuteRedrawNotificationsCommand());

            // Before the first load, the grouped list holds one group keyed "a" with a single item
            // built from an empty Notification. The first rebuild replaces the whole collection.
            GroupedNotifications = new ObservableCollection<BindableGroup<string, NotificationItemViewModel>>();
            List<NotificationItemViewModel> notis = new List<NotificationItemViewModel>();
            notis.Add(new NotificationItemViewModel(new NotificationExtended(new Models.Notification())));
            GroupedNotifications.Add(new BindableGroup<string, NotificationItemViewModel>("a", notis));

            MessagingCenter.Subscribe<NotificationsClientService>(this, "ReloadNotificationsList", async (sender) =>
            {

                // An empty navigation stack means the page is no longer shown, so the handler
                // unsubscribes instead of reloading.
                if (pageDelegate.Navigation.NavigationStack.Count == 0) {
                    MessagingCenter.Unsubscribe<NotificationsClientService>(this, "ReloadNotificationsList");
                } else {
                    await ExecuteLoadNotificationsCommand();
                }
            });

            MessagingCenter.Subscribe<NotificationsClientService>(this, "RedrawNotificationsList", async (sender) =>
            {

                // This is the same check as for the reload message, applied to the redraw
                // subscription.
                if (pageDelegate.Navigation.NavigationStack.Count == 0) {
                    MessagingCenter.Unsubscribe<NotificationsClientService>(this, "RedrawNotificationsList");
                } else {
                    await ExecuteRedrawNotificationsCommand();
                }
            });
        }

        async Task ExecuteLoadNotificationsCommand()
        {
            try {
                // Notifications are read before anything is cleared, so if reading throws, both
                // lists keep their previous contents.
                List<NotificationExtended> notifications = LoadNotifications();
                Notifications.Clear();
                // Assigning a fresh collection through SetProperty tells bindings about the new
                // instance. The groups added afterwards arrive as collection changes.
                GroupedNotifications = new ObservableCollection<BindableGroup<string, NotificationItemViewModel>>();
                GroupedNotifications.Clear();
                List<string> differentId = new List<string>();
                // Distinct Ids are collected in first-seen order while the flat list is filled;
                // Ids x, y, x give the key list x, y.
                foreach (NotificationExtended notification in notifications) {
                    Notifications.Add(notification);
                    var theKey = notification.Id;
                    if (!differentId.Any(item => item == theKey)) {
                        differentId.Add(theKey);
                    }
                }
                // Each distinct Id rescans the whole list, so Ids x, y, x produce group x with two
                // items and group y with one, each in original order.
                foreach (string id in differentId) {
                    List<NotificationItemViewModel> notis = new List<NotificationItemViewModel>();
                    foreach (NotificationExtended notification in notifications) {
                        if (id == notification.Id) {
                            notis.Add(new NotificationItemViewModel(notification));
                        }
                    }
                    GroupedNotifications.Add(new BindableGroup<string, NotificationItemViewModel>(id, notis));
                }
                // True only when the service returned nothing, in which case both lists are empty.
                ShowNoNotificationsMsg = notifications.Count == 0;
            } catch (Exception) {
            } finally {
                // The loading dialog is hidden on every exit path, including after an exception.
                Dialog.HideLoading();
            }
        }

        async Task ExecuteRedrawNotificationsCommand()
        {
            try {
                List<NotificationExtended> notifications = LoadNotifications();
                Notifications.Clear();
                // From here on, the rebuild repeats the load method step for step.
                GroupedNotifications = new ObservableCollection<BindableGroup<string, NotificationItemViewModel>>();
                GroupedNotifications.Clear();
                List<string> differentId = new List<string>();
                foreach (NotificationExtended notification in notifications) {
                    Notifications.Add(notification);
                    var theKey = notification.Id;
                    if (!differentId.Any(item => item == theKey)) {
                        differentId.Add(theKey);
                    }
                }
                foreach (string id in differentId) {
                    List<NotificationItemViewModel> notis = new List<NotificationItemViewModel>();
                    foreach (NotificationExtended notification in notifications) {
                        if (id == notification.Id) {
                            notis.Add(new NotificationItemViewModel(notification));
                        }
                    }
                    GroupedNotifications.Add(new BindableGroup<string, NotificationItemViewModel>(id, notis));
                }
                ShowNoNotificationsMsg = notifications.Count == 0;
            } catch (Exception) {
            } finally {
                Dialog.HideLoading();
            }
        }

        /// <summary>
        /// Wraps each Notification from the service in a NotificationExtended, keeping the
        /// service's order; an empty source gives an empty list.
        /// </summary>
        private List<NotificationExtended> LoadNotifications()
        {
            NotificationsClientService notificationsService = DependencyService.Get<NotificationsClientService>();
            List<NotificationExtended> notifications = new List<NotificationExtended>();
            foreach (Models.Notification notification in notificationsService.GetNotifications()) {
                NotificationExtended notificationExtended = new NotificationExtended(notification);
                notifications.Add(notificationExtended);
            }

            return notifications;
        }
    }
}
