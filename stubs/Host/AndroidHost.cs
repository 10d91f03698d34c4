// Stand-in for the Android host of the app (MainApplication, MainActivity and MAUI's Android
// platform layer), which cannot run here. It installs the platform services, starts the app through
// MauiProgram.CreateMauiApp() as MainApplication does, gives the App its window and sends it the
// lifecycle Android sends (start, sleep, resume). The user's taps and typing arrive as commands and
// the screen is shown as text (ScreenText.cs). Used by Program.cs and in-process by the tests.
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Plugin.Fingerprint;
using Plugin.Firebase.CloudMessaging;

namespace DralaNor.Host
{
    public partial class AndroidHost
    {
        // One process has one main thread, whatever App runs on it.
        static readonly HostDispatcher dispatcher = new();
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        readonly string dataDir;
        readonly Queue<object> dialogs = new();
        ITicker ticker;

        public MauiApp MauiApp { get; private set; }
        public Application App { get; private set; }
        public Window Window { get; private set; }
        public HostDispatcher Dispatcher => dispatcher;

        /// <summary>What the app asked the phone to open (links, files), in order.</summary>
        public List<string> Opened { get; } = new();

        /// <summary>Longest wait for the app to settle after a command, in milliseconds.</summary>
        public int SettleTimeout { get; set; } = 15000;

        AndroidHost(string dataDir) => this.dataDir = Directory.CreateDirectory(dataDir).FullName;

        static AndroidHost last;

        public static AndroidHost Start(string dataDir)
        {
            // A new start in the same process (the tests) is a new process for the app, on a new
            // phone: no finger enrolled.
            last?.Shutdown();
            CrossFingerprint.Enrolled = false;
            var host = last = new AndroidHost(dataDir);
            host.Launch();
            return host;
        }

        void Launch()
        {
            dispatcher.Invoke(() =>
            {
                NewProcess();
                Android.App.Application.DataDirectory = dataDir;
                Essentials.Install(dataDir, dispatcher, Open);
                DispatcherProvider.SetCurrent(dispatcher);

                MauiApp = MauiProgram.CreateMauiApp();
                var context = new MauiContext(MauiApp.Services);
                App = (Application)MauiApp.Services.GetRequiredService<IApplication>();
                App.Handler = new HostHandler<IApplication>(context);
                Window = (Window)((IApplication)App).CreateWindow(new ActivationState(context));
                Window.Handler = new HostHandler<IWindow>(context);
                // The platform scrolls at once when asked and reports the scroll finished.
                Window.DescendantAdded += (_, e) =>
                {
                    if (e.Element is IScrollViewController scroll)
                        scroll.ScrollToRequested += (_, r) => { scroll.SetScrolledPosition(r.ScrollX, r.ScrollY); scroll.SendScrollFinished(); };
                };
                // Android runs animations on the main thread, frame by frame.
                ticker = MauiApp.Services.GetRequiredService<IAnimationManager>().Ticker;
                var frame = ticker.Fire;
                ticker.Fire = () => dispatcher.Invoke(frame);
                var requests = (DialogRequests)DispatchProxy.Create(
                    typeof(Page).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription"), typeof(DialogRequests));
                requests.Dialogs = dialogs;
                var alertManager = typeof(Window).GetProperty("AlertManager", Any).GetValue(Window);
                // A page the phone shows has a platform view laid out on the screen: then it can
                // show alerts, and the window's alert manager (unsubscribed at each page change)
                // subscribes again.
                var display = DeviceDisplay.MainDisplayInfo;
                void Shown(Page page)
                {
                    page.IsPlatformEnabled = true;
                    ((IView)page).Measure(display.Width / display.Density, display.Height / display.Density);
                    ((IView)page).Arrange(new Rect(0, 0, display.Width / display.Density, display.Height / display.Density));
                    alertManager.GetType().GetField("_subscription", Any).SetValue(alertManager, requests);
                }
                App.PageAppearing += (_, page) => Shown(page);
                // The window's first page (and the page it holds) appeared before the hook.
                Shown(Window.Page);
                if (Window.Page is NavigationPage first)
                    Shown(first.CurrentPage);

                IWindow window = Window;
                window.Created();
                window.Activated();
            });
            Settle();
        }

        void Open(string target)
        {
            lock (Opened)
                Opened.Add(target);
        }

        void Settle() => dispatcher.WaitIdle(() => ticker.IsRunning, () => dialogs.Count > 0 || CrossFingerprint.Pending != null, SettleTimeout);

        /// <summary>Runs one command as the user would, waits for the app to settle, returns the screen.</summary>
        public string Run(string command)
        {
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            string note = null;
            try
            {
                switch (verb)
                {
                    case "wait":
                        Thread.Sleep(int.Parse(words[1]));
                        break;
                    case "restart":
                        Restart();
                        break;
                    case "sleep":
                        dispatcher.Invoke(() => { IWindow window = Window; window.Deactivated(); window.Stopped(); });
                        break;
                    case "resume":
                        dispatcher.Invoke(() => { IWindow window = Window; window.Resumed(); window.Activated(); });
                        break;
                    case "push":
                    case "pushtap":
                        var data = Regex.Matches(command, "(\\w+)=(?:\"([^\"]*)\"|(\\S*))")
                            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
                        dispatcher.Invoke(() =>
                        {
                            if (verb == "push")
                                CrossFirebaseCloudMessaging.Receive(data);
                            else
                                CrossFirebaseCloudMessaging.Tap(data);
                        });
                        break;
                    case "enrol":
                        CrossFingerprint.Enrolled = true;
                        break;
                    case "answer":
                        note = dispatcher.Invoke(() => Answer(command.Trim().Substring(6).Trim()));
                        break;
                    case "back":
                        note = dispatcher.Invoke(() => ((IWindow)Window).BackButtonClicked() ? null : "back not handled: Android would close the app");
                        break;
                    case "tap":
                    case "type":
                    case "pick":
                    case "toggle":
                        note = dispatcher.Invoke(() => Act(verb, words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : ""));
                        break;
                    default:
                        note = "unknown command: " + command;
                        break;
                }
            }
            catch (Exception e)
            {
                dispatcher.Errors.Enqueue(e);
            }
            Settle();
            return Screen(note);
        }

        void Restart()
        {
            Shutdown();
            Launch();
        }

        void Shutdown()
        {
            dispatcher.Invoke(() => ((IWindow)Window).Destroying());
            // What the closing app still does ends with its process: its dialogs are dismissed,
            // so nothing of it is left to show over the next app.
            for (Settle(); dialogs.Count > 0; Settle())
                dispatcher.Invoke(() => Answer("no"));
        }

        // A new process: nothing registered, subscribed or shown by an earlier App is left, and
        // the culture and time zone are the phone's (Catalan, Europe/Madrid).
        static void NewProcess()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("ca-ES");
            Environment.SetEnvironmentVariable("TZ", "Europe/Madrid");
            TimeZoneInfo.ClearCachedData();
            foreach (var name in new[] { "DependencyImplementations", "DependencyTypes" })
            {
                var registry = typeof(DependencyService).GetField(name, Any).GetValue(null);
                registry.GetType().GetMethod("Clear").Invoke(registry, null);
            }
            typeof(DependencyService).GetField("s_initialized", Any).SetValue(null, false);
            var messaging = MessagingCenter.Instance;
            foreach (var field in messaging.GetType().GetFields(Any).Where(f => !f.IsStatic))
                (field.GetValue(messaging) as System.Collections.IDictionary)?.Clear();
            ClearEvents(CrossFirebaseCloudMessaging.Current);
            typeof(UserDialogs).GetProperty(nameof(UserDialogs.LoadingTitle)).SetValue(null, null);
            typeof(Snackbar).GetProperty(nameof(Snackbar.Current)).SetValue(null, null);
            typeof(CrossFingerprint).GetField("pending", Any).SetValue(null, null);
        }

