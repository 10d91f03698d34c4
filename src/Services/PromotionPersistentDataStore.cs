/*
 * Keeps the list of promotions. The list is refreshed from the server for the UI language and
 * cached as a file in app data. An embedded resource is the fallback while no file exists.
 * GetPromotions loads the list once and reuses it.
 */
using DralaNor.Models;
using DralaNor.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace DralaNor.Services
{
    public class PromotionPersistentDataStore : HTTPClientService
    {
        public List<Promotion> Promotions;

        string FileName = "promotions";
		private SecureStorageService secureStorage;

		public PromotionPersistentDataStore()
        {
			secureStorage = DependencyService.Get<SecureStorageService>();
        }

        public async Task UpdateLocalDataFromServer()
        {
			// Two-letter code of the UI language; for example ca gives the path
			// /files/ca/promotions.
			string currentCulture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			var contentResponse = await GetContentFromURL($"/files/{currentCulture}/{FileName}");
			// On a null response the stored file and Promotions are left as they were.
			if (contentResponse != null)
			{
				// SAVE LOCALLY 
				secureStorage.SetValue(FileName, contentResponse, true);
				// SET VARIABLE
                Promotions = LoadLocalData();
			}
		}

        public List<Promotion> LoadLocalData()
        {
            string data = "";

			if (secureStorage.HasKey(FileName, true)){
				data = secureStorage.GetValue(FileName, true);
            } else
			{
				var assembly = typeof(PromotionPersistentDataStore).GetTypeInfo().Assembly;
				Stream stream = assembly.GetManifestResourceStream($"DralaNor.Resources.{FileName}");
				using (var reader = new System.IO.StreamReader(stream))
				{
					data = reader.ReadToEnd();
				}
			}


			List<Promotion> promotions = JsonConvert.DeserializeObject<List<Promotion>>(data);
            // JSON that deserializes to null, such as the literal null, gives an empty list.
            if(promotions == null)
                return new List<Promotion>();

            foreach (Promotion p in promotions) {
                if (p.Image != null)
                {
					// The factory decodes the base64 text again each time the image source asks
					// for a stream.
					p.ImageView = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(p.Image)));
				}
            }
            // Sorted ascending by Order. OrderBy is stable, so promotions with equal Order keep
            // their stored order.
            promotions = promotions.OrderBy(x => x.Order).ToList();
            return promotions;
        }

        public List<Promotion> GetPromotions()
        {
            // Loads on the first call only. Later calls return the same list until
            // UpdateLocalDataFromServer replaces it.
            return Promotions ??= LoadLocalData();
        }

    }
}
