// Stand-in for Plugin.Firebase (cloud messaging): push notifications delivered by the host or a test.
//
// Hooks: CrossFirebaseCloudMessaging.Receive(data) raises NotificationReceived (a push arrives while
// the app runs) and CrossFirebaseCloudMessaging.Tap(data) raises NotificationTapped (the user taps
// one), each with the payload's data.
using Plugin.Firebase.CloudMessaging.EventArgs;

namespace Plugin.Firebase.CloudMessaging
{
    /// <summary>
    /// Holds only the data payload, unlike the plugin's FCMNotification, which also carries the
    /// notification's Title and Body.
    /// </summary>
    public class FCMNotification
    {
        public FCMNotification(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>
    /// Only the two events are offered; the plugin's interface also has token and
    /// topic-subscription methods.
    /// </summary>
    public interface IFirebaseCloudMessaging
    {
        event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;
        event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;
    }

    public class CrossFirebaseCloudMessaging : IFirebaseCloudMessaging
    {
        private static readonly CrossFirebaseCloudMessaging current = new CrossFirebaseCloudMessaging();

        public static IFirebaseCloudMessaging Current => current;

        public event EventHandler<FCMNotificationReceivedEventArgs> NotificationReceived;
        public event EventHandler<FCMNotificationTappedEventArgs> NotificationTapped;

        public static void Receive(IDictionary<string, string> data)
            => current.NotificationReceived?.Invoke(current, new FCMNotificationReceivedEventArgs(new FCMNotification(data)));

        public static void Tap(IDictionary<string, string> data)
            => current.NotificationTapped?.Invoke(current, new FCMNotificationTappedEventArgs(new FCMNotification(data)));
    }
}

namespace Plugin.Firebase.CloudMessaging.EventArgs
{
    public class FCMNotificationReceivedEventArgs : System.EventArgs
    {
        public FCMNotificationReceivedEventArgs(FCMNotification notification)
        {
            Notification = notification;
        }

        public FCMNotification Notification { get; }
    }

    public class FCMNotificationTappedEventArgs : System.EventArgs
    {
        public FCMNotificationTappedEventArgs(FCMNotification notification)
        {
            Notification = notification;
        }

        public FCMNotification Notification { get; }
    }
}
