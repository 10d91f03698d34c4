/*
 * Shows today's appointments for the active patient and lets each one be confirmed. The
 * constructor reads the active patient from secure storage as JSON, marks it read-only and starts
 * with an empty list. ExecuteLoadAppointmentsCommand clears that list, fetches today's
 * appointments and swaps in a new collection on the main thread. Confirming replaces the matching
 * entry with the server's returned appointment. Every assignment to appointments also re-raises
 * the count-based moreThanOneAppointment and nAppointmentsText.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DralaNor.Services;
using DralaNor.Models;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.Maui.Controls;
using System;
using Microsoft.Maui.ApplicationModel;
using Acr.UserDialogs;
using DralaNor.Translations;

namespace DralaNor.ViewModels.MySpace
{
    class ImmediateAppointmentsViewModel : BaseViewModel
    {
        Patient _ActivePatient { get; set; }
        public Patient ActivePatient
        {
            get
            {
                return _ActivePatient;
            }
            set
            {
                _ActivePatient = value;
                OnPropertyChanged("ActivePatient");
            }
        }
        ObservableCollection<Appointment> _appointments { get; set; }
        public ObservableCollection<Appointment> appointments
        {
            get
            {
                return _appointments;
            }
            set
            {
                _appointments = value;
                OnPropertyChanged("appointments");
                OnPropertyChanged("moreThanOneAppointment");
                OnPropertyChanged("nAppointmentsText");
            }
        }

        public bool moreThanOneAppointment
        {
            get
            {
                // False for a null list or for zero or one appointment, so the count text appears
                // only from two appointments upward.
                return appointments != null && appointments.Count > 1;
            }
        }
        public String nAppointmentsText
        {
            get
            {
                if (!this.moreThanOneAppointment) return "";

                // For three appointments this yields YouTodayHave, then "3", a space and the
                // lowercased Appointments text.
                return Translations.Translations.YouTodayHave + appointments.Count.ToString() + " " + Translations.Translations.Appointments.ToLower();
            }
        }

        public ImmediateAppointmentsViewModel()
        {
            SecureStorageService secureStorage = DependencyService.Get<SecureStorageService>();
            // Without a stored active patient, ActivePatient stays null.
            if (secureStorage.HasKey("active_patient", false)) {
                ActivePatient = JsonConvert.DeserializeObject<Patient>(secureStorage.GetValue("active_patient", false));
                ActivePatient.IsReadonly = true;
            }

            appointments = new ObservableCollection<Appointment>();
        }

        public void CleanData()
        {
            appointments.Clear();
        }

        public async Task ExecuteLoadAppointmentsCommand()
        {
            try {
                // Clearing first empties the visible list while the request is pending.
                this.CleanData();

                AppointmentsResponse appointmentsResponse = await this.getImmediateAppointments();
                // A null response and one flagged invalid both show the same alert and leave the
                // list empty.
                if (appointmentsResponse == null) {
                    this.Dialog.Alert(Translations.Translations.ErrorGettingAppointments);
                    return;
                }
                if (!appointmentsResponse.Valid) {
                    this.Dialog.Alert(Translations.Translations.ErrorGettingAppointments);
                    return;
                }

                // The bound collection is replaced on the UI thread, after the await may have
                // resumed elsewhere.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    appointments = new ObservableCollection<Appointment>(appointmentsResponse.Appointments.ToList());
                    OnPropertyChanged("appointments");
                });
            } catch (Exception) {
            }
        }

        public async Task<AppointmentsResponse> getImmediateAppointments()
        {
            AppointmentsRestAPIClientService restAPIClient = DependencyService.Get<AppointmentsRestAPIClientService>();
            return await restAPIClient.GetTodayAppointments();
        }

        public async Task<AppointmentResponse> confirmAppointment(Appointment appointment)
        {
            Dialog.ShowLoading(Translations.Translations.ConfirmingAppointment);

            AppointmentsRestAPIClientService restAPIClient = DependencyService.Get<AppointmentsRestAPIClientService>();
            AppointmentResponse ret = await restAPIClient.ConfirmAppointment(appointment);

            if (ret?.Valid == true) {
                // The returned appointment replaces the entry whose UUID matches the one that was
                // sent.
                int index = appointments.ToList().FindIndex(x => x.UUID == appointment.UUID);
                appointments[index] = ret.Appointment;

                // simulem un refresh... per forçar un redibuixat d'aquell element
                ObservableCollection<Appointment> newArray = new ObservableCollection<Appointment>(appointments.ToList());
                appointments = null; // to notify new elements
                OnPropertyChanged("appointments");
                appointments = newArray; // back to normal
                OnPropertyChanged("appointments");
            }

            // Loading is hidden whether or not confirmation succeeded, and the caller gets the raw
            // response, which may be null.
            Dialog.HideLoading();

            return ret;
        }

        /// <summary>
        /// Because the property is expression-bodied, each read builds a new Command. It can
        /// execute only for a non-null appointment whose ConfirmBtnIsEnabled is true.
        /// </summary>
        public Command confirmAppointmentCommand =>
            new Command<Appointment>(async (Appointment ap) =>
            {
                await confirmAppointment(ap);
            },
            (Appointment ap) => { return (ap != null && ap.ConfirmBtnIsEnabled); });
    }
}
