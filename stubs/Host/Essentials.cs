// Stand-in for the Android implementations of MAUI Essentials that the app calls (secure storage,
// files, device, display, app info, preferences, launcher, permissions, main thread) and for the
// platform's named font sizes. On plain net10.0 they throw until installed; their install hooks are
// internal in MAUI 10.0.100, so they are set by reflection, and Permissions (no hook) is patched.
using System.Globalization;
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace DralaNor.Host
{
    static class Essentials
    {
        static bool patched;

        public static void Install(string dataDir, HostDispatcher dispatcher, Action<string> opened)
        {
            // Values go to a plain JSON file, whereas Android's secure storage encrypts them.
            Set(typeof(SecureStorage), "SetDefault", new FileStore(Path.Combine(dataDir, "secure_storage.json")));
            Set(typeof(Preferences), "SetDefault", new FileStore(Path.Combine(dataDir, "preferences.json")));
            Set(typeof(FileSystem), "SetCurrent", new AndroidFileSystem(dataDir));
            Set(typeof(DeviceInfo), "SetCurrent", new AndroidDeviceInfo());
            Set(typeof(DeviceDisplay), "SetCurrent", new AndroidDisplay());
            Set(typeof(AppInfo), "SetCurrent", new AndroidAppInfo());
            Set(typeof(Launcher), "SetDefault", new HostLauncher(opened));
            // VersionTracking keeps the Preferences and AppInfo it was made with: a new one per start.
            Set(typeof(VersionTracking), "SetDefault", null);
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { (Func<bool>)(() => !dispatcher.IsDispatchRequired), (Action<Action>)(a => dispatcher.Dispatch(a)) });
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new AndroidFontSizes());
            if (!patched)
            {
                patched = true;
                var harmony = new Harmony("DralaNor.Host");
                var granted = new HarmonyMethod(typeof(Essentials).GetMethod(nameof(Granted), BindingFlags.Static | BindingFlags.NonPublic));
                foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
                    harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod(name), prefix: granted);
            }
        }

        static void Set(Type type, string method, object value) =>
            type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new[] { value });

        // The user grants every permission the app asks for.
        static bool Granted(ref Task<PermissionStatus> __result)
        {
            // Returning false skips the real method and answers Granted without asking, where
            // Android checks or prompts for the permission.
            __result = Task.FromResult(PermissionStatus.Granted);
            return false;
        }
    }

    /// <summary>Secure storage and preferences, kept in a JSON file so a restart keeps them.</summary>
    class FileStore : ISecureStorage, IPreferences
    {
        readonly string path;
        readonly Dictionary<string, string> values;

        public FileStore(string path)
        {
            this.path = path;
            values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new();
        }

        void Save()
        {
            lock (values)
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public Task<string> GetAsync(string key)
        {
            lock (values)
                return Task.FromResult(values.TryGetValue(key, out var value) ? value : null);
        }

        public Task SetAsync(string key, string value)
        {
            lock (values)
                values[key] = value;
            Save();
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            bool removed;
            lock (values)
                removed = values.Remove(key);
            Save();
            return removed;
        }

        public void RemoveAll()
        {
            lock (values)
                values.Clear();
            Save();
        }

        static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (values)
                return values.ContainsKey(Key(key, sharedName));
        }

        public void Remove(string key, string sharedName = null) => Remove(Key(key, sharedName));

        public void Clear(string sharedName = null)
        {
            lock (values)
                foreach (var key in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                    values.Remove(key);
            Save();
        }

        public void Set<T>(string key, T value, string sharedName = null) =>
            SetAsync(Key(key, sharedName), value is DateTime date ? date.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            var value = GetAsync(Key(key, sharedName)).Result;
            if (value == null)
                return defaultValue;
            if (typeof(T) == typeof(DateTime))
                return (T)(object)DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    class AndroidFileSystem : IFileSystem
    {
        readonly string dataDir;

        public AndroidFileSystem(string dataDir) => this.dataDir = dataDir;

        string Folder(string name) => Directory.CreateDirectory(Path.Combine(dataDir, name)).FullName;

        public string CacheDirectory => Folder("cache");

        public string AppDataDirectory => Folder("files");

        // The app package's assets are the files shipped beside the app's assembly.
        static string Asset(string filename) => Path.Combine(AppContext.BaseDirectory, filename);

        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Asset(filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Asset(filename)));
    }

    class AndroidDeviceInfo : IDeviceInfo
    {
        /// <summary>
        /// These are fixed values, where Android reports the phone's own model, maker and OS
        /// version.
        /// </summary>
        public string Model => "Pixel 7";
        public string Manufacturer => "Google";
        public string Name => "Pixel 7";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    class AndroidDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

        /// <summary>
        /// Never raised, where Android raises it when the display changes, such as on rotation.
        /// </summary>
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    class AndroidAppInfo : IAppInfo
    {
        static readonly Version version = typeof(MauiProgram).Assembly.GetName().Version;

        public string PackageName => "com.elnelor.dralanor";
        public string Name => "DralaNor";
        public string VersionString => version.ToString(3);
        public Version Version => version;
        public string BuildString => version.Revision.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Does nothing, where Android opens the app's settings screen.
        /// </summary>
        public void ShowSettingsUI() { }
        /// <summary>
        /// Always Light, where Android reports the system's light or dark setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    /// <summary>Opens nothing: records and reports what the phone would open.</summary>
    class HostLauncher : ILauncher
    {
        readonly Action<string> opened;

        public HostLauncher(Action<string> opened) => this.opened = opened;

        /// <summary>
        /// Always true, where Android checks whether some app can handle the URI.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            opened(uri.ToString());
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            opened(request.File.FullPath);
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    /// <summary>Android's named font sizes, in device-independent units.</summary>
    class AndroidFontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 14,
            _ => 14,
        };
    }
}
