/*
 * Drives the home menu: a greeting chosen by time of day, a nine-slot array of menu cells placed
 * on a two-column grid, and the teCitesImmediates flag, which can be set from any thread. The
 * constructor fills four visible cells. It also starts submitting an appointment kept in secure
 * storage from before login, without waiting for it. LoadMenuOptions recomputes the grid
 * positions, publishes the array and sends ReloadSideMenu.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Views;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace DralaNor.ViewModels;

/// <summary>
/// Grid row, column and visibility of one menu option; row and column start at 0.
/// </summary>
public class MenuOptionCell
{
    public int Row { get; set; } = 0;
    public int Col { get; set; } = 0;
    public bool IsVisible { get; set; }
}

public class TramitsViewModel : BaseViewModel
{
    private bool _teCitesImmediates { get; set; }
    public bool teCitesImmediates
    {
        get { return _teCitesImmediates; }
        set
        {
            // Both the store and the notification run later on the main thread, so a read right
            // after a set from another thread can still return the old value.
            MainThread.BeginInvokeOnMainThread(() => {
                _teCitesImmediates = value;
                OnPropertyChanged("teCitesImmediates");
            });
        }
    }

    private MySpacePage contentPageDelegate;
    public string helloMessage
    {
        get
        {
            // Local time decides the greeting: 0:00-4:59 gives GoodNight, 5:00-14:29 GoodMorning,
            // and 14:30 onwards GoodAfternoon, so 14:29 is morning and 14:30 is afternoon. The
            // third test covers every remaining time, so the last branch gives the same text.
            DateTime now = DateTime.Now;
            if (now.Hour >= 0 && now.Hour < 5)
            {
                return Translations.Translations.GoodNight;
            }
            else if ((now.Hour >= 5 && now.Hour < 14) || (now.Hour == 14 && now.Minute < 30))
            {
                return Translations.Translations.GoodMorning;
            }
            else if (now.Hour > 14 || (now.Hour == 14 && now.Minute >= 30))
            {
                return Translations.Translations.GoodAfternoon;
            }
            else
            {
                return Translations.Translations.GoodAfternoon;
            }
        }
    }
    public MySpacePage ContentPageDelegate { get => contentPageDelegate; set => SetProperty(ref contentPageDelegate, value); }

    /// <summary>
    /// The array has nine slots, and the constructor fills the first four.
    /// </summary>
    MenuOptionCell[] cells = new MenuOptionCell[9];
    public MenuOptionCell[] Cells { get => cells; set => SetProperty(ref cells, value); }

    private bool patientCanEnterWaitingRoom = true;
    public bool PatientCanEnterWaitingRoom
    {
        get => patientCanEnterWaitingRoom;
        set => SetProperty(ref patientCanEnterWaitingRoom, value);
    }

    uint options;

    public TramitsViewModel(MySpacePage _contentPageDelegate)
    {
        ContentPageDelegate = _contentPageDelegate;
        cells[0] = new MenuOptionCell() { Row = 0, Col = 0, IsVisible = true };
        cells[1] = new MenuOptionCell() { Row = 0, Col = 1, IsVisible = true };
        cells[2] = new MenuOptionCell() { Row = 1, Col = 0, IsVisible = true };
        cells[3] = new MenuOptionCell() { Row = 1, Col = 1, IsVisible = true };
        // This is async void, so the constructor returns while the submission is still running.
        SaveNoLoginAppointment();
    }

    public async Task LoadMenuOptions()
    {
        MenuOptionCell[] newCells = new MenuOptionCell[9];
        // Visible cells take columns 0 and 1 in turn from row 1, and the row advances after column
        // 1. With cell 1 hidden, cells 0, 2 and 3 land at (row, column) (1,0), (1,1) and (2,0).
        int rowIndex = 1, colIndex = 0, validCellIndex = 0;
        // Reads all nine cells; slots 4 to 8 stay null unless they were set somewhere else.
        for (var i = 0; i < newCells.Length; i++)
        {
            // Copies references, so the same cell objects are repositioned in place.
            newCells[i] = Cells[i];
            if (newCells[i] == null)
                continue;
            if (newCells[i].IsVisible)
            {
                colIndex = validCellIndex % 2;
                newCells[i].Col = colIndex;
                newCells[i].Row = rowIndex;
                if (colIndex == 1)
                    rowIndex++;
                validCellIndex++;
            }
            else
            {
                newCells[i].Col = 0;
                newCells[i].Row = 1;
            }
        }

        Cells = newCells;
        MessagingCenter.Instance.Send(this, "ReloadSideMenu");
    }

    private async void SaveNoLoginAppointment()
    {
        var secureStorage = DependencyService.Get<SecureStorageService>();
        // The JSON stored under appointmentNoLogin is scheduled for the first patient not on hold.
        if (secureStorage.HasKey("appointmentNoLogin"))
        {
            var appointment = JsonConvert.DeserializeObject<Models.Appointment>(secureStorage.GetValue("appointmentNoLogin"));
            var appointmentsRestAPIClientService = DependencyService.Get<AppointmentsRestAPIClientService>();
            PatientsResponse getPatientsFromIPSResponse = await DependencyService.Get<PatientsRestAPIClientService>().GetPatients();
            // An invalid or missing patients reply returns before the key is deleted, so the next
            // construction tries again.
            if (getPatientsFromIPSResponse?.Valid != true)
                return;
            Patient mainPatient = getPatientsFromIPSResponse.Patients.Find(x => !x.IsHolded);
            appointment.UUID = mainPatient.Id;

            AppointmentResponse appointmentResponse = await appointmentsRestAPIClientService.ScheduleAppointment(appointment);
            // Success needs a valid reply with an appointment and no message. Any message, even on
            // a valid reply, is shown as an error with "@" removed.
            if (appointmentResponse != null && appointmentResponse.Valid && appointmentResponse.Appointment != null && string.IsNullOrEmpty(appointmentResponse.Message))
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Translations.AppointmentSavedSuccessfully, Translations.Translations.AppointmentSavedSuccessfullyDescrip, Translations.Translations.Continue);
            }
            else if (appointmentResponse != null && !string.IsNullOrEmpty(appointmentResponse.Message))
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Translations.ErrorSchedulingAppointment, appointmentResponse.Message.Replace("@", ""), Translations.Translations.Continue);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Translations.Translations.ErrorSchedulingAppointment, Translations.Translations.ErrorSchedulingAppointmentRetryToReschedule, Translations.Translations.Continue);
            }
            // The key is deleted after any of the three alerts, so a failed scheduling is not
            // retried.
            secureStorage.DeleteKey("appointmentNoLogin");
        }
    }
}
