// Stand-in for the Android members the app calls outside platform views (Mono.Android):
// Application.Context, its ContentResolver and Settings.Secure.GetString. The device's secure
// settings are files in a data folder; the device id (android_id) is made once, 16 lowercase hex
// characters, and kept there.
//
// Hook: Application.DataDirectory is that folder (the host sets it); when null a per-process temp
// folder is used.
using System.Security.Cryptography;

namespace Android.Content
{
    public class ContentResolver
    {
    }

    public class Context
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }
}

namespace Android.App
{
    public class Application
    {
        public static string DataDirectory { get; set; }

        public static Android.Content.Context Context { get; } = new Android.Content.Context();

        internal static string Folder()
        {
            var folder = DataDirectory ?? Path.Combine(Path.GetTempPath(), "android-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}

namespace Android.Provider
{
    public class Settings
    {
        public class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                lock (resolver)
                {
                    var path = Path.Combine(Android.App.Application.Folder(), name);
                    if (!File.Exists(path) && name == AndroidId)
                        File.WriteAllText(path, RandomNumberGenerator.GetHexString(16, true));
                    return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                }
            }
        }
    }
}