        static void ClearEvents(object source)
        {
            foreach (var field in source.GetType().GetFields(Any).Where(f => !f.IsStatic && typeof(Delegate).IsAssignableFrom(f.FieldType)))
                field.SetValue(source, null);
        }

        string Answer(string reply)
        {
            var yes = reply.Equals("yes", StringComparison.OrdinalIgnoreCase);
            var no = reply.Equals("no", StringComparison.OrdinalIgnoreCase);
            if (dialogs.Count == 0)
            {
                if (CrossFingerprint.Pending == null)
                    return "nothing to answer";
                CrossFingerprint.Answer(yes);
                return null;
            }
            switch (dialogs.Dequeue())
            {
                case AlertArguments alert:
                    alert.SetResult(yes || alert.Cancel == null || reply.Equals(alert.Accept, StringComparison.OrdinalIgnoreCase));
                    break;
                case ActionSheetArguments sheet:
                    sheet.SetResult(no ? sheet.Cancel : sheet.Buttons.Append(sheet.Destruction).FirstOrDefault(b => reply.Equals(b, StringComparison.OrdinalIgnoreCase)) ?? sheet.Cancel);
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(no ? null : reply);
                    break;
            }
            return null;
        }

        /// <summary>The alert manager's subscription: Page.DisplayAlert and the like wait here for an answer.</summary>
        public class DialogRequests : DispatchProxy
        {
            internal Queue<object> Dialogs;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name != "OnPageBusy")
                    Dialogs.Enqueue(args[1]);
                return null;
            }
        }

        /// <summary>The platform side of the App and its window: no native view, only the MAUI context.</summary>
        class HostHandler<T> : ElementHandler<T, object> where T : class, IElement
        {
            public HostHandler(IMauiContext context) : base(new PropertyMapper<T>()) => SetMauiContext(context);

            protected override object CreatePlatformElement() => new object();
        }
    }
}
