/*
 * Backs the settings screen: a two-entry language picker, the app version string and a news
 * subscription switch. Each language entry starts selected when its code equals the name of the
 * current UI culture, and saving is allowed once any entry is selected. The save command pushes
 * the chosen locale to the user's server record and switches the app's cultures. It then refreshes
 * hospital, legal-notice and promotion data from the server before sending
 * "RebootAfterChangeLanguage".
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Acr.UserDialogs;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Models;
using System.Threading;
using System.Globalization;

namespace DralaNor.ViewModels
{
    public class SettingsViewModel : BaseViewModel

    {
        UserRestAPIClientService service { get; set; }
        User user { get; set; }
        public List<LanguageConfig> languages { get; set; }
        public String versionStr { get; set; }
        /// <summary>
        /// FindIndex returns -1 when nothing is selected, so this becomes true once any language is
        /// selected.
        /// </summary>
        public bool saveEnabled => languages.FindIndex(x => x.selected) > -1;
        public Command SaveLanguageCommand { get; private set; }

        /// <summary>
        /// The device's subscription to the news group; switching it changes it on the server.
        /// </summary>
        public bool newsSubscribed
        {
            get => DependencyService.Get<GroupSubscriptionsClientService>().IsSubscribed("news");
            set
            {
                // An unchanged value returns early, so setting the current state makes no service
                // call.
                if (value == newsSubscribed)
                    return;
                if (value)
                    DependencyService.Get<GroupSubscriptionsClientService>().SubscribeTo("news");
                else
                    DependencyService.Get<GroupSubscriptionsClientService>().UnsubscribeFrom("news");
            }
        }

        public SettingsViewModel()
        {
            service = DependencyService.Get<UserRestAPIClientService>();
            var currentCulture = Thread.CurrentThread.CurrentUICulture.ToString();
            this.languages = new List<LanguageConfig>()
            {
                new LanguageConfig(){ language = Translations.Translations.Catalan, keyLang ="ca-ES", selected = ("ca-ES" == currentCulture) },
                new LanguageConfig(){ language = Translations.Translations.Spanish, keyLang ="es-ES", selected = ("es-ES" == currentCulture) }
            };
            // With a current version of 2.3, this reads "v2.3".
            versionStr = "v" + VersionTracking.CurrentVersion;

            this.SaveLanguageCommand = new Command(
                   async () =>
                   {
                       // Takes the first selected entry.
                       var conf = this.languages.Find(x => x.selected);

                       UserDialogs.Instance.ShowLoading(Translations.Translations.TranslatingApplication);


                       //Retrieve user Info
                       var getUserResponse = await service.GetUserInfo();

                       // The server locale changes only when the user record was fetched; the app
                       // language still changes locally either way.
                       if (getUserResponse?.Valid == true) {
                           this.user = getUserResponse.user;
                           //We prepare the data with the new language to update the user in the system
                           this.user.Locale = conf.keyLang.Replace("-", "_");
                           await service.ModifyUser(this.user);
                       }

                       // Setting the current culture and both default cultures makes the current
                       // thread and threads created later use the chosen language.
                       System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo(conf.keyLang);
                       System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                       System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;

                       Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture;
                       Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;

                       MessagingCenter.Send(this, "ReloadSideMenu");

                       var hospitalPersistentDataStore = DependencyService.Get<HospitalPersistentDataStore>();
                       // The stores are refreshed one at a time, after the culture switch and
                       // before the restart message.
                       await hospitalPersistentDataStore.UpdateLocalDataFromServer();

                       var legalNoticePersistentDataStore = DependencyService.Get<LegalNoticePersistentDataStore>();
                       await legalNoticePersistentDataStore.UpdateLocalDataFromServer();

                       var promotionPersistentDataStore = DependencyService.Get<PromotionPersistentDataStore>();
                       await promotionPersistentDataStore.UpdateLocalDataFromServer();

                       MessagingCenter.Send(this, "RebootAfterChangeLanguage");
                       UserDialogs.Instance.HideLoading();
                   }
                );
        }

        /// <summary>
        /// saveEnabled is computed from the entries in languages and is re-read only when its own
        /// change is raised, so both names are raised.
        /// </summary>
        internal void updateView()
        {
            this.OnPropertyChanged("languages");
            this.OnPropertyChanged("saveEnabled");
        }
    }
}
