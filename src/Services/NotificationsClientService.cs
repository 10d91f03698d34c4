using DralaNor.Models;
using DralaNor.ViewModels;
using DralaNor.Views;
using DralaNor.Views.MySpace;
using IdentityModel.Client;
using Newtonsoft.Json;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DralaNor.Translations;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using System.Threading;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using System.Linq;
namespace DralaNor.Services
{
    /// <summary>
    /// This class manages the app notifications through the remote API.
    /// </summary>
    public class NotificationsClientService : HTTPClientService
    {
        /// <summary>
        /// Local notifications live here; NotificationsStoredInDevice reads through to its list
        /// rather than copying it.
        /// </summary>
        public NotificationsPersistentDataStore NotificationsDataStore;
        public List<Notification> NotificationsStoredInDevice { get { return NotificationsDataStore.Notifications;  }}
        public List<Notification> NotificationsStoredInServer = new List<Notification>();
        /// <summary>
        /// The badge total is UnreadServerNotificationsCount plus UnreadLocalNotificationsCount.
        /// </summary>
        public int UnreadServerNotificationsCount;
        public int UnreadLocalNotificationsCount;
        
        /// <summary>
        /// Read once when the service is built; a later change to App.deviceId does not reach the
        /// request URLs.
        /// </summary>
        private string UUID = App.deviceId;

        // Secure Storage
        private SecureStorageService secureStorage;

        /// <summary>
        /// Initialize the class.
        /// </summary>
        public NotificationsClientService() 
        {
            // Initialize Notification badge counter
            UnreadServerNotificationsCount = 0;
            UnreadLocalNotificationsCount = 0;

            // Initialize secure storage located in the native side.
            secureStorage = DependencyService.Get<SecureStorageService>();

            //Set the persistent data driver
            NotificationsDataStore = DependencyService.Get<NotificationsPersistentDataStore>();
            // Set once here and read again on each GetNotifications call.
            UnreadLocalNotificationsCount = NotificationsDataStore.GetUnreadNotificationsCount();
        }

        



        /// <summary>
        /// Return the notifications list
        /// </summary>
        /// <returns>Notifications list</returns>
        public List<Notification> GetNotifications()
        {
            // Create general list
            List<Notification> notifications = new List<Notification>(NotificationsStoredInDevice.Count + NotificationsStoredInServer.Count);

            // Add notifications to the same list and sort them
            notifications.AddRange(NotificationsStoredInDevice);
            notifications.AddRange(NotificationsStoredInServer);


            // Sorting happens before the filter, so the returned list keeps the
            // NotificationComparer order.
            notifications.Sort(new NotificationComparer());

            // Only notifications from the last 7 days are kept, plus older ones that are still
            // unread; for example, a read notification 8 days old is left out.
            List<Notification> recentNotifications = notifications.Where(notification => notification.Timestamp >= DateTime.Now.AddDays(-7) || notification.IsUnread).ToList();


            UnreadLocalNotificationsCount = NotificationsDataStore.GetUnreadNotificationsCount();

            MessagingCenter.Instance.Send<NotificationsClientService>(this, "UpdateNotificationsBadge");
            // The icon badge gets the sum as a string; with 3 server and 2 local unread it sends
            // "5".
            MessagingCenter.Instance.Send<NotificationsClientService, string>(this, "UpdateApplicationIconBadgeNumber", (UnreadServerNotificationsCount + UnreadLocalNotificationsCount).ToString());
            return recentNotifications;
        }




        // ----------------------------
        // DATA FROM SERVER METHODS   -
        // ----------------------------

        /// <summary>
        /// Get the notifications from the server and update the UI
        /// </summary>
        public async Task LoadNotificationsStoredInServer()
        {
            // Clear Notifications list
            NotificationsStoredInServer.Clear();

            // Check that we have everything set up
            if (secureStorage.HasKey("uid") && secureStorage.HasKey("jwt") && secureStorage.HasKey("main_patient") && secureStorage.HasKey("pin"))
            {
                // Load notifications
                (List<Notification> notifications,int unreadNotifications) = await GetMainPatientNotificationsFromServer();

                // The server list is replaced only when all four keys exist; otherwise it stays
                // empty after the Clear above.
                NotificationsStoredInServer = notifications;
                UnreadServerNotificationsCount = unreadNotifications;
                // Views are reloaded before the badge update, and the badge update rebuilds the
                // merged list through GetNotifications.
                ReloadNotificationsListViews();
                await UpdateNotificationsBadgeCount();
            }
        }
        /// <summary>
        /// Open the notification details
        /// </summary>

