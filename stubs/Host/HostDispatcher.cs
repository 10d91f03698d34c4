// Stand-in for Android's main looper: one thread is the app's main (UI) thread. Everything the
// app dispatches to its main thread, every await continuation started there and every timer tick
// runs on it, one at a time, as on the phone.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace DralaNor.Host
{
    public class HostDispatcher : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        readonly BlockingCollection<Action> queue = new();
        readonly Thread thread;
        int pending, asyncOperations, requests;

        /// <summary>Errors the app left unhandled on its main thread (a crash on the phone).</summary>
        public ConcurrentQueue<Exception> Errors { get; } = new();

        public HostDispatcher()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
            // Requests the app has on the wire are work in progress too (HttpClient reports them).
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref requests);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref requests);
                    }));
            }));
        }

        class Observer<T>(Action<T> next) : IObserver<T>
        {
            public void OnNext(T value) => next(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Errors.Enqueue(e); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }

        public bool IsDispatchRequired => Thread.CurrentThread != thread;

        public bool Dispatch(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new HostTimer(this);

        public IDispatcher GetForCurrentThread() => this;

        public override void Post(SendOrPostCallback d, object state) => Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        // async void methods started on the main thread count as work in progress until they end.
        public override void OperationStarted() => Interlocked.Increment(ref asyncOperations);

        public override void OperationCompleted() => Interlocked.Decrement(ref asyncOperations);

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            if (!IsDispatchRequired)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource();
            Dispatch(() =>
            {
                try { action(); done.SetResult(); }
                catch (Exception e) { done.SetException(e); }
            });
            done.Task.GetAwaiter().GetResult();
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Waits until the main thread has nothing queued, no request is on the wire, nothing else is
        /// <paramref name="busy"/> and no async handler of the app is still running (or only ones
        /// that wait for the user, when <paramref name="userWaited"/> says so).
        /// </summary>
        public void WaitIdle(Func<bool> busy, Func<bool> userWaited, int maxMilliseconds = 15000)
        {
            var quiet = 0;
            var end = Environment.TickCount64 + maxMilliseconds;
            while (quiet < 10 && Environment.TickCount64 < end)
            {
                Thread.Sleep(10);
                var idle = Volatile.Read(ref pending) == 0 && Volatile.Read(ref requests) <= 0 && !busy()
                    && (Volatile.Read(ref asyncOperations) <= 0 || userWaited());
                quiet = idle ? quiet + 1 : 0;
            }
        }

        class HostTimer : IDispatcherTimer
        {
            readonly HostDispatcher dispatcher;
            Timer timer;

            public HostTimer(HostDispatcher dispatcher) => this.dispatcher = dispatcher;

            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => timer != null;
            public event EventHandler Tick;

            public void Start()
            {
                Stop();
                timer = new Timer(_ => dispatcher.Dispatch(() =>
                {
                    if (!IsRunning)
                        return;
                    if (!IsRepeating)
                        Stop();
                    Tick?.Invoke(this, EventArgs.Empty);
                }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
