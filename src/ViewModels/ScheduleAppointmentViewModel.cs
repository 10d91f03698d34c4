using Acr.UserDialogs;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Utils;
using DralaNor.Views;
using DralaNor.Views.MySpace;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Maui.Platform;
using XCalendar.Maui.Views;

namespace DralaNor.ViewModels;

/// <summary>
/// Drives the booking form as a cascade: type, then insurance, then specialty or professional, then
/// team and service, then day and gap. Changing one level clears every level below it and reloads
/// from the backend.
/// </summary>
public class ScheduleAppointmentViewModel : BaseViewModel, IAlertByVM, IConfirmByVM
{
    /// <summary>
    /// Order matters: seleccionaObjecte switches on the index in this list, so Team is 3 and
    /// Professional is 4 here, unlike the order of the fields below.
    /// </summary>
    private List<Type> tipusEscollibles => new List<Type>{typeof(AppointmentType), typeof(Insurance), typeof(Specialty), typeof(Team), typeof(Professional),typeof(Service) };

    // ---  Like a global var to show the loading screen  ---
    IProgressDialog _progress;

    // Bandera para evitar trigger todo en selectores
    private bool _suppress = false;

    private ScheduleAppointmentPage contentPage { get; set; }
    public CultureInfo Culture { get; set; } = Thread.CurrentThread.CurrentUICulture;

    // --- Commands to open popup for confirmation  ---
    public ICommand ConfirmAppointmentCommand { get; private set; }
    public ICommand ConfirmedAppointmentCommand { get; private set; }
    public ICommand ModifyAppointmentCommand { get; private set; }
    public ICommand CancelAppointmentCommand { get; private set; }
    public ICommand CancelAppointmentCancellationCommand { get; private set; }
    // ---  ---

    // --- Lists to show in the lists in the xaml  ---
    public ObservableCollection<AppointmentType> AppointmentTypes { get; } = new ObservableCollection<AppointmentType>();
    public ObservableCollection<Insurance> Insurances { get; } = new ObservableCollection<Insurance>();
    public ObservableCollection<Hospital> Hospitals { get; } = new ObservableCollection<Hospital>();
    public ObservableCollection<Specialty> Specialties { get; } = new ObservableCollection<Specialty>();
    public ObservableCollection<Professional> Professionals { get; } = new ObservableCollection<Professional>();
    public ObservableCollection<Service> Services { get; } = new ObservableCollection<Service>();
    public ObservableCollection<Team> Teams { get; } = new ObservableCollection<Team>();
    public ObservableCollection<DateTime> Days { get; } = new ObservableCollection<DateTime>();
    public ObservableCollection<Gap> Gaps { get; } = new ObservableCollection<Gap>();
    // ---  ---


    // --- Selections made by the client (with "MODIFY THE SELECT" command, the selections will be restricted) ---
    private AppointmentType _appointmentType;
    private Insurance _insurance;
    private Specialty _specialty;
    private Professional _professional;
    private Team _team;
    private Service _service;

    /// <summary>
    /// Propertie of the type selected by the user, this preject has been refactorized to be usefull involving insurance, this will trigger
    /// the navbar info in the header and can modify the layout when displaying its value
    /// </summary>
	public AppointmentType appointmentType {
        get => _appointmentType;
        set {
            // Reference comparison, not Code comparison: re-assigning an equal but new instance
            // after a list reload still runs the reset and reload below.
            if (ReferenceEquals(_appointmentType, value)) return;
            _appointmentType = value;

            // Inside Suppress only notifications are raised, so programmatic restores do not clear
            // the lower levels or start another load.
            if (_suppress)
            {
                OnPropertyChanged(nameof(appointmentType));
                OnPropertyChanged(nameof(IsInsurance));
                OnPropertyChanged(nameof(ShowProfessionalAndSpecialty));
                OnPropertyChanged(nameof(SpecialtyHasTeams));
                OnPropertyChanged(nameof(ShowServices));
                OnPropertyChanged(nameof(ShowDays));
                OnPropertyChanged(nameof(ShowGaps));
                OnPropertyChanged(nameof(iAT));

                return;
            }

            // Restablecer campos porque recargaremos todo
            Suppress(() =>
            {
                insurance = null;
                specialty = null;
                professional = null;
                team = null;
                service = null;
                Days.Clear();
                Gaps.Clear();
                CalendarDate = null;
                SelectedGap = null;
            });

            // For the INSURANCE type the patient's own insurance is preselected; this only works
            // if Insurances is already loaded, otherwise it stays null.
            if (value != null && value.Type == "INSURANCE")
            {
                if(userInsurance != null)
                {
                    Suppress(() =>
                    {
                        insurance = Insurances?.FirstOrDefault(x => x.Code == userInsurance.Code);
                    });
                    OnPropertyChanged(nameof(insurance));
                }
            }

            OnPropertyChanged(nameof(appointmentType));
            OnPropertyChanged(nameof(IsInsurance));
            OnPropertyChanged(nameof(ShowProfessionalAndSpecialty));
            OnPropertyChanged(nameof(SpecialtyHasTeams));
            OnPropertyChanged(nameof(ShowServices));
            OnPropertyChanged(nameof(ShowDays));
            OnPropertyChanged(nameof(ShowGaps));
            OnPropertyChanged(nameof(iAT));

            // The load starts without being awaited, from the setter.
            if (ShowProfessionalAndSpecialty) LoadSpecialtiesAndProfessionals();
        }
    }

    /// <summary>
    /// Index selected in the list od appointmentType, used to jump into a exact item od the list from code
    /// </summary>
    public int? iAT
    {
        get
        {
            // Returns -1 when the selection is not in the list, and 0 when nothing is selected,
            // since the placeholder at index 0 has a null Type.
            return AppointmentTypes?.ToList().FindIndex(x => x.Type == appointmentType?.Type);
        }
    }

    /// <summary>
    ///  User Insurance of the patient client
    /// </summary>
    private Insurance userInsurance { get; set; }

    /// <summary>
    /// Propertie of the current insurance selected, with this the reschedule of the isInsurance process can be done
    /// </summary>
    public Insurance insurance
    {
        get => _insurance;
        set
        {
            if (ReferenceEquals(_insurance, value)) return;
            _insurance = value;

            if (_suppress)
            {
                OnPropertyChanged(nameof(insurance));
                OnPropertyChanged(nameof(ShowProfessionalAndSpecialty));
                OnPropertyChanged(nameof(SpecialtyHasTeams));
                OnPropertyChanged(nameof(ShowServices));
                OnPropertyChanged(nameof(ShowDays));
                OnPropertyChanged(nameof(ShowGaps));
                OnPropertyChanged(nameof(iI));
                return;
            }

            Suppress(() =>
            {
                // Restablecer campos porque recargaremos todo
                specialty = null;
                professional = null;
                team = null;
                service = null;
                Days.Clear();
                Gaps.Clear();
                CalendarDate = null;
                SelectedGap = null;
            });

            OnPropertyChanged(nameof(insurance));
            OnPropertyChanged(nameof(ShowProfessionalAndSpecialty));
            OnPropertyChanged(nameof(SpecialtyHasTeams));
            OnPropertyChanged(nameof(ShowServices));
            OnPropertyChanged(nameof(ShowDays));
            OnPropertyChanged(nameof(ShowGaps));
            OnPropertyChanged(nameof(iI));

            // Clearing back to the placeholder (null Code) resets the lower levels but does not
            // reload.
            if (value != null && value.Code != null) LoadSpecialtiesAndProfessionals();
        }
    }

    /// <summary>
    /// Index selected in the list od the insurance, used to jump into a exact item od the list from code
    /// </summary>
    public int? iI
    {
        get
        {
            return Insurances?.ToList().FindIndex(x => x.Code == insurance?.Code);
        }
    }