        public async Task OpenNotification(Notification _notification)
        {   
            // A null notification does nothing: no snackbar and nothing marked read.
            if (_notification == null)
            {
                return;
            }
            // Obtiene el PIN de la aplicación y si se ha definido
            bool isPinSet = secureStorage.HasKey("pin") && secureStorage.HasKey("main_patient");

            // Checks if the app is in Lock state
            bool isLocked = secureStorage.HasKey("locked")
                                 && secureStorage.GetValue("locked") == "true";

            // Only allow open the notification if the user is authenticated and app is unlocked
            if (isPinSet && !isLocked)
            {
                // This token is never cancelled, so the snackbar stays up for its full 7 seconds
                // unless dismissed.
                var cancellationTokenSource = new CancellationTokenSource();

                var snackbarOptions = new SnackbarOptions
                {
                    BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                    TextColor = Colors.White,
                    ActionButtonTextColor = Colors.White,
                    CornerRadius = new CornerRadius(10),
                    Font = Microsoft.Maui.Font.SystemFontOfSize(16),
                    ActionButtonFont = Microsoft.Maui.Font.SystemFontOfSize(12)
                };

                // The page opens and the notification is marked read only when the snackbar action
                // is tapped.
                Action action = async () => { await OpenPageByNotificationType(_notification); };
                await Application.Current.MainPage.DisplaySnackbar(_notification.Message, action, Translations.Translations.Show, TimeSpan.FromSeconds(7), snackbarOptions, cancellationTokenSource.Token);
            }
        }

        /// <summary>
        /// Open the page according to the type of notification selected
        /// </summary>
        /// <param name="_notification">Selected APP notification</param>
        private async Task OpenPageByNotificationType(Notification _notification)
        {
            // Navigation has to run on the UI thread, so the work is posted there and the returned
            // task finishes before the navigation does.
            Device.BeginInvokeOnMainThread(async () =>
            {
            
                NotificationExtended notification = new NotificationExtended(_notification);
                switch (notification.Type)
                {
                    // Open the appointments page
                    default:
                        //If AppointmentsPage isn't already open...
                        AppointmentsPage appointmentsPage;

                        // The check is by type name; only a top page whose class is named
                        // AppointmentsPage is reused.
                        if(!Application.Current.MainPage.Navigation.NavigationStack.Last().GetType().Name.Equals("AppointmentsPage"))
                        {
                            appointmentsPage = new AppointmentsPage(null);
                            appointmentsPage.showUpcomingAppointments();
                        }
                        else
                        {
                            //Use the last opened AppointmentsPage (could be past, upcoming or pending)
                            appointmentsPage = (AppointmentsPage)Application.Current.MainPage.Navigation.NavigationStack.Last();

                            //...show his "future appointments" tab if the last open AppointmentsPage isn't a "future appointment page"
                            if(appointmentsPage.Title != Translations.Translations.YourAppointments)
                            {
                                appointmentsPage.showUpcomingAppointments();
                            }
                            //Or not open again if the last AppointmentsPage is an "upcoming appointment page"
                            else
                            {
                                // Stop here when the upcoming tab is already on top: no navigation,
                                // only the mark-as-read.
                                MarkNotificationAsRead(notification.Id).GetAwaiter();
                                return;
                            }
                        }
                        // Popping to root first leaves only root and the appointments page on the
                        // stack; a reused top page is popped and pushed again.
                        await Application.Current.MainPage.Navigation.PopToRootAsync();

                        await Application.Current.MainPage.Navigation.PushAsync(appointmentsPage);
                        // Marking as read is started without being awaited, so its errors are not
                        // seen here.
                        MarkNotificationAsRead(notification.Id).GetAwaiter();

                        break;
                }
            });
        }

        /// <summary>
        /// Mark the notification as read from the API for the selected ID
        /// </summary>
        /// <param name="_id">Notification ID</param>

