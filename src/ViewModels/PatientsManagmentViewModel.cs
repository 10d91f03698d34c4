/*
 * Lists the user's patients, lets one be marked as selected and, on confirmation, makes it the
 * active patient on the server and on the device. Loading starts in the constructor:
 * ExecuteLoadPatientsCommand fetches the list through GetPatients, fills Patients and remembers
 * the server-selected entry in OriginalPatient. SelectActivePatient changes only the local
 * IsSelected flags. ChangePatientEnabled compares that local choice with OriginalPatient.
 * ApplyChangePatientSelection then calls the server, stores the patient, broadcasts
 * ActivePatientHasChanged and unwinds navigation back to the root page.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Views.MySpace.Patients;
using DralaNor.Views.MySpace.ShareClinicalData;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DralaNor.ViewModels
{
    public class PatientsManagmentViewModel : BaseViewModel
    {
        private PatientsManagmentPage PageDelegate;
        
        private ObservableCollection<Patient> _patients;

        /// <summary>
        /// Patient that was marked as selected in the last loaded list. It is the baseline that
        /// ChangePatientEnabled compares against, and local selection never updates it.
        /// </summary>
        private Patient OriginalPatient { get; set; }


        /// <summary>
        /// True only when the list is non-empty, a baseline exists and the first selected patient's
        /// FullName differs from the baseline's. Patients are compared by name, not Id, so two
        /// entries with equal FullName count as no change.
        /// </summary>
        public bool ChangePatientEnabled { 
            get
            {

                if (Patients.Count > 0 && OriginalPatient != null)
                {
                    if (Patients.Count(x => x.IsSelected) > 0)
                    {
                        return OriginalPatient.FullName != Patients.First(x => x.IsSelected).FullName;
                    }
                }

                return false;
            } 
        }

        public ObservableCollection<Patient> Patients
        {
            get { return _patients; }
            set { SetProperty(ref _patients, value); }
        }
        
        public Command LoadPatientsCommand { get; set; }
        public Command SelectPatientCommand { get; set; }
        public Command ApplyChangePatientSelectionCommand { get; set; }
        public Command GoToShareClinicalDataCommand { get; set; }

        public PatientsManagmentViewModel(PatientsManagmentPage pageDelegate)
        {
            PageDelegate = pageDelegate;
            Patients = new ObservableCollection<Patient>();

            // The command parameter must be a Patient; the cast throws on anything else.
            SelectPatientCommand = new Command((p) => { SelectActivePatient((Patient)p); });
            ApplyChangePatientSelectionCommand = new Command((p) => { ApplyChangePatientSelection(); });

            LoadPatientsCommand = new Command(async () => await ExecuteLoadPatientsCommand());

            GoToShareClinicalDataCommand = new Command(async () => {
                await Application.Current.MainPage.Navigation.PushAsync(new ShareClinicalDataPage());
            });

            // Loading starts as soon as the view model is built, and the constructor does not wait
            // for it to finish.
            LoadPatientsCommand.Execute(null);
        }

        /// <summary>
        /// Leaves exactly the patient with p's Id selected, or none if no Id matches; p must not be
        /// null, since its Id is read for each item. The collection is emptied and refilled with
        /// the same objects so the bound list receives change events for every item. Both dependent
        /// properties are then raised.
        /// </summary>
        private async void SelectActivePatient(Patient p)
        {
            // Deseleccionar tots els altres pacients i seleccionar-ne només el clicat
            var patients = Patients.ToList();
            Patients.Clear();
            foreach (Patient pat in patients)
            {
                if (pat.Id == p.Id) // Aquest s'ha de marcar
                {
                    if (!pat.IsSelected)
                    {
                        pat.IsSelected = true;
                    }
                }
                else
                {
                    pat.IsSelected = false;
                }
                Patients.Add(pat);
            }

            OnPropertyChanged("Patients");
            OnPropertyChanged("ChangePatientEnabled");
        }

        private async void ApplyChangePatientSelection()
        {
            // Only the first selected patient is used; when none is selected, nothing happens.
            var patient = Patients.FirstOrDefault(p => p.IsSelected);

            if (patient == null)
            {
                return;
            }

            // The local storage update, the message and the navigation below follow only once the
            // server has changed the active patient.
            DefaultResponse response = await DependencyService.Get<PatientsRestAPIClientService>(DependencyFetchTarget.GlobalInstance).SelectActivePatient(new SelectPatientRequest { Id = patient.Id });
            // A null response and Valid being false both end here with the generic error.
            if (response?.Valid != true)
            {
                Dialog.Alert(Translations.Translations.CannotDoOperationTryAgainLater);
                return;
            }
            // The device copy of the active patient is the serialized Patient stored under the key
            // active_patient.
            DependencyService.Get<SecureStorageService>().SetValue("active_patient", JsonConvert.SerializeObject(patient), isFile: false);

            // Avisar a MainPage que s'ha tornat a seleccionar pacient.
            MessagingCenter.Instance.Send<PatientsManagmentViewModel>(this, "ActivePatientHasChanged");

            // Esborrar els anteriors del NavigationStack (menys la MainPage i aquesta)
            for (int i = Application.Current.MainPage.Navigation.NavigationStack.Count-2; i >= 1; i--)
            {
                // Removes every page between the root at index 0 and this page on top, walking
                // downward so the remaining indices stay valid. For example, [Main, A, B, this]
                // loses B and then A, and the PopAsync below returns to Main.
                Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[i]);
            }

            await Application.Current.MainPage.Navigation.PopAsync();
        }

        async Task ExecuteLoadPatientsCommand()
        {


            // Any exception ends the load without a message, and Patients keeps whatever was added
            // before the failure.
            try
            {
                // The loading overlay is also hidden in finally, so every exit path removes it,
                // exceptions included.
                Dialog.ShowLoading("Carregant");

                var response = await GetPatients();

                var errorMessage = "No s'han pogut carregar els pacients, provi-ho més tard.";

                // A null response ends silently, unlike an invalid one, which shows an alert.
                if (response == null)
                {
                    Dialog.HideLoading();
                    return;
                }

                if (!response.Valid)
                {
                    Dialog.HideLoading();
                    Dialog.Alert(errorMessage);
                    return;
                }

                var items = response.Patients;

                Patients.Clear();

                foreach (Patient s in items)
                {
                    Patients.Add(s);

                    // If several patients come back selected, the last one becomes the baseline.
                    // If none does, OriginalPatient keeps its previous value, which is null on the
                    // first load.
                    if (s.IsSelected)
                    {
                        OriginalPatient = s;
                    }


                }

                Dialog.HideLoading();

                OnPropertyChanged("Patients");
                OnPropertyChanged("ChangePatientEnabled");
            }
            catch (Exception ex)
            {
                
            }
            finally
            {
                Dialog.HideLoading();
            }
        }

        /// <summary>
        /// Resolves the global PatientsRestAPIClientService and returns its result unchanged.
        /// </summary>
        public async Task<PatientsResponse> GetPatients()
        {

            PatientsResponse response = await DependencyService.Get<PatientsRestAPIClientService>(DependencyFetchTarget.GlobalInstance).GetPatients();

            return response;

        }
        /// <summary>
        /// Each read of this property builds a new command, which opens the linking documentation
        /// through the system launcher.
        /// </summary>
        public ICommand OpenDocumentationCommand => new Command(async () =>
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://www.clinic.example/resources/patient-linking-documentation.pdf");
        });

    }
}
