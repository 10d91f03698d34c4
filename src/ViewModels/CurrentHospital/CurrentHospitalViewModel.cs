/*
 * Loads the stored hospital record once, during construction, through a persistent data store
 * resolved from the dependency service; nothing reloads it later.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Utils;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels.CurrentHospital
{
    public class CurrentHospitalViewModel
    {
        /// <summary>
        /// The empty default is overwritten in the constructor by whatever the store returns.
        /// </summary>
        public Models.ELNELOR_Hospital ELNELOR_Hospital { get; set; } = new Models.ELNELOR_Hospital();

        private HospitalPersistentDataStore hospitalPersistentDataStore;

        public CurrentHospitalViewModel()
        {
            RenderComponents();
        }

        private void RenderComponents()
        {
            this.hospitalPersistentDataStore = DependencyService.Get<HospitalPersistentDataStore>();
            this.ELNELOR_Hospital = this.hospitalPersistentDataStore.GetELNELOR_Hospital();
        }
    }
}