        public async Task MarkNotificationAsRead(string _id)
        {
            // Check if the notification is on the device and mark as read
            if (ListHaveNotificationWithId(NotificationsStoredInDevice, _id))
            {
                // An id can be in both lists; each store is updated on its own.
                NotificationsDataStore.MarkNotificationAsRead(_id);
                UnreadLocalNotificationsCount = NotificationsDataStore.GetUnreadNotificationsCount();
            }
            // Check if the notification is on the server
            if (ListHaveNotificationWithId(NotificationsStoredInServer, _id))
            {
                // Marks it read on the server and recounts the unread server notifications.
                await MarkNotificationStoredInServerAsRead(_id);
            }

            RedrawNotificationsListViews();
            await UpdateNotificationsBadgeCount();
        }

        private async Task MarkNotificationStoredInServerAsRead(string _id)
        {
            // The recount leaves the marked item out, so an unread item with the same id as _id is
            // never counted.
            int unreadCount = 0;

            foreach (var item in NotificationsStoredInServer)
            {
                if (item.Id == _id)
                    item.IsUnread = false;
                else
                {
                    if (item.IsUnread)
                        unreadCount++;
                }
            }

            var markAsReadRequest = new MarkNotificationAsReadRequest
            {
                Id = _id,
                UserId = secureStorage.GetValue("uid")
            };

            var jsonContent = JsonConvert.SerializeObject(markAsReadRequest);

            // The response is not checked; the local read state and count change even if the post
            // fails.
            var response = await PostContentToURL("/notification/device/" + UUID + "/markAsRead", jsonContent);

            UnreadServerNotificationsCount = unreadCount;
            await UpdateNotificationsBadgeCount();
        }

        /// <summary>
        /// Plain linear search; an empty list gives false.
        /// </summary>
        private bool ListHaveNotificationWithId(List<Notification> _list, string _id)
        {
            foreach (var item in _list)
            {
                if (item.Id == _id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Update notifications count
        /// </summary>

        public async Task UpdateNotificationsBadgeCount(bool updateRemote = true)
        {
            // updateRemote is not used; the badge is refreshed as a side effect of rebuilding the
            // merged list.
            GetNotifications();
        }

        public void ReloadNotificationsListViews()
        {
            MessagingCenter.Instance.Send<NotificationsClientService>(this, "ReloadNotificationsList");
        }

        public void RedrawNotificationsListViews()
        {
            MessagingCenter.Instance.Send<NotificationsClientService>(this, "RedrawNotificationsList");
        }

        /// <summary>
        /// Add not notification forcing unread state and badge update
        /// </summary>
        /// <param name="_notification">Notification to add</param>
        public async Task AddNotification(Notification _notification)
        {
            // Add notifications without id_appointment to the local list
            // Other notifications are generated by the app and are stored in the server
            if (_notification.IdAppointment == null)
            {
                // Local notifications are stored already read, so they do not add to the unread
                // count.
                _notification.IsUnread = false;
                NotificationsDataStore.Add(_notification);

            }
            else
            {
                // Notifications with an appointment id are not stored here; the server list is
                // fetched again instead.
                await LoadNotificationsStoredInServer();
            }

            ReloadNotificationsListViews();
            await UpdateNotificationsBadgeCount();
               
        }

        public void Clear(bool updateRemote = true)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // This empties the live device list in memory but does not call Save, so stored
                // notifications come back on the next LoadLocalData.
                NotificationsStoredInDevice.Clear();
                NotificationsStoredInServer.Clear();
                UnreadServerNotificationsCount = 0;
                UpdateNotificationsBadgeCount(updateRemote).GetAwaiter();
            });
        }

        /// <summary>
        /// Subscribe this device to the news.
        /// </summary>
        /// <returns>Response received from the API</returns>
        public async Task<DefaultResponse> SubscribeDeviceToELNELORNews()
        {
            // The local flag is set before the request and stays set even if the server call
            // fails; the same holds for the three methods below.
            secureStorage.SetValue("subscribed_to_news", "true");

            return await SubscribeToTopic("news");
        }

        /// <summary>
        /// Unubscribe this device to the news.
        /// </summary>
        /// <returns>Response received from the API</returns>
        public async Task<DefaultResponse> UnsubscribeDeviceToELNELORNews()
        {
            secureStorage.SetValue("subscribed_to_news", "false");

            return await UnsubscribeFromTopic("news");
        }

