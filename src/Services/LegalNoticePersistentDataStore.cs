using DralaNor.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using System.Threading;

namespace DralaNor.Services
{
    /// <summary>
    /// This class is used to store the government legal notice.
    /// </summary>
    public class LegalNoticePersistentDataStore : HTTPClientService
    {
        public LegalNotice LegalNotice;

        private string FileName = "legal_notice";

        // Secure Storage
        private SecureStorageService secureStorage;

        public LegalNoticePersistentDataStore()
        {
            // Initialize secure storage located in the native side.
            secureStorage = DependencyService.Get<SecureStorageService>();
        }


        /// <summary>
        /// Update the locally stored data with the latest remote version.
        /// </summary>
        /// <returns></returns>
        public async Task UpdateLocalDataFromServer()
        {
            // The file is asked for in the current UI language, for example
            // "/files/es/legal_notice".
            var response = await GetContentFromURL("/files/" + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + "/" + FileName);

            // The server returns NULL if something isn't going well.
            if (response != null)
            {
                // Save the new version to the device.
                secureStorage.SetValue(FileName, response, true);
                // The saved copy is read back, so LegalNotice matches what is stored on the
                // device.
                LegalNotice = LoadLocalData();
            }
        }

        /// <summary>
        /// Load the locally stored data.
        /// </summary>
        /// <returns></returns>
        public LegalNotice LoadLocalData()
        {
            string jsonString = "";

            // Stored data wins over the bundled copy; the bundled one is used only when nothing
            // has been saved yet.
            if (secureStorage.HasKey(FileName, true))
            {
                // Load the locally stored data.
                jsonString = secureStorage.GetValue(FileName, true);
            }
            else
            {
                // Fallback to the bundled version if no local data is available.
                var assembly = typeof(LegalNoticePersistentDataStore).GetTypeInfo().Assembly;
                // The resource name is "DralaNor.Resources.legal_notice"; if it is missing the
                // stream is null and the reader constructor throws.
                Stream stream = assembly.GetManifestResourceStream("DralaNor.Resources." + FileName);
                using (var reader = new System.IO.StreamReader(stream))
                {
                    jsonString = reader.ReadToEnd();
                }
            }

            return JsonConvert.DeserializeObject<LegalNotice>(jsonString);
        }


        /// <summary>
        /// Return legal noticia data stored locally on the mobile device.
        /// </summary>
        /// <returns></returns>
        public LegalNotice GetLegalNotice()
        {
            // Before a successful UpdateLocalDataFromServer, the stored or bundled copy is loaded.
            return LegalNotice ??= LoadLocalData();
        }
    }
}
