/*
 * Loads the upcoming appointments for display. ExecuteLoadAppointmentsCommand empties the list,
 * then fetches the hospital catalog and the appointments. It marks each appointment upcoming and
 * attaches its hospital by UUID. It then replaces the collection on the main thread and reports
 * through noAppointmentsToShow whether the list is empty. A null or invalid reply raises one
 * alert, and any exception during the load is caught and dropped, leaving the list as it stands.
 */
using System.Collections.ObjectModel;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels;

public class UpcomingAppointmentsViewModel : BaseViewModel
{
    public string PatientId;
    private ObservableCollection<Appointment> _appointments;
    public ObservableCollection<Appointment> Appointments
    {
        get => _appointments;
        set => SetProperty(ref _appointments, value);
    }
    public List<Hospital> Hospitals { get; set; }

    public Command LoadAppointmentsCommand { get; set; }
    public Command ScheduleAppointmenCommand { get; set; }

    private UpcomingAppointmentsView ViewDelegate;

    public UpcomingAppointmentsViewModel(UpcomingAppointmentsView viewDelegate, string patientId)
    {
        ViewDelegate = viewDelegate;
        PatientId = patientId;
        Appointments = new ObservableCollection<Appointment>();
        LoadAppointmentsCommand = new Command(async () => await ExecuteLoadAppointmentsCommand());
        // Opens the scheduling page with a null argument.
        ScheduleAppointmenCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new ScheduleAppointmentPage(null)));

    }

    public void CleanData()
    {
        Appointments.Clear();
    }

    public async Task ExecuteLoadAppointmentsCommand()
    {
        List<Appointment> resAppointments;
        try
        {
            // The list is emptied first, so a failed load ends with an empty list rather than the
            // previous one.
            CleanData();
            var resHosp = await getHospitals();
            // A failed hospital load leaves Hospitals as it was, null on the first load, and the
            // appointments are then listed without their hospital.
            if (resHosp?.Valid == true)
            {
                Hospitals = resHosp.Hospitals;
            }
            AppointmentsResponse response = await getUpcomingAppointments();
            string errorMessage = "No s'han pogut carregar les properes cites, provi-ho més tard.";
            if (response == null)
            {
                Dialog.Alert(errorMessage);
            }
            else if (!response.Valid)
            {
                Dialog.Alert(errorMessage);
            }
            else
            {
                // A missing appointment list is treated as empty.
                resAppointments = response.Appointments ?? new List<Appointment>();
                Appointments.Clear();
                foreach(var appointment in resAppointments)
                {
                    appointment.IsUpcoming = true;
                    // Hospital stays null when the catalog is unavailable or no UUID matches.
                    appointment.Gap.Hospital = Hospitals?.FirstOrDefault(x => x.UUID == appointment.Gap.HospitalUUID);
                }
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // A new collection replaces the old one on the main thread, and the message
                    // carries true when there is nothing to show.
                    Appointments = new ObservableCollection<Appointment>(resAppointments);
                    OnPropertyChanged(nameof(Appointments));
                    MessagingCenter.Send(this, "noAppointmentsToShow", Appointments.Count == 0);
                });
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Both loaders resolve their service on each call and return its reply unchanged, and the
    /// caller handles a null reply.
    /// </summary>
    public async Task<HospitalsResponse> getHospitals()
    {
        CatalogRestAPIClientService catalogService = DependencyService.Get<CatalogRestAPIClientService>();
        return await catalogService.GetHospitals();
    }

    public async Task<AppointmentsResponse> getUpcomingAppointments()
    {
        AppointmentsRestAPIClientService appointmentsService = DependencyService.Get<AppointmentsRestAPIClientService>();
        return await appointmentsService.GetUpcomingAppointments();
    }
}