        /// <summary>
        /// Subscribe this device to the events.
        /// </summary>
        /// <returns>Response received from the API</returns>
        public async Task<DefaultResponse> SubscribeDeviceToELNELOREvents()
        {
            secureStorage.SetValue("subscribed_to_events", "true");

            return await SubscribeToTopic("events");
        }

        /// <summary>
        /// Unubscribe this device to the events.
        /// </summary>
        /// <returns>Response received from the API</returns>
        public async Task<DefaultResponse> UnsubscribeDeviceToELNELOREvents()
        {
            secureStorage.SetValue("subscribed_to_events", "false");

            return await UnsubscribeFromTopic("events");
        }

        /// <summary>
        /// Is this device subscribed to a topic?
        /// </summary>
        /// <param name="topic"></param>
        /// <returns></returns>
        public async Task<bool> DeviceIsSubscribedToTopic(string topic)
        {
            var isSubscribedToTopicRequest = new IsSubscribedToTopicRequest
            {
                Topic = topic
            };

            var jsonContent = JsonConvert.SerializeObject(isSubscribedToTopicRequest);

            var response = await PostContentToURL("/notification/device/" + UUID + "/isSubscribed", jsonContent);

            // A failed request counts as not subscribed.
            if (response == null)
            {
                return false;
            }

            IsSubscribedToTopicResponse isSubscribedToTopicResponse = JsonConvert.DeserializeObject<IsSubscribedToTopicResponse>(response);

            // Both Valid and IsSubscribed must be true.
            return isSubscribedToTopicResponse.Valid && isSubscribedToTopicResponse.IsSubscribed;
        }

        /// <summary>
        /// Subscribe this device to a specific topic.
        /// </summary>
        /// <param name="topic"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> SubscribeToTopic(string topic)
        {
            var subscribeToTopicRequest = new SubscribeToTopicRequest
            {
                Topic = topic
            };

            var jsonContent = JsonConvert.SerializeObject(subscribeToTopicRequest);

            var response = await PostContentToURL("/notification/device/" + UUID + "/subscribe", jsonContent);

            if (response == null)
            {
                // Null means the request failed, as opposed to a server answer.
                return null;
            }

            return JsonConvert.DeserializeObject<DefaultResponse>(response);
        }

        /// <summary>
        /// Subscribe the device to the topics in the subscriptions list.
        /// </summary>
        /// <returns></returns>
        public async Task RestoreSubscriptions()
        {
            if (secureStorage.HasKey("subscriptions"))
            {
                // Stored topics are sent again and then replace SubscribedGroupTags in memory,
                // whatever the server answers.
                var topics = JsonConvert.DeserializeObject<List<string>>(secureStorage.GetValue("subscriptions"));

                var restoreSubscriptionsRequest = new RestoreSubscriptionsRequest
                {
                    Topics = topics
                };

                var response = await PostContentToURL("/notification/device/" + UUID + "/restoreSubscriptions", JsonConvert.SerializeObject(restoreSubscriptionsRequest));

                DependencyService.Get<GroupSubscriptionsClientService>().SubscribedGroupTags.Clear();

                foreach (var topic in topics) 
                {
                    DependencyService.Get<GroupSubscriptionsClientService>().SubscribedGroupTags.Add(topic);
                }
            }
        }

        /// <summary>
        /// Updates the server if the device has a new token.
        /// </summary>
        /// <param name="notificationsToken"></param>
        /// <returns></returns>
        public async Task UpdateDeviceNotificationsTokenIfNeeded(string notificationsToken)
        {
            // Check if we have a new token or if we don't have a previous token.
            if (!secureStorage.HasKey("notificationsToken") || secureStorage.GetValue("notificationsToken") != notificationsToken)
            {
                // We should only update the token in the server if the device already
                // has a token correctly generated and not NULL.
                if (notificationsToken != null)
                {
                    var updateNotificationsTokenRequest = new UpdateNotificationsTokenRequest
                    {
                        Token = notificationsToken
                    };

                    var jsonContent = JsonConvert.SerializeObject(updateNotificationsTokenRequest);

                    var response = await PostContentToURL("/notification/device/" + UUID + "/updateNotificationsToken", jsonContent);

                    // The token is saved once the server has it, so a failed post is sent again
                    // next time.
                    if (response != null)
                        secureStorage.SetValue("notificationsToken", notificationsToken);

                    // After a token change the topic list is read back from the server and cached
                    // under "subscriptions".
                    await RefreshSubscriptions();
                }
            }
        }

