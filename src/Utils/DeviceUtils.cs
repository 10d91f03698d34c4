/*
 * Provides Android-only helpers: one reads the device's Android ID, one writes a PDF stream into
 * the cache directory and opens it, and one focuses the first input control inside a tapped
 * StackLayout.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using Android.App;
using Android.Content;
using Android.Provider;

using Microsoft.Maui.Controls;
using DralaNor.Classes.UI;

using System.IO;
using System.Linq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace DralaNor.Utils
{
    public class DeviceUtils
    {
        public static string getDeviceId()
        {
            return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        }

        public static void openPDFByMemoryStrem(string uuid, MemoryStream ms)
        {
            // The file is named after uuid. WriteAllBytes overwrites an existing file with the
            // same name.
            var path = Path.Combine(FileSystem.CacheDirectory, uuid + ".pdf");
            File.WriteAllBytes(path, ms.ToArray());

            // OpenAsync is not awaited, so the hideLoading message below is sent as soon as the
            // launch starts.
            Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(path)
            });

            MessagingCenter.Send((App)Microsoft.Maui.Controls.Application.Current, "hideLoading");
        }

        public static void focusInputClickedST(object sender, EventArgs e)
        {

            // sender must be a StackLayout. The type checks use exact GetType equality, so
            // subclasses of these controls are not matched.
            var control = (sender as StackLayout).Children.FirstOrDefault(x => (x.GetType() == typeof(BorderlessPicker)) || (x.GetType() == typeof(BorderlessEntryControl)) || (x.GetType() == typeof(BorderlessDatePicker)));

            if (control == null) return;

            // For the entry control, focus goes to the last child of the first inner StackLayout
            // in its Content, which depends on that nested layout.
            if(control.GetType() == typeof(BorderlessPicker))
            {
                (control as BorderlessPicker).Focus();
            }
            else if (control.GetType() == typeof(BorderlessEntryControl))
            {
                (((control as BorderlessEntryControl).Content as StackLayout).Children.First() as StackLayout).Children.Last().Focus();
            }
            else
            {
                (control as BorderlessDatePicker).Focus();
            }
        }
    }
}