    /// <summary>
    /// Propertie of the specialty selected, with this the reschedule of the doctor process and its available times per days, can be done
    /// </summary>
    public Specialty specialty
    {
        get => _specialty;
        set
        {
            if (ReferenceEquals(_specialty, value)) return;
            _specialty = value;

            if (_suppress)
            {
                OnPropertyChanged(nameof(specialty));
                OnPropertyChanged(nameof(SpecialtyHasTeams));
                OnPropertyChanged(nameof(ShowServices));
                OnPropertyChanged(nameof(ShowDays));
                OnPropertyChanged(nameof(ShowGaps));
                OnPropertyChanged(nameof(iSP));
                return;
            }

            Suppress(() =>
            {
                // Restablecer campos porque recargaremos todo
                team = null;
                service = null;
                Days.Clear();
                Gaps.Clear();
                CalendarDate = null;
                SelectedGap = null;
            });

            OnPropertyChanged(nameof(specialty));
            OnPropertyChanged(nameof(SpecialtyHasTeams));
            OnPropertyChanged(nameof(ShowServices));
            OnPropertyChanged(nameof(ShowDays));
            OnPropertyChanged(nameof(ShowGaps));
            OnPropertyChanged(nameof(iSP));

            // Specialty, professional, team and service all share one reload, which refetches
            // every list and reselects using the current choices.
            if (value != null && value.Code != null)
                LoadServicesFilterProfessionalsCheckTeams();
        }
    }

    /// <summary>
    /// Index selected in the list od the specialty, used to jump into a exact item od the list from code
    /// </summary>
    public int? iSP
    {
        get
        {
            return Specialties?.ToList().FindIndex(x => x.Code == specialty?.Code);
        }
    }

    public Professional professional
    {
        get => _professional;
        set
        {
            if (ReferenceEquals(_professional, value)) return;
            _professional = value;

            if (_suppress)
            {
                OnPropertyChanged(nameof(professional));
                OnPropertyChanged(nameof(SpecialtyHasTeams));
                OnPropertyChanged(nameof(ShowServices));
                OnPropertyChanged(nameof(ShowDays));
                OnPropertyChanged(nameof(ShowGaps));
                OnPropertyChanged(nameof(iP));
                return;
            }

            Suppress(() =>
            {
                // Restablecer campos porque recargaremos todo
                service = null;
                Days.Clear();
                Gaps.Clear();
                CalendarDate = null;
                SelectedGap = null;
            });

            OnPropertyChanged(nameof(professional));
            OnPropertyChanged(nameof(SpecialtyHasTeams));
            OnPropertyChanged(nameof(ShowServices));
            OnPropertyChanged(nameof(ShowDays));
            OnPropertyChanged(nameof(ShowGaps));
            OnPropertyChanged(nameof(iP));

            if (value != null && value.Code != null)
                LoadServicesFilterProfessionalsCheckTeams();
        }
    }

    /// <summary>
    /// Index selected in the list od doctors, used to jump into a exact item od the list from code
    /// </summary>
    public int? iP
    {
        get
        {
            return Professionals?.ToList().FindIndex(x => x.Code == professional?.Code);
        }
    }

    public Team team
    {
        get => _team;
        set
        {
            if (ReferenceEquals(_team, value)) return;
            _team = value;

            if (_suppress)
            {
                OnPropertyChanged(nameof(team));
                OnPropertyChanged(nameof(SpecialtyHasTeams));
                OnPropertyChanged(nameof(ShowServices));
                OnPropertyChanged(nameof(ShowDays));
                OnPropertyChanged(nameof(ShowGaps));
                OnPropertyChanged(nameof(iT));
                return;
            }

            Suppress(() =>
            {
                // Restablecer campos porque recargaremos todo
                service = null;
                Days.Clear();
                Gaps.Clear();
                CalendarDate = null;
                SelectedGap = null;
            });

            OnPropertyChanged(nameof(team));
            OnPropertyChanged(nameof(SpecialtyHasTeams));
            OnPropertyChanged(nameof(ShowServices));
            OnPropertyChanged(nameof(ShowDays));
            OnPropertyChanged(nameof(ShowGaps));
            OnPropertyChanged(nameof(iT));

            if (value != null && value.Code != null)
                LoadServicesFilterProfessionalsCheckTeams();
        }
    }

    /// <summary>
    /// Index selected in the list od teams, used to jump into a exact item od the list from code
    /// </summary>
    public int? iT
    {
        get
        {
            return Teams?.ToList().FindIndex(x => x.Code == team?.Code);
        }
    }

    public Service service
    {
        get => _service;
        set
        {
            if (ReferenceEquals(_service, value)) return;
            _service = value;

            if (_suppress)
            {
                OnPropertyChanged(nameof(service));
                OnPropertyChanged(nameof(ShowDays));
                OnPropertyChanged(nameof(ShowGaps));
                OnPropertyChanged(nameof(iS));
                return;
            }

            Suppress(() =>
            {
                // Restablecer campos porque recargaremos todo
                Days.Clear();
                Gaps.Clear();
                CalendarDate = null;
                SelectedGap = null;
            });

            OnPropertyChanged(nameof(service));
            OnPropertyChanged(nameof(ShowDays));
            OnPropertyChanged(nameof(ShowGaps));
            OnPropertyChanged(nameof(iS));

            if (value != null && value.Code != null)
                LoadServicesFilterProfessionalsCheckTeams();
        }
    }

    /// <summary>
    /// Index selected in the list od services, used to jump into a exact item od the list from code
    /// </summary>
    public int? iS
    {
        get
        {
            // Checks Teams for null but reads Services; both are never null since they are
            // initialised at construction.
            return Teams != null ? Services.ToList().FindIndex(x => x.Code == service?.Code) : -1;
        }
    }
    // --- End Selections made by the client  ---

    /// <summary>
    /// User logged, if this is not null, the patient Id and all its stuff will be take from it
    /// </summary>
    public User currentUser { get; set; }

    /// <summary>
    /// Name of the person, as user or patient, this will change as the use chooses deppending of which his selected
    /// </summary>
    public Patient currentPatient { get; set; }

    /// <summary>
    /// Information needed in the BE to book an appointment
    /// </summary>
    private Appointment _appointment { get; set; }
    public Appointment appointment
    {
        get => _appointment;

        set
        {
            _appointment = value;
            OnPropertyChanged(nameof(appointment));
        }
    }

    public Appointment appointmentToEdit { get; set; }

    /// <summary>
    /// clone from the origianl appointment and we will compare our modifiedAppointment with it later
    /// </summary>
    private Appointment originalAppointment { get; set; }

    // Gestiona los plazos y eventos mostrados
    public CustomCalendarViewModel calendarVM { get; set; }

    public bool confirmAppointmentClicked { get; set; } = false;
    public bool cancelAppointmentClicked { get; set; } = false;
    public bool isEdit { get; set; }
    public bool notEdit => !isEdit;
    public bool reused { get; set; }
    public bool notReused => !reused;

    public bool ShowErrorPopUp { get; set; } = false;
    public bool modifiedFields { get; set; } = false;

    public string ErrorMsgPopUp { get; set; } = "";
    public string ErrorTitlePopUp { get; set; } = "";

    public string TitlePopUp { get; set; }
    public string MsgPopUp { get; set; }
    public string AcceptTextPopUp { get; set; }
    public string CancelTextPopUp { get; set; }
    public bool ShowPopUp { get; set; } = false;

    public bool IsInsurance => appointmentType != null && appointmentType.Type == "INSURANCE";
    /// <summary>
    /// Greater than 2 because the list always holds a blank placeholder. A single real team gives a
    /// count of 2 and is auto-picked, so no team selector is needed.
    /// </summary>
    public bool SpecialtyHasTeams => Teams != null && Teams.Count > 2;
    public bool ShowProfessionalAndSpecialty
    {
        get
        {
            // Si es asegurado (tipo INSURANCE), requiere seguro elegido
            if (IsInsurance)
            {
                return insurance != null && insurance.Code != null;
            }
            else
            {
                // Resto de tipos:
                return appointmentType != null && appointmentType.Type != null;
            }
        }
    }