        public async Task SendSavedNotificationsTokenToServer()
        {
            // Check if we have a saved token.
            if (secureStorage.HasKey("notificationsToken"))
            {
               
                var updateNotificationsTokenRequest = new UpdateNotificationsTokenRequest
                {
                    Token = secureStorage.GetValue("notificationsToken")
                };

                var jsonContent = JsonConvert.SerializeObject(updateNotificationsTokenRequest);

                // Sends the stored token again without comparing; useful after the server loses
                // device state.
                var response = await PostContentToURL("/notification/device/" + UUID + "/updateNotificationsToken", jsonContent);

            }
        }

        private async Task RefreshSubscriptions()
        {

            List<string> subscriptionsCurrentlySaved = await GetSubscribedTopics();
        }

        /// <summary>
        /// Unsubscribe this device from a specific topic.
        /// </summary>
        /// <param name="topic"></param>
        /// <returns></returns>
        public async Task<DefaultResponse> UnsubscribeFromTopic(string topic)
        {
            var unubscribeFromTopicRequest = new UnsubscribeFromTopicRequest
            {
                Topic = topic
            };

            var jsonContent = JsonConvert.SerializeObject(unubscribeFromTopicRequest);

            var response = await PostContentToURL("/notification/device/" + UUID + "/unsubscribe", jsonContent);

            if (response == null)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<DefaultResponse>(response);
        }

        /// <summary>
        /// Get a list of the topics this device is subscribed to.
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetSubscribedTopics()
        {
            var response = await PostContentToURL("/notification/device/" + UUID + "/subscriptions", "{}");

            if (response == null)
            {
                return null;
            }

            GetSubscribedTopicsResponse getSubscribedTopicsResponse = JsonConvert.DeserializeObject<GetSubscribedTopicsResponse>(response);

            if (getSubscribedTopicsResponse.Valid)
            {
                secureStorage.SetValue("subscriptions", JsonConvert.SerializeObject(getSubscribedTopicsResponse.Topics));
            }

            // An invalid response gives an empty list and leaves the cached "subscriptions" as
            // they were; a failed request gives null.
            return getSubscribedTopicsResponse.Valid ? getSubscribedTopicsResponse.Topics : new List<string>();
        }

        private async Task<(List<Notification> notifications, int unreadNotifications)> GetMainPatientNotificationsFromServer()
        {
            // This needs only uid, jwt and main_patient; the caller also needs pin.
            if (!secureStorage.HasKey("uid") ||
                !secureStorage.HasKey("jwt") ||
                !secureStorage.HasKey("main_patient"))
            {
                return (new List<Notification>(), 0);
            }
            var getPatientNotificationsRequest = new GetPatientNotificationsRequest
            {
                UserId = secureStorage.GetValue("uid")
            };

            var jsonContent = JsonConvert.SerializeObject(getPatientNotificationsRequest);

            var response = await PostContentToURL("/notification/device/" + UUID + "/notifications", jsonContent);

            if (response == null)
            {
                return (new List<Notification>(), 0);
            }

            GetPatientNotificationsResponse getPatientNotificationsResponse = JsonConvert.DeserializeObject<GetPatientNotificationsResponse>(response);

            // An invalid response is treated as having no notifications, with zero unread.
            return getPatientNotificationsResponse.Valid ? (getPatientNotificationsResponse.Notifications, getPatientNotificationsResponse.UnreadNotifications) : (new List<Notification>(), 0);
        }

        /// <summary>
        /// Fills the content of the toolbarItem badge with the unreadNotificationCount
        /// </summary>
        /// <param name="page"></param>
        /// <param name="item"></param>
        public void UpdateToolbarItemBadge(Page page, ToolbarItem item)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The badge is hidden, with transparent colors, when there are no unread server
                // notifications, even if local ones are unread.
                var badgeBackgroundColor = UnreadServerNotificationsCount == 0 ? Brush.Transparent.Color : Brush.Red.Color;
                var badgeTextColor = UnreadServerNotificationsCount == 0 ? Brush.Transparent.Color : Brush.White.Color;

                
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(page,
                   item,
                   (UnreadServerNotificationsCount + UnreadLocalNotificationsCount).ToString(),
                   badgeBackgroundColor,
                   badgeTextColor,
                   true,
                   12.5f);
                
            });
        }
    }
}
