// Stand-in for MAUI's MessagingCenter, which MAUI 10 made internal: the same public API, so the app's
// calls compile unchanged. A message reaches the subscriptions made with the same message name,
// sender type and argument type (exact types, as MAUI did), optionally only from one source.
namespace Microsoft.Maui.Controls
{
    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        public static IMessagingCenter Instance { get; } = new MessagingCenter();

        private record Subscription(WeakReference Subscriber, object Source, Action<object, object> Callback);

        private readonly Dictionary<(string, Type, Type), List<Subscription>> subscriptions = new();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Instance.Send(sender, message, args);

        public static void Send<TSender>(TSender sender, string message) where TSender : class
            => Instance.Send(sender, message);

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Instance.Subscribe(subscriber, message, callback, source);

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Instance.Subscribe(subscriber, message, callback, source);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
            => Instance.Unsubscribe<TSender, TArgs>(subscriber, message);

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
            => Instance.Unsubscribe<TSender>(subscriber, message);

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args)
            => InnerSend((message, typeof(TSender), typeof(TArgs)), sender, args);

        void IMessagingCenter.Send<TSender>(TSender sender, string message)
            => InnerSend((message, typeof(TSender), null), sender, null);

        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source)
            => InnerSubscribe((message, typeof(TSender), typeof(TArgs)), subscriber, source, (s, a) => callback((TSender)s, (TArgs)a));

        void IMessagingCenter.Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source)
            => InnerSubscribe((message, typeof(TSender), null), subscriber, source, (s, a) => callback((TSender)s));

        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message)
            => InnerUnsubscribe((message, typeof(TSender), typeof(TArgs)), subscriber);

        void IMessagingCenter.Unsubscribe<TSender>(object subscriber, string message)
            => InnerUnsubscribe((message, typeof(TSender), null), subscriber);

        /// <summary>
        /// Neither subscriber nor callback is checked for null here, unlike MAUI, which throws
        /// ArgumentNullException. A null subscriber gives a weak reference that is never alive, so
        /// its entry is dropped at the next send. A null callback throws only when a message
        /// reaches it.
        /// </summary>
        private void InnerSubscribe((string, Type, Type) key, object subscriber, object source, Action<object, object> callback)
        {
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(key, out var list))
                    subscriptions[key] = list = new List<Subscription>();
                list.Add(new Subscription(new WeakReference(subscriber), source, callback));
            }
        }

        private void InnerUnsubscribe((string, Type, Type) key, object subscriber)
        {
            lock (subscriptions)
            {
                if (subscriptions.TryGetValue(key, out var list))
                    list.RemoveAll(s => !s.Subscriber.IsAlive || s.Subscriber.Target == subscriber);
            }
        }

        /// <summary>
        /// A null sender is delivered like any other here and reaches the subscriptions that have
        /// no source, whereas MAUI's Send throws ArgumentNullException for it.
        /// </summary>
        private void InnerSend((string, Type, Type) key, object sender, object args)
        {
            List<Subscription> targets;
            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(key, out var list))
                    return;
                list.RemoveAll(s => !s.Subscriber.IsAlive);
                // A copy, so a callback may subscribe or unsubscribe while the message is delivered.
                targets = list.ToList();
            }

            foreach (var subscription in targets)
            {
                // A subscription removed by an earlier callback of this message is skipped.
                bool stillSubscribed;
                lock (subscriptions)
                    stillSubscribed = subscriptions[key].Contains(subscription);
                if (stillSubscribed && (subscription.Source == null || subscription.Source == sender))
                    subscription.Callback(sender, args);
            }
        }
    }
}