    public bool ShowServices
    {
        get
        {
            // Requisito: profesional y especialidad previamente mostrados y con valor
            if (ShowProfessionalAndSpecialty
                && ((professional != null && professional.Code != null)
                    || (specialty != null && specialty.Code != null)))
            {
                // Si la especialidad no tiene equipos/corporaciones, no requiere team
                if (SpecialtyHasTeams)
                {
                    // Si la especialidad tiene equipos/corporaciones, requiere elegir uno para continuar
                    return team != null && team.Code != null; 
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }

    public bool ShowDays
    {
        get
        {
            // Requisito: profesional, especilalidad y servicio mostrados y con valor
            return appointmentType != null && appointmentType.Type != null && ShowServices
                && service != null && service.Code != null;
        }
    }

    public bool ShowGaps
    {
        get
        {
            // Requisito: profesional, especilalidad y servicio mostrados y con valor
            return ShowDays && Gaps.Count > 0;
        }
    }

    public bool ShowSaveAppointmentButton {
        get {
            return ShowGaps && SelectedGap != null;
        } 
    }

    public string patientFullName
    {
        get
        {
            if (currentPatient != null)
            {
                return currentPatient.FullName;
            }
            return "";
        }
    }

    /// <summary>
    /// get if the professional we have selected has teams or we want to show the specialty that retrieves alone
    /// </summary>
    public string specialtyString
    {
        get
        {
            if (team != null)
            {
                return team.Name;
            }
            else
            {
                if (specialty != null)
                {
                    return specialty.Name;
                }
                return "";
            }
        }
    }

    public DateTime? CalendarDate { get; set; }

    public Gap SelectedGap { get; set; }

    private string from { get; set; }

    private string to { get; set; }

    private string unlockGapsCode { get; set; }

    public ScheduleAppointmentViewModel(ScheduleAppointmentPage page, Appointment sourceAppointment)
    {
        isEdit = false;
        reused = false;
        contentPage = page;
        appointment = new Appointment();
        appointmentToEdit = new Appointment();

        // The passed appointment is copied field by field into appointmentToEdit, whose values are
        // consumed (nulled) as each list is restored, so later reloads use the user's live
        // choices.
        if (sourceAppointment != null)
        {
            reused = true;
            appointmentToEdit.UUID = sourceAppointment.UUID;
            appointmentToEdit.Type = sourceAppointment.Type;
            appointmentToEdit.InsuranceCode = sourceAppointment.InsuranceCode;

            appointmentToEdit.Gap.SpecialtyCode = sourceAppointment.Gap.SpecialtyCode;
            appointmentToEdit.Gap.DoctorCode = sourceAppointment.Gap.DoctorCode;
            appointmentToEdit.Gap.ServiceCode = sourceAppointment.Gap.ServiceCode;
            appointmentToEdit.Gap.ServiceName = sourceAppointment.Gap.ServiceName;
            appointmentToEdit.Gap.TeamCode = sourceAppointment.Gap.TeamCode;
            appointmentToEdit.Gap.UUID = sourceAppointment.Gap.UUID;
            appointmentToEdit.Gap.Date = sourceAppointment.Gap.Date;

            // With a UUID the save is a reschedule of that appointment; without one it is a reuse
            // that books a new appointment.
            isEdit = sourceAppointment.UUID != null;
        }

        // Look for the data of the user. It is setted as nullable because if the user is not logged, the appointment data will be null
        string activePatient = DependencyService.Get<SecureStorageService>().GetValue("active_patient", false);
        // A null currentPatient marks a guest. Saving then stores the booking locally instead of
        // posting it.
        this.currentPatient = string.IsNullOrEmpty(activePatient) ? null : JsonConvert.DeserializeObject<Patient>(activePatient);

        // Command inicialization
        ConfirmAppointmentCommand = new Command(() => confirmAppointment());
        ConfirmedAppointmentCommand = new Command(() => confirmedAppointment());
        ModifyAppointmentCommand = new Command(() => modifyAppointment());
        CancelAppointmentCommand = new Command(() => cancelAppointment());
        CancelAppointmentCancellationCommand = new Command(() => cancelAppointmentCancellation());
        calendarVM = new CustomCalendarViewModel(this);
    }

    /// <summary>
    /// The method for initializate all the list in the screen
    /// </summary>
    /// <returns></returns>
    public async Task InitializeAsync()
    {
        await ShowOrUpdateLoadingAsync(Translations.Translations.LoadingLists);

        // --- Obtenemos la info del servicio  ---
        UserResponse userResponse = null;

        // User info is only fetched for a logged-in patient, so userInsurance stays null for
        // guests.
        if(currentPatient != null)
            userResponse = await DependencyService.Get<UserRestAPIClientService>().GetUserInfo();

        AppointmentTypesResponse appointmentTypesResponse = await getAppointmentTypes();
        HospitalsResponse hospitalsResponse = await getHospitals();
        InsurancesResponse insurancesResponse = await getInsurances();

        // --- Almacenamos la info respondida y la ordenamos segun lo que necesitamos mostrar en los selectores  ---
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (userResponse != null)
            {
                currentUser = userResponse.user;
                userInsurance = currentUser.Insured != null ? currentUser.Insured.Insurance : null;
            }

            Specialties.Clear();
            Professionals.Clear();

            if (appointmentTypesResponse?.Valid ?? false)
            {
                AppointmentTypes.Clear();

                // The placeholder at index 0 lets the picker show an empty choice. With exactly
                // one real type the count is 2, and Last() selects it automatically.
                AppointmentTypes.Add(new AppointmentType { Type = null, Name = "" }); // placeholder
                foreach (var item in appointmentTypesResponse.AppointmentTypes)
                    AppointmentTypes.Add(item);
            }

            // Restaura la selección de tipo SIN disparar OnSelectionChanged
            Suppress(() =>
            {
                // appointmentToEdit takes priority over the current choice, and it is cleared
                // after use so it only preloads the form once.
                var desiredType = appointmentToEdit?.Type ?? appointmentType?.Type;

                // Busca por Type; si no, intenta selección única con placeholder, si no, null
                appointmentType = AppointmentTypes.FirstOrDefault(x => x.Type == desiredType)
                                  ?? (AppointmentTypes.Count == 2 ? AppointmentTypes.Last() : null);

                // Consumimos la prop temporal para evitar re-hidratar en recargas posteriores
                if (!string.IsNullOrEmpty(appointmentToEdit?.Type))
                {
                    appointmentToEdit.Type = null;
                }
            });

            if (hospitalsResponse?.Valid ?? false)
            {
                Hospitals.Clear();

                foreach (var item in hospitalsResponse.Hospitals)
                    Hospitals.Add(item);

                // The hospital with UUID "D" is the default. getAvailableAppointmentDays and
                // getAvailableGaps also fall back to "D" when no hospital is set.
                appointment.Gap.Hospital = Hospitals.FirstOrDefault(x => x.UUID == "D");
            }

            if (insurancesResponse?.Valid ?? false)
            {
                Insurances.Clear();

                Insurances.Add(new Insurance { Code = null, Name = "" }); // placeholder
                foreach (var item in insurancesResponse.Insurances)
                    Insurances.Add(item);
            }

            // Restaura la selección de seguro SIN disparar OnSelectionChanged
            Suppress(() =>
            {
                // Priority order: the edited appointment, then the current choice, then the user's
                // own insurance, the last only for the INSURANCE type.
                var desiredInsurance = appointmentToEdit?.InsuranceCode
                                       ?? insurance?.Code
                                       ?? (IsInsurance ? userInsurance?.Code : null);

                insurance = Insurances.FirstOrDefault(x => x.Code == desiredInsurance)
                            ?? (Insurances.Count == 2 ? Insurances.Last() : null);

                // también consumimos si venía del appointmentToEdit
                if (!string.IsNullOrEmpty(appointmentToEdit?.InsuranceCode))
                {
                    appointmentToEdit.InsuranceCode = null;
                }
            });

            if (isEdit || reused)
            {
                userInsurance = currentUser?.Insured?.Insurance;
            }
        });

        await HideLoadingAsync();

        // Si ya hay algo preseleccionado, recarga dependientes UNA sola vez
        if (ShowProfessionalAndSpecialty)
            LoadSpecialtiesAndProfessionals();
        
    }

    /// <summary>
    /// Cancels the cancellation without going back
    /// </summary>
    public void cancelAppointmentCancellation()
    {
        cancelAppointmentClicked = false;
        OnPropertyChanged(nameof(cancelAppointmentClicked));
    }

    /// <summary>
    /// Go to the detail of the appointment object
    /// </summary>
    private async void confirmAppointment()
    {
        appointment.AppointmentType = appointmentType;

        // Si no se seleccionó la especialidad aprovechamos para volcar la que vino predefinida
        appointment.Gap.Specialty = specialty != null && specialty.Code != null ? specialty : new Specialty { Code = SelectedGap.SpecialtyCode, Name = SelectedGap.SpecialtyName };

        // Si no se seleccionó profesional aprovechamos para volcar el que vino predefinido
        appointment.Gap.Professional = professional != null && professional.Code != null ? professional : new Professional { Code = SelectedGap.DoctorCode, Name = SelectedGap.DoctorName };
        appointment.Gap.Service = service != null && service.Code != null ? service : new Service { Code = SelectedGap.ServiceCode, Name = SelectedGap.ServiceName }; 
        appointment.Gap.Team = team != null && team.Code != null ? team : new Team { Code = SelectedGap.TeamCode, Name = SelectedGap.TeamName }; // Usamos el Team escogido en el selector en caso de que se haya seleccionado

        if (SelectedGap != null)
        {
            appointment.Gap.Situation = SelectedGap.Situation;
            appointment.Gap.Date = SelectedGap.Date;
        }

        // --- Abrimos el popup de confirmacion de la cita ---
        confirmAppointmentClicked = true;
        OnPropertyChanged(nameof(appointment));
        OnPropertyChanged(nameof(confirmAppointmentClicked));
        // ---  ---
    }

    // No hacemos nada de momento. Podemos llamar a un servicio en el backend para que
    // indique si un hueco se bloquea o no mientras el paciente tiene abierto el popup
    // de confirmacion de cita. Privilegiar la seguridad del sistema
    private async void modifyAppointment() {
        confirmAppointmentClicked = false;
        OnPropertyChanged(nameof(confirmAppointmentClicked));
    }

    /// <summary>
    /// Cancels the cancellation and goes back
    /// </summary>
    private async void cancelAppointment()
    {
        cancelAppointmentClicked = true;
        OnPropertyChanged(nameof(cancelAppointmentClicked));
    }

    /// <summary>
    /// Confirmation of the appointment, also calls the _service_ to save it
    /// </summary>
    private async void confirmedAppointment() {
        // Specify the uuid of the gap. If it is left empty, if will be generated
        appointment.Gap.UUID = SelectedGap.UUID != null ? SelectedGap.UUID : "";

        // First fill the data into the appointment object
        appointment.HisId = currentPatient != null ? currentPatient.Id : "";
        // Assumes a type is chosen. The save button only shows when ShowGaps holds, which requires
        // one.
        appointment.Type = appointmentType.Type;
        appointment.InsuranceCode = IsInsurance ? insurance.Code : "";
        appointment.InsuranceName = IsInsurance ? insurance.Name : "";

        appointment.Gap.HospitalUUID = appointment.Gap.Hospital != null ? appointment.Gap.Hospital.UUID : SelectedGap.HospitalUUID;
        appointment.Gap.HospitalName = appointment.Gap.Hospital != null ? appointment.Gap.Hospital.Name : SelectedGap.HospitalName;

        appointment.Gap.DoctorCode = professional != null && professional.Code != null ? professional.Code : SelectedGap.DoctorCode;
        appointment.Gap.DoctorName = professional != null && professional.Code != null ? professional.Name : SelectedGap.DoctorName;

        appointment.Gap.SpecialtyCode = specialty != null && specialty.Code != null ? specialty.Code : SelectedGap.SpecialtyCode;
        appointment.Gap.SpecialtyName = specialty != null && specialty.Code != null ? specialty.Name : SelectedGap.SpecialtyName;

        appointment.Gap.TeamCode = SelectedGap.TeamCode; // Si no se seleccionó equipo aprovechamos para volcar el que vino predefinida
        appointment.Gap.TeamName = SelectedGap.TeamName; // Si no se seleccionó equipo aprovechamos para volcar el que vino predefinida

        appointment.Gap.ServiceCode = service != null && service.Code != null ? service.Code : SelectedGap.ServiceCode; 
        appointment.Gap.ServiceName = service != null && service.Code != null ? service.Name : SelectedGap.ServiceName;

        // The lock code from the last gaps load is sent, so the backend can match the booking to
        // the slots locked for this session.
        appointment.Gap.Storm = unlockGapsCode;

        // Then check the status of the user that wants to take an appointment. If it is not connected, the appointment will be stored in storage
        // If it is connected, then do a POST call to store it in the actual application user
        if (currentPatient == null)
        {
            // Appointment without user session process
            DependencyService.Get<SecureStorageService>().SetValue("appointmentNoLogin", JsonConvert.SerializeObject(appointment), false);
            
            await Application.Current.MainPage.Navigation.PushModalAsync(new SuccessfulConfirmPopUpPage(Translations.Translations.Warning, Translations.Translations.ChooseBetweenSingUpOrLogIn, Translations.Translations.SignUp, Translations.Translations.LogIn, true, async () => {
                await Application.Current.MainPage.Navigation.PushAsync(new SignUpPage());
                // The schedule page is removed from the stack so going back from sign-up does not
                // return to the filled form.
                Application.Current.MainPage.Navigation.RemovePage(contentPage);
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }, async () =>
            {
                MessagingCenter.Instance.Send<BaseViewModel>(this, "SessionOpened");
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }));
        }
        else
        {
            // UUID is stored inside the DTO because it is necesary for the update where the is no query param in the api call (because we need more data than just the uuid)
            // UUID is used to identifie if it is an update (schedule from the manage appointment screen) or a new appointment process (schedule from login and choosing insurance when the user is new)
            appointment.UUID = string.IsNullOrEmpty(appointmentToEdit.UUID) ? null : appointmentToEdit.UUID; 
            if(string.IsNullOrEmpty(appointment.UUID))
            {
                await ShowOrUpdateLoadingAsync(Translations.Translations.SchedulingAppointment);
                // Appointment with user session process
                appointment.UUID = currentPatient.Id;
                AppointmentResponse appointmentResponse = await createAppointment(appointment);

                if (appointmentResponse?.Valid != true || appointmentResponse.Appointment == null)
                {
                    await HideLoadingAsync();

                    // Show error popup and close it
                    ErrorMsgPopUp = Translations.Translations.SomethingWentWrongWhenTryToScheduleAppointment;
                    ErrorTitlePopUp = Translations.Translations.ErrorSchedulingAppointment;
                    ShowErrorPopUp = true;

                    OnPropertyChanged(nameof(ErrorMsgPopUp));
                    OnPropertyChanged(nameof(ErrorTitlePopUp));
                    OnPropertyChanged(nameof(ShowErrorPopUp));
                    // ---

                    return;
                }

                await HideLoadingAsync();
            }
            else
            {
                await ShowOrUpdateLoadingAsync(Translations.Translations.ReschedulingAppointment);
                DefaultResponse response = await modifyUpcomingAppointment(appointment);

                if (response?.Valid != true)
                {
                    await HideLoadingAsync();

                    // Show error popup and close it
                    ErrorMsgPopUp = Translations.Translations.SomethingWentWrongWhenTryToScheduleAppointment;
                    ErrorTitlePopUp = Translations.Translations.ErrorSchedulingAppointment;
                    ShowErrorPopUp = true;

                    OnPropertyChanged(nameof(ErrorMsgPopUp));
                    OnPropertyChanged(nameof(ErrorTitlePopUp));
                    OnPropertyChanged(nameof(ShowErrorPopUp));
                    // ---

                    return;
                }

                await HideLoadingAsync();
            }

            // --- Show the successful appointment scheduled page ---
            await Application.Current.MainPage.Navigation.PushAsync(new SuccessfulAppointmentScheduledPage());
            // ---
        }
    }

    internal async void LoadServicesFilterProfessionalsCheckTeams()
    {
        await ShowOrUpdateLoadingAsync(Translations.Translations.GettingServicesAndTeams);
        // Yields so the loading dialog can render before the four requests start.
        await Task.Yield();

        // --- Si el usuario ya esta hecho un circulo con sus elecciones y viene ya con los valores predefinidos de la cita (viene de la pantalla de detalles de appointment)
        //     entonces se generan los selectores tal como vienen, SIN NINGUN HUECO SELECCIONADO
        // --- Si el usuario esta haciendo su primera seleccion, donde no ha habido selecciones todavia, entonces:
        //     1. Cargar los doctores que hacen x servicio
        //     2. Como ya se sabe el medico (que viene filtrado por servicio), se sabe la especialidad en la cual se puede escoger, ese medico
        //     3. Comprobar si la especialidad tiene equipos (si lo tiene, se muestra el selector de equipos, si no no)
        // ---

        // Variables importantes
        var desiredProfessionalCode = appointmentToEdit?.Gap?.DoctorCode ?? professional?.Code;
        var desiredSpecialtyCode = appointmentToEdit?.Gap?.SpecialtyCode ?? specialty?.Code;
        var desiredServiceCode = appointmentToEdit?.Gap?.ServiceCode ?? service?.Code;
        var desiredTeamCode = appointmentToEdit?.Gap?.TeamCode ?? team?.Code;

        // --- Por si se han podido crear nuevos items, recargar ---
        Task<ProfessionalsResponse> profTask = getProfessionals(currentPatient != null);
        Task<SpecialtiesResponse> specsTask = getSpecialties(currentPatient != null);
        Task<ServicesResponse> servsTask = getServices(currentPatient != null);
        Task<TeamsResponse> teamsTask = getTeams();

        Services.Clear();
        Teams.Clear();

        // The four catalogue requests run in parallel. Each one is filtered by the selections
        // current at the moment it is built.
        await Task.WhenAll(profTask, specsTask, servsTask, teamsTask);
        var profesionalsResponds = profTask.Result;
        var specialtiesResponds = specsTask.Result;
        var servicesResponds = servsTask.Result;
        var teamsResponds = teamsTask.Result;

        // --- Configurar las listas y almacenamiento de items ---
        List<Professional> pros = new();
        List<Specialty> specs = new();
        List<Service> servs = new();
        List<Team> teams = new();

        if (profesionalsResponds?.Valid == true)
        {
            pros.AddRange(profesionalsResponds.Professionals);
            AddBlank(pros, () => new Professional { Code = null, Name = "" });
        }

        if (specialtiesResponds?.Valid == true)
        {
            specs.AddRange(specialtiesResponds.Specialties);
            AddBlank(specs, () => new Specialty { Code = null, Name = "" });
        }

        if (servicesResponds?.Valid ?? false)
        {
            servs.AddRange(servicesResponds.Services);
            AddBlank(servs, () => new Service { Code = null, Name = "" });

            // On edit, the original service is added if the catalogue no longer lists it, so the
            // existing appointment can still be shown.
            if (isEdit)
            {
                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.ServiceCode)
                    && !servs.Any(x => x.Code == appointmentToEdit.Gap.ServiceCode))
                {
                    servs.Add(new Service
                    {
                        Code = appointmentToEdit.Gap.ServiceCode,
                        Name = appointmentToEdit.Gap.ServiceName
                    });
                }
            }
        }

