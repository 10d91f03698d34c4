/*
 * Loads settings once, at construction, from the embedded settings.json resource and deserializes
 * them into Settings. The resource is found through the assembly that holds
 * HospitalPersistentDataStore. Settings are never refreshed from a server or cached in a file.
 */
using DralaNor.Models;
using DralaNor.Services;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

namespace DralaNor.Services
{
    public class SettingsPersistentDataStore
    {
        public Settings Settings;

        string FileName = "settings.json";

        public SettingsPersistentDataStore()
        {
            Settings = LoadLocalData();
        }

        public Settings LoadLocalData()
        {
            var assembly = typeof(HospitalPersistentDataStore).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream($"DralaNor.Resources.{FileName}");

            string data = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                data = reader.ReadToEnd();
            }

            return JsonConvert.DeserializeObject<Settings>(data);
        }
    }
}
