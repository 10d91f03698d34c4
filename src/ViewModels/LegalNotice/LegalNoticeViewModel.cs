/*
 * Loads the stored legal notice once, during construction, through a data store resolved from the
 * dependency service; the class raises no change notifications.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Utils;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels.LegalNotice
{
    public class LegalNoticeViewModel
    {
        /// <summary>
        /// Overwritten in the constructor by the store's result, so this empty default does not
        /// outlive construction.
        /// </summary>
        public Models.LegalNotice LegalNotice { get; set; } = new Models.LegalNotice();
        private LegalNoticePersistentDataStore legalNoticePersistentDataStore;

        public LegalNoticeViewModel()
        {
            RenderComponents();
        }

        private void RenderComponents()
        {
            this.legalNoticePersistentDataStore = DependencyService.Get<LegalNoticePersistentDataStore>();
            this.LegalNotice = this.legalNoticePersistentDataStore.GetLegalNotice();
        }
    }
}