        if (teamsResponds?.Valid == true)
        {
            teams.AddRange(teamsResponds.Teams);
            AddBlank(teams, () => new Team { Code = null, Name = "" });
        }

        // ---

        // --- Afegim la info a les variables i les mostrem ja a la vista ---
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // All replacements and reselections run under Suppress so this load does not call
            // itself again through the setters.
            Suppress(() =>
            {
                // Si nos vienen “vacíos" pero NO hay selección actual ni deseada,
                // intenta que se auto-seleccione una válida (única o por defecto).
                ReplaceWith(Professionals, pros);
                ReplaceWith(Specialties, specs);
                ReplaceWith(Services, servs);
                ReplaceWith(Teams, teams);

                // Reselección final
                professional = PickOrAuto(Professionals, desiredProfessionalCode);
                specialty = PickOrAuto(Specialties, desiredSpecialtyCode);
                service = PickOrAuto(Services, desiredServiceCode);
                team = PickOrAuto(Teams, desiredTeamCode);

                //--- Esto es para cuando lanzan el modal cuando un paciente esta haciendo una nueva cita y no han creado su historico del hospital
                //    ---
                if (!isEdit)
                {
                    // When not editing, a backend message on the services response is shown as a
                    // warning popup.
                    if (!string.IsNullOrEmpty(servicesResponds?.Message))
                    {
                        ErrorMsgPopUp = servicesResponds.Message;
                        ErrorTitlePopUp = Translations.Translations.Warning;
                        ShowErrorPopUp = true;

                        OnPropertyChanged(nameof(ErrorMsgPopUp));
                        OnPropertyChanged(nameof(ErrorTitlePopUp));
                        OnPropertyChanged(nameof(ShowErrorPopUp));
                    }
                }
                // ---

                // Consumimos temporales si es que venian del edit/reuse
                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.DoctorCode)) appointmentToEdit.Gap.DoctorCode = null;
                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.SpecialtyCode)) appointmentToEdit.Gap.SpecialtyCode = null;
                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.ServiceCode)) appointmentToEdit.Gap.ServiceCode = null;
                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.TeamCode)) appointmentToEdit.Gap.TeamCode = null;

                UpdateView();
            });
        });
        // -- End Afegir info ---

        // Si ya se pueden mostrar los dias, se cargan los dias disponibles
        if (ShowDays)
        {
            await ShowOrUpdateLoadingAsync(Translations.Translations.GettingDays);

            // En edicion se parte del mes de la cita, si no del mes actual
            DateTime initialDate = isEdit && appointmentToEdit?.Gap?.Date.Year > 1 ? appointmentToEdit.Gap.Date : DateTime.Now;
            await LoadDays(initialDate, false);

            await HideLoadingAsync();
        }
        else
        {
            await HideLoadingAsync();
        }
    }

    internal async void LoadSpecialtiesAndProfessionals()
    {
        // Evita llamadas si no hay tipo escogido, no necesitas hacer call mientras el usuario ni siquiera ha elegido un tipo de cita previamente
        if (appointmentType == null || appointmentType.Type == null)
        {
            UpdateView();
            return;
        }

        await ShowOrUpdateLoadingAsync(Translations.Translations.GettingSpecialtiesAndProfessionals);

        // --- Prioridad: editando/reuso → lo que viene en appointmentToEdit ---
        var desiredSpecialtyCode = appointmentToEdit?.Gap?.SpecialtyCode ?? specialty?.Code;
        var desiredProfessionalCode = appointmentToEdit?.Gap?.DoctorCode ?? professional?.Code;

        // --- Por si se han podido crear nuevos items, recargar ---
        Task<SpecialtiesResponse> tSpecs = getSpecialties(currentPatient != null);
        Task<ProfessionalsResponse> tPros = getProfessionals(currentPatient != null);
        await Task.WhenAll(tSpecs, tPros);
        var specResp = tSpecs.Result;
        var proResp = tPros.Result;

        // --- Configurar las listas y almacenamiento de items ---
        List<Specialty> specs = new();
        List<Professional> pros = new();

        if (specResp?.Valid == true)
        {
            specs.AddRange(specResp.Specialties);
            // blanco arriba
            AddBlank(specs, () => new Specialty { Code = null, Name = "" });
        }

        if (proResp?.Valid == true)
        {
            pros.AddRange(proResp.Professionals);
            // blanco arriba
            AddBlank(pros, () => new Professional { Code = null, Name = "" });
        }

        // --- Afegim la info a les variables i les mostrem ja a la vista ---
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            Suppress(() =>
            {
                ReplaceWith(Specialties, specs);
                ReplaceWith(Professionals, pros);

                // Reselección final:
                specialty = PickOrAuto(Specialties, desiredSpecialtyCode);
                professional = PickOrAuto(Professionals, desiredProfessionalCode);

                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.SpecialtyCode))
                    appointmentToEdit.Gap.SpecialtyCode = null;
                if (!string.IsNullOrEmpty(appointmentToEdit?.Gap?.DoctorCode))
                    appointmentToEdit.Gap.DoctorCode = null;

                UpdateView();
            });
        });
        // -- End Afegir info ---

        await HideLoadingAsync();

        if (ShowServices)
        {
            // Si la selección real quedó vacía, recarga dependientes;
            // si algún día auto-seleccionas aquí, el primer check evitará doble llamada.
            if (Services.Count == 0 || service == null || service.Code == null)
                LoadServicesFilterProfessionalsCheckTeams();
        }
    }

    /// <summary>
    /// The method for retrieve the days where there is availability, in the month of the given date
    /// </summary>
    /// <param name="initialDate"></param>
    /// <returns></returns>
    internal async Task LoadDays(DateTime initialDate, Boolean showSpinner = true)
    {
        // Normalised to the first day of the month; getAvailableAppointmentDays then requests up
        // to the last day of that month (e.g. 1 March to 31 March).
        initialDate = new DateTime(initialDate.Year, initialDate.Month, 1);

        if (showSpinner)
            await ShowOrUpdateLoadingAsync(Translations.Translations.GettingDays);

        await Task.Yield();
        AvailableAppointmentDaysResponse resp = await getAvailableAppointmentDays(initialDate.Date, currentPatient != null);

        if (resp?.Valid ?? false)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Cargar la lista con los días que tengan alguna disponibilidad
                Days.Clear();
                foreach (var item in resp.Days)
                    Days.Add(item);

                // Aquí se puede precargar la cita ya seleccionada en el calendario para que esté marcada. En caso de reuso o de edición se deja visible en el calendario
                // la fecha de la cita que había escogida (si el la tiene aún disponible por supuesto)
                if (appointmentToEdit.Gap.Date.Year > 1)
                {
                    // Cogemos el gap Id y el gap date (porque necesitamos la fecha para mostrar en el popup de confirmacion la fecha escogida).
                    appointment.Gap.UUID = appointmentToEdit.Gap.UUID;
                    appointment.Gap.Date = appointmentToEdit.Gap.Date;

                    // Y ya cuando carga la llamada de fechas, se coge la fecha que ya estaba escogida para que se escoja al iniciar el cargado de fechas
                    appointmentToEdit.Gap.Date = new DateTime();

                    // Guardamos una copia para comprobar luego si la cita se ha modificado
                    originalAppointment = (Appointment)appointment.Clone();
                }

                // Si el dia de la cita no esta entre los dias disponibles, se añade para que se pueda ver
                if (appointment.Gap.Date.Year > 1 && !Days.Contains(appointment.Gap.Date.Date))
                    Days.Add(appointment.Gap.Date.Date);

                // El calendario muestra el mes cargado
                calendarVM.Calendar.NavigatedDate = initialDate;

                if (appointment.Gap.Date.Year > 1)
                    calendarVM.ChangeDateSelection(appointment.Gap.Date.Date);

                calendarVM.formatCalendar(true, null);
                UpdateView();
            });
        }

        if (showSpinner)
            await HideLoadingAsync();
    }

    /// <summary>
    /// The method to retrieve the available gaps in a given day, by default is today, setted in the preliminar screen
    /// </summary>
    /// <returns></returns>
    internal async Task LoadGaps(Boolean showSpinner = true)
    {
        if (showSpinner)
            await ShowOrUpdateLoadingAsync(Translations.Translations.GettingGaps);

        // Just aesthetic purpose, pause a while to see the loader if there is just one selection
        await Task.Yield();

        // Primero se hace el block explicito de ese registro
        if (!string.IsNullOrEmpty(unlockGapsCode))
        {
            unlockGaps(currentPatient != null);
        }

        // Luego se carga la lista de gaps de ese dia segun el codigo
        // IMPORTANTE: el lock total lo da este llamada, porque no hay unlock sies la ejecucion es exitosa
        //             si no termina bien la llamada, necesitaremos hacer una llamada para desbloquear esos gaps del codigo
        //             porque si dejamos la aplicacion debera volver a llamarse para hacer el desbloque de las entradas de ese codigo
        AvailableGapsInDayResponse resp = await getAvailableGaps(currentPatient != null);
        if (resp?.Valid ?? false)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Gaps.Clear();
                foreach (var item in resp.Gaps)
                    Gaps.Add(item);

                // Keeps the new lock code for the next unlock and for the save.
                unlockGapsCode = resp.Storm;

                // --- Cuando se reusa o se edita, si el hueco guardado estaba en un dia que tambien tenia huecos, se le muestra.
                //     Esto es solo para esos dias, porque si el tenia un dia, pero no esta disponibles los huecos disponibles, no se mostrara
                //     (AKA - habria aparecido en la lista de dias habiles al entrar y no en esa del dia). Gaps esta vinculada ya automaticamente
                //     a esa fecha seleccionada en el calendario para mostrar todo aqui ---
                if (!string.IsNullOrEmpty(appointment.Gap.UUID))
                {
                    // The slot already booked is not returned as free, so it is added back and the
                    // list re-sorted by time. This only happens when its day is the one selected.
                    if (CalendarDate != null && appointment.Gap.Date.Date == CalendarDate?.Date)
                    {
                        Gaps.Add(appointment.Gap);
                        // Volcamos los elementos a una lista de SINCRONIZACION PARA QUE NO DE ERROR AL BORRAR EL ULTIMO ELEMENTO PUESTO (por placeholder)
                        var sortedGaps = Gaps.OrderBy(x => x.Date).ToList();

                        // Limpiamos la lista y solo guardamos los valores buenos de nuevo
                        Gaps.Clear();
                        foreach (var entry in sortedGaps)
                        {
                            Gaps.Add(entry);
                        }
                    }
                }
                // ---
 
                SelectedGap = Gaps.FirstOrDefault(x => x.Date == appointment.Gap.Date);
            });
        }

        if (showSpinner)
            await HideLoadingAsync();
        UpdateView();
        if (Gaps.Count > 0)
        {
            // One-shot timer (100 ms delay, no repeat) that scrolls to the submit area once the
            // layout has updated.
            new Timer(_ =>
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await contentPage.getScrollView().ScrollToAsync(contentPage.getSubmitButton().X, 190, false);
                });
            }, null, 100, Timeout.Infinite);
        }
    }

    /// <summary>
    /// Method to call the backend and create a new appointment using the information of the logged user
    /// </summary>
    /// <param name="appointment"></param>
    /// <returns></returns>
    public async Task<AppointmentResponse> createAppointment(Appointment appointment)
    {
        return await DependencyService.Get<AppointmentsRestAPIClientService>().ScheduleAppointment(appointment);
    }

    /// <summary>
    /// Method to call the backend and modify an existing appointment using a new one, but with an id of an already scheduled one
    /// </summary>
    /// <param name="appointment"></param>
    /// <returns></returns>
    public async Task<DefaultResponse> modifyUpcomingAppointment(Appointment appointment)
    {
        return await DependencyService.Get<AppointmentsRestAPIClientService>().ModifyAppointment(appointment);
    }

    /// <summary>
    /// Method to call the backedn of the application and retrieve the list of appointment types
    /// </summary>
    /// <returns></returns>
    public async Task<AppointmentTypesResponse> getAppointmentTypes()
    {
        var response = await DependencyService.Get<CatalogRestAPIClientService>().GetAppointmentTypes();

        return response;
    }

    /// <summary>
    /// Method to retrieve the hospitals list
    /// </summary>
    /// <returns></returns>
    public async Task<HospitalsResponse> getHospitals()
    {
        var response = await DependencyService.Get<CatalogRestAPIClientService>().GetHospitals();

        return response;
    }

    /// <summary>
    /// Method to get the insurances
    /// </summary>
    /// <returns></returns>
    public async Task<InsurancesResponse> getInsurances()
    {
        var response = await DependencyService.Get<CatalogRestAPIClientService>().GetInsurances();

        return response;
    }

    /// <summary>
    /// Method to retrieve the specialties ( filtered by a type of appointment, an insurance, a doctor in any )
    /// </summary>
    /// <returns></returns>
    internal async Task<SpecialtiesResponse> getSpecialties(Boolean userLoggedIn)
    {
        // The literal "null" string is sent for unselected filters, as the API expects it;
        // argument order must match the service signature.
        var insParam = (insurance != null && insurance.Code != null) ? insurance.Code : "null";
        var proParam = (professional != null && professional.Code != null) ? professional.Code : "null";

        // ORDEN CORRECTO: (type, insurance, professional)
        var response = await DependencyService.Get<CatalogRestAPIClientService>().GetSpecialties(appointmentType.Type, insParam, proParam, userLoggedIn);

        return response;
    }

    /// <summary>
    /// Method to retrieve the professionals ( filtered by a type of appointment, an insurance, a specialties or a team in any )
    /// </summary>
    /// <returns></returns>
    internal async Task<ProfessionalsResponse> getProfessionals(Boolean userLoggedIn)
    {
        var insParam = (insurance != null && insurance.Code != null) ? insurance.Code : "null";
        var specParam = (specialty != null && specialty.Code != null) ? specialty.Code : "null";
        var teamParam = (team != null && team.Code != null) ? team.Code : "null";

        // ORDEN CORRECTO: (type, insurance, specialty, team)
        var response = await DependencyService.Get<CatalogRestAPIClientService>().GetProfessionals(
            appointmentType.Type, insParam, specParam, teamParam, userLoggedIn
        );

        return response;
    }

    /// <summary>
    /// Method to retrieve the services ( filtered by a type of apointment, an insurance or maybe selected specialty, professionals or a team )
    /// </summary>
    /// <returns></returns>
    internal async Task<ServicesResponse> getServices(Boolean userLoggedIn)
    {
        var insParam = (insurance != null && insurance.Code != null) ? insurance.Code : "null";
        var specParam = (specialty != null && specialty.Code != null) ? specialty.Code : "null";
        var proParam = (professional != null && professional.Code != null) ? professional.Code : "null";
        var teamParam = (team != null && team.Code != null) ? team.Code : "null";

        // ORDEN CORRECTO: (type, insurance, specialty, professional, team)
        var response = await DependencyService.Get<CatalogRestAPIClientService>()
            .GetServices(appointmentType.Type, insParam, specParam, proParam, teamParam, userLoggedIn);

        return response;
    }


    /// <summary>
    /// Method to retrieve the teams ( filtered by a type of appointment, an insurance or maybe an specialty selected )
    /// </summary>
    /// <returns></returns>
    internal async Task<TeamsResponse> getTeams()
    {
        var specParam = (specialty != null && specialty.Code != null) ? specialty.Code : "null";
        var proParam = (professional != null && professional.Code != null) ? professional.Code : "null";
        var insParam = (insurance != null && insurance.Code != null) ? insurance.Code : "null";

        var response = await DependencyService.Get<CatalogRestAPIClientService>()
            .GetTeams(appointmentType.Type, specParam, proParam, insParam);

        return response;
    }

    /// <summary>
    /// Method to retrieve the available appointment days ( filtered by a type of appointment, a hospital, an insurance, a specialty
    /// or eventually a service, doctor or team ) from a initial date until the end of its month
    /// </summary>
    /// <returns></returns>
    internal async Task<AvailableAppointmentDaysResponse> getAvailableAppointmentDays(DateTime initialDate, Boolean userLoggedIn)
    {
        from = initialDate.Ticks.ToString();
        // Ticks from the first day to the last day of the month, e.g. 1 Feb to 28 Feb or 29 Feb.
        to = initialDate.AddMonths(1).AddDays(-1).Ticks.ToString();

        var hosParam = (appointment.Gap.Hospital != null && appointment.Gap.Hospital.UUID != null) ? appointment.Gap.Hospital.UUID : "D";
        var specParam = (specialty != null && specialty.Code != null) ? specialty.Code : "null";
        var serParam = (service != null && service.Code != null) ? service.Code : "null";
        var insParam = (insurance != null && insurance.Code != null) ? insurance.Code : "null";
        var proParam = (professional != null && professional.Code != null) ? professional.Code : "null";
        var teamParam = (team != null && team.Code != null) ? team.Code : "null";

        // ORDEN CORRECTO: (type, from, to, hospital, specialty, service, insurance, professional, team)
        var response = await DependencyService.Get<CatalogRestAPIClientService>()
            .GetAvailableAppointmentDays(appointmentType.Type, from, to, hosParam, specParam, serParam, insParam, proParam, teamParam, userLoggedIn);

        return response;
    }

    /// <summary>
    /// Method to retrieve what are the available Gaps of a day ( filtered by a type of appointment, a hospital, an insurance, a specialty
    /// or eventually a service, doctor or team ) from a selected day
    /// </summary>
    /// <returns></returns>
    internal async Task<AvailableGapsInDayResponse> getAvailableGaps(Boolean userLoggedIn)
    {
        // "from" and "to" are taken from the date selected in the calendar, without its time (date.Date)
        from = calendarVM.Calendar.SelectedDates.First().Date.Ticks.ToString(); 
        to = calendarVM.Calendar.SelectedDates.First().Date.Ticks.ToString(); // Un solo dia de seleccion
        var hosParam = (appointment.Gap.Hospital != null && appointment.Gap.Hospital.UUID != null) ? appointment.Gap.Hospital.UUID : "D";
        var specParam = (specialty != null && specialty.Code != null) ? specialty.Code : "null";
        var serParam = (service != null && service.Code != null) ? service.Code : "null";
        var insParam = (insurance != null && insurance.Code != null) ? insurance.Code : "null";
        var proParam = (professional != null && professional.Code != null) ? professional.Code : "null";
        var teamParam = (team != null && team.Code != null) ? team.Code : "null";

        // ORDEN CORRECTO: (type, from, to, hospital, specialty, service, insurance, professional, team)
        var response = await DependencyService.Get<CatalogRestAPIClientService>()
            .GetAvailableGapsInDays(appointmentType.Type, from, to, hosParam, specParam, serParam, insParam, proParam, teamParam, userLoggedIn);

        return response;
    }

    /// <summary>
    /// Method to unlock the gaps of the code, 5 minutes minimum it stays locks, 
    /// in case of exit or other scenario without it, will be unlocked with this api call
    /// </summary>
    private async void unlockGaps(Boolean userLoggedIn)
    {
        // async void and not awaited: a failure is neither reported nor retried.
        await DependencyService.Get<CatalogRestAPIClientService>().UnlockGaps(unlockGapsCode, userLoggedIn);
    }

    /// <summary>
    /// Method used to select a new appointment date, also calls method to retrieve the new available gaps
    /// </summary>
    public async void selectAppointmentDate(DateTime? date)
    {
        // Si la nueva fecha es igual que la de antes no hacer nada
        if (CalendarDate != date)
        {
            // Se escoge la nueva fecha
            CalendarDate = date;
            SelectedGap = null;
        }

        // Si no se ha escogido fecha no se hara nada
        if (CalendarDate == null)
        {
            return;
        }

        DateTime dateWithoutTime = CalendarDate.Value.Date;

        // A day with no availability only shows an alert and moves the stored date to the first
        // available day (or default when none exist); no gaps are loaded.
        if (!Days.Contains(dateWithoutTime))
        {
            // Check if selected day is a day available at all, other wise, show a message saying so
            await Application.Current.MainPage.DisplayAlert(Translations.Translations.DateUnavailable, Translations.Translations.OnlyMarkedDatesAreAvailable, "OK");
            appointment.Gap.Date = Days.FirstOrDefault();
        }
        else
        {
            // Else, if selected day is legit, load the gaps
            await LoadGaps();
        }
    }

    /// <summary>
    /// Method to clear the selected date, available and chose gaps, etc. It returns the process to make be able to choose a new day.
    /// </summary>
    internal void desbloquejaGaps()
    {
        // Guardamos la fecha para ponerla luego a null (para modal de fecha)
        CalendarDate = null;

        SelectedGap = null;

        // Eliminar huecos disponibles
        Gaps.Clear();

        // The gaps are unlocked to free, the user will be able to book it againg if inactivity
        unlockGaps(currentPatient != null);

        UpdateView();
    }

    /// <summary>
    /// Method to update the view when the field in the vm are modified in no binded views
    /// </summary>
    internal void UpdateView()
    {
        // Reset some values
        if (!IsInsurance)
        {
            // The insurance is cleared for non-insurance types so it is not sent with the
            // appointment.
            appointment.Insurance = null;
        }

        OnPropertyChanged(nameof(IsInsurance));
        OnPropertyChanged(nameof(ShowProfessionalAndSpecialty));
        OnPropertyChanged(nameof(ShowServices));
        OnPropertyChanged(nameof(ShowDays));
        OnPropertyChanged(nameof(ShowGaps));
        OnPropertyChanged(nameof(ShowSaveAppointmentButton));
        OnPropertyChanged(nameof(SpecialtyHasTeams));
        OnPropertyChanged(nameof(CalendarDate));
        OnPropertyChanged(nameof(SelectedGap));
        OnPropertyChanged(nameof(specialtyString));
    }

    public Command LoadDaysCommand
    {
        get
        {
            return new Command(async () => await LoadDays(DateTime.Now));
        }
    }

    public void closePopUpView()
    {
        ShowErrorPopUp = false;
        ShowPopUp = false;

        OnPropertyChanged(nameof(ShowErrorPopUp));
        OnPropertyChanged(nameof(ShowPopUp));
    }

    /// <summary>
    /// Open it using a customized way
    /// </summary>
    /// <param name="title"></param>
    /// <param name="msg"></param>
    /// <param name="accept"></param>
    /// <param name="cancel"></param>
    public void openConfirmPopUp(string title, string msg, string accept, string cancel) {
        TitlePopUp = title;
        MsgPopUp = msg;
        AcceptTextPopUp = accept;
        CancelTextPopUp = cancel;
        ShowPopUp = true;

        OnPropertyChanged(nameof(TitlePopUp));
        OnPropertyChanged(nameof(MsgPopUp));
        OnPropertyChanged(nameof(AcceptTextPopUp));
        OnPropertyChanged(nameof(CancelTextPopUp));
        OnPropertyChanged(nameof(ShowPopUp));
    }

    /// <summary>
    /// Function to acept the exit
    /// </summary>
    public async void acceptPopUpAction()
    {
        modifiedFields = false; // para que [eermiteme salir sin lanzar otra ver el popup de salir sin guaradr]
        await Application.Current.MainPage.Navigation.PopAsync();
    }

    /// <summary>
    /// Function that is used when no is provided a custom function, just to close the popup
    /// </summary>
    public void cancelPopUpAction()
    {
        closePopUpView();
    }

    /// <summary>
    /// Function to check if the appointment has changed
    /// - Always true when there is no original appointment to compare with
    /// </summary>
    internal bool CheckIfAppointmentChanged()
    {
        // With nothing to compare against, the appointment always counts as changed.
        if(originalAppointment == null)
        {
            modifiedFields = true;
            return modifiedFields;
        }

        modifiedFields = false;

        if(!modifiedFields)
        {
            // Assumes CalendarDate and SelectedGap are set when an original exists; a null value
            // throws here.
            if(originalAppointment.Gap.Date.Date != CalendarDate.Value.Date)
            {
                modifiedFields = true;
            }
        }

        if(!modifiedFields)
        {
            if(originalAppointment.Gap.Date != SelectedGap.Date)
            {
                modifiedFields = true;
            }
        }

        return modifiedFields;
    }

    /// <summary>
    /// Method to show PopUp when cancelAppointment normally
    /// </summary>
    internal async Task showPopUpCancelSuccessful()
    {
        PopUpPage popup = new PopUpPage(false, Translations.Translations.AppointmentCanceled, Translations.Translations.AppointmentCanceledSuccessfully);

        popup.Disappearing += PopUp_Disappearing;

        await Application.Current.MainPage.Navigation.PushModalAsync(popup);
    }

    /// <summary>
    /// Fucntion that after the popupis dissapeared, check if he is in the page of this vm, in that case, close this page and send a message
    /// </summary>
    private void PopUp_Disappearing(object sender, EventArgs e)
    {
        // Get the last page in the Navigation bar
        var lastpage = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1].GetType().ToString();

        // In our case it must be the schedule appointment page to close it
        if (lastpage == "DralaNor.Views.MySpace.ScheduleAppointmentPage")
        {
            Application.Current.MainPage.Navigation.PopAsync();
        }

        // Other functions subscribe to this Message to refresh the list, in this case, the appointments recovered from backend.
        MessagingCenter.Send(this, "refreshAppointments");
    }

    internal void seleccionaObjecte(Object obj)
    {
        // -1 (unknown type) matches no case and is ignored.
        int tipus = tipusEscollibles.FindIndex(x => x == obj.GetType());

        switch (tipus)
        {
            case 0:
                var at = obj as AppointmentType;
                this.appointmentType = at;
                break;
            case 1:
                var ins = obj as Insurance;
                this.insurance = ins;
                break;
            case 2:
                var spe = obj as Specialty;
                this.specialty = spe;
                break;
            case 3:
                var te = obj as Team;
                this.team = te;
                break;
            case 4:
                var pr = obj as Professional;
                this.professional = pr;
                break;
            case 5:
                var se = obj as Service;
                this.service = se;
                break;
        }
    }

    // ---

    // ===== Loading helpers =====
    // 1) Garantiza que solo haya UN diálogo activo
    // 2) Muestra/actualiza el texto si ya existe
    // 3) Cierra y libera al ocultar
    private Task ShowOrUpdateLoadingAsync(string text)
    {
        return MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (_progress == null)
            {
                // Only one dialog exists at a time; a second call updates its text instead of
                // stacking another.
                _progress = UserDialogs.Instance.Loading(
                    text,
                    null,
                    null,
                    true,       // muestra al crearse
                    null
                );
            }
            else
            {
                _progress.Title = text;   // actualiza el texto del diálogo actual
                if (!_progress.IsShowing)
                    _progress.Show();             // por si se ocultó antes
            }
        });
    }

    private Task HideLoadingAsync()
    {
        return MainThread.InvokeOnMainThreadAsync(() =>
        {
            if (_progress != null)
            {
                _progress.Hide();
                _progress.Dispose();              // libera recursos
                // Nulled after disposal so the next show creates a fresh dialog.
                _progress = null;                 // permite crear uno nuevo luego
            }
        });
    }

    // Reemplaza el contenido conservando la misma instancia del ObservableCollection
    private static void ReplaceWith<T>(ObservableCollection<T> target, IEnumerable<T> src)
    {
        // The same collection instance is kept because the XAML is bound to it.
        target.Clear();
        foreach (var it in src) target.Add(it);
    }

    // Inserta un "sentinel" vacío al principio si no existe ya (Code == null)
    private static void AddBlank<T>(IList<T> list, Func<T> factoryBlank)
    {
        // Code is read by reflection, so any T without a string Code property always counts as
        // blank.
        bool yaTieneBlank = list.Any(x => x is not null && GetCode(x) == null);
        if (!yaTieneBlank) list.Insert(0, factoryBlank());
    }

    // Accede a la propiedad Code por reflection para poder ser reutilizado en AddBlank
    private static string GetCode<T>(T item)
        => item?.GetType().GetProperty("Code")?.GetValue(item) as string;

    /// <summary>
    /// Garantiza que se devuelva una instancia válida y única de la lista
    /// </summary>
    private static T PickOrAuto<T>(IList<T> items, string desiredCode) where T : class
    {
        if (items == null || items.Count == 0) return null;

        if (!string.IsNullOrEmpty(desiredCode))
        {
            var match = items.FirstOrDefault(x => GetCode(x) == desiredCode);
            if (match != null) return match;
        }

        // Auto-selects when there is exactly one real item. The count-2 check below is then
        // already covered by this rule.
        var nonBlank = items.Where(x => GetCode(x) != null).ToList();
        if (nonBlank.Count == 1) return nonBlank[0];

        if (items.Count == 2 && GetCode(items[0]) == null) return items[1];

        // Si hay varios válidos y no se pidió uno concreto, no forcemos selección.
        return null;
    }

    // Evita que los handlers acaben encadenando recargas
    private void Suppress(Action action)
    {
        // The previous value is restored rather than false, so nested Suppress calls do not switch
        // suppression off early.
        var prev = _suppress;
        _suppress = true;
        try { action(); }
        finally { _suppress = prev; }
    }
}
