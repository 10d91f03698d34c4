/*
 * Supplies the ELNELOR_Hospital data and caches it in Hospital. The JSON comes from secure storage
 * when a copy was saved there, and otherwise from the embedded resource. UpdateLocalDataFromServer
 * fetches a copy for the current language, saves it and reloads from storage. FileName names all
 * three sources: the storage key, the resource suffix and the last path segment.
 */
using DralaNor.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http.Json;

namespace DralaNor.Services
{
    public class HospitalPersistentDataStore : HTTPClientService
    {
        public ELNELOR_Hospital Hospital;
        private SecureStorageService secureStorage;
        private string FileName = "elnelor_hospital";

        public HospitalPersistentDataStore() {
            secureStorage = DependencyService.Get<SecureStorageService>();
        }

        public async Task UpdateLocalDataFromServer()
        {
            // The language is the two-letter code of the UI culture, e.g. pt-PT gives
            // /files/pt/elnelor_hospital.
            string jsonString = await GetContentFromURL("/files/" + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + "/" + FileName);
            // if server communication does not exist, or invalid response, nothing to be done
            if (jsonString != null) {
                secureStorage.SetValue(FileName, jsonString, true);
                Hospital = LoadLocalData();
            }
        }

        public ELNELOR_Hospital LoadLocalData()
        {
            var jsonString = String.Empty;

            // first try secureStorage, otherwise use the resource file
            if (secureStorage.HasKey(FileName, true)) {
                jsonString = secureStorage.GetValue(FileName, true);
            }
            else {
                using var reader = new StreamReader(typeof(HospitalPersistentDataStore).GetTypeInfo().Assembly.GetManifestResourceStream("DralaNor.Resources." + FileName));
                jsonString = reader.ReadToEnd();
            }
            
            ELNELOR_Hospital hospital = JsonConvert.DeserializeObject<ELNELOR_Hospital>(jsonString);
            // The factory decodes the Base64 Image text anew each time the image source opens its
            // stream.
            hospital.ImageView = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(hospital.Image)));


            return hospital;

        }

        public ELNELOR_Hospital GetELNELOR_Hospital()
        {
            // ??= loads the data on the first call and returns the cached object after that, until
            // UpdateLocalDataFromServer replaces it.
            return Hospital ??= LoadLocalData();
        }

    }
}
