/*
 * Each toolbar handler clears navigation back to the root page and then pushes one destination
 * page, so that page always sits directly above the root. The appointments handler is the one
 * exception: it reuses the appointments page already on top, and does nothing when that page's
 * title already equals YourAppointments. refresh reruns InitializeComponent to rebuild the
 * toolbar, and adaptaIOS only calls refresh.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using DralaNor.Views.MySpace;
using DralaNor.Classes;
using DralaNor.Translations;
using DralaNor.Views.MySpace.Patients;

namespace DralaNor.Classes.UI
{
    /// <summary>
    /// Toolbar que agrupa los elementos del "Espai ELNELOR".
    /// </summary>
    public partial class MySpaceToolbar : ContentView
    {
        /// <summary>
        /// Inicializa el componente MySpaceToolbar.
        /// </summary>
        public MySpaceToolbar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Al pulsar el elemento de citas de la barra.
        /// </summary>
        private async void appointmentsSelected(object sender, EventArgs e)
        {
            // The top of the stack decides whether a new appointments page is built or the current
            // one is reused.
            Page lastPage = Application.Current.MainPage.Navigation.NavigationStack.Last();

            AppointmentsPage appointsPage;

            // The match is on the runtime type's simple name as a string, so only a type named
            // exactly AppointmentsPage counts as already open.
            if (!lastPage.GetType().Name.Equals("AppointmentsPage"))
            {
                appointsPage = new AppointmentsPage(null);
                appointsPage.showUpcomingAppointments();
            }
            else
            {
                appointsPage = (AppointmentsPage)lastPage;

                // A reused page whose title differs is switched to upcoming appointments; when the
                // title matches, the handler returns and the stack stays as it is.
                if (appointsPage.Title != Translations.Translations.YourAppointments)
                {
                    appointsPage.showUpcomingAppointments();
                }
                else
                {
                    //se está en la misma página, no se realiza ninguna acción
                    return;
                }
            }

            // Popping to root first also removes a reused page from the stack, so pushing it again
            // leaves the root plus that one page.
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            await Application.Current.MainPage.Navigation.PushAsync(appointsPage);
        }

        private async void patientSpaceSelected(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new InfoEspaiELNELORPage());
        }

        private async void promotionsSelected(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new PromotionsPage());
        }

        private async void usersSelected(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            await Application.Current.MainPage.Navigation.PushAsync(new PatientsManagmentPage());
        }

        /// <summary>
        /// Running InitializeComponent again rebuilds the toolbar's content.
        /// </summary>
        internal void refresh()
        {
            //reinicialitza l'espai ELNELOR
            InitializeComponent();
        }

        public void adaptaIOS()
        {
            refresh();
        }
    }
}
