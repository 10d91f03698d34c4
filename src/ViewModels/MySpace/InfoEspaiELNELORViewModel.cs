/*
 * Shows the active patient's clinical reports and diagnostic tests, one list at a time, as chosen
 * by ChecboxChecked. Setting ChecboxChecked fetches the chosen list from
 * PatientsRestAPIClientService until one fetch succeeds. Each list is kept twice: a private full
 * list that the count flags read, and an observable copy that ExecuteFilter rebuilds from it.
 * Errors from that service arrive as "openPopUp" messages and are shown in a pop-up that
 * closePopUpView hides.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Acr.UserDialogs;
using DralaNor.Translations;

namespace DralaNor.ViewModels.MySpace
{
    public class InfoEspaiELNELORViewModel: BaseViewModel, IAlertByVM
    {
        /// <summary>
        /// ExecuteFilter lower-cases these, so each must be non-null when its own filter runs.
        /// </summary>
        public string searchClinicalReports { get; set; }
        public string searchDiagnosticTests { get; set; }

        public ObservableCollection<ClinicalReport> ClinicalReportsObs { get; set; }
        public ObservableCollection<DiagnosticTest> DiagnosticTestsObs { get; set; }

        /// <summary>
        /// Private backing store; only the public setter below triggers loading.
        /// </summary>
        private string _ChecboxChecked { get; set; }
        public string ChecboxChecked
        {
            get { return _ChecboxChecked; }
            // Raises the derived flags first, then loads. Any value other than "Reports",
            // including null, loads diagnostics. The count flags raised here still reflect the
            // list loaded so far, and they are raised again when the load finishes.
            set
            {
                _ChecboxChecked = value;
                OnPropertyChanged("ReportsChecked");
                OnPropertyChanged("DiagnosticsChecked");
                OnPropertyChanged("NoReports");
                OnPropertyChanged("HaveReports");
                OnPropertyChanged("NoDiagnostics");
                OnPropertyChanged("HaveDiagnostics");
                if (ChecboxChecked == "Reports") LoadReports();
                else LoadDiagnostics();
            }
        }

        public string Patient { get; set; }

        public bool ReportsChecked { get { return ChecboxChecked == "Reports"; } }
        public bool DiagnosticsChecked { get { return ChecboxChecked == "Diagnostics"; } }

        public bool LoadedReports { get; set; }
        private List<ClinicalReport> ClinicalReports { get; set; } = new List<ClinicalReport>();
        /// <summary>
        /// NoReports and HaveReports read the full list, not the filtered copy, so a search with no
        /// matches still counts as having reports.
        /// </summary>
        public bool NoReports { get { return ClinicalReports.Count == 0; } }
        public bool HaveReports { get { return ClinicalReports.Count > 0; } }
        public bool LoadedDiagnostics { get; set; }
        private List<DiagnosticTest> DiagnosticTests { get; set; } = new List<DiagnosticTest>();
        public bool NoDiagnostics { get { return DiagnosticTests.Count == 0; } }
        public bool HaveDiagnostics { get { return DiagnosticTests.Count > 0; } }

        public bool ShowErrorPopUp { get; set; }
        public string ErrorMsgPopUp { get; set; } = "";

        public InfoEspaiELNELORViewModel()
        {
            SecureStorageService secureStorageService = DependencyService.Get<SecureStorageService>();
            // Patient stays null when no active patient is stored.
            if (secureStorageService.HasKey("active_patient"))
            {
                Patient myPatient = JsonConvert.DeserializeObject<Patient>(secureStorageService.GetValue("active_patient"));
                Patient = myPatient.FullName;
            }
            OnPropertyChanged("Patient");
            // The setter already starts the report load before the explicit call below.
            ChecboxChecked = "Reports";
            LoadReports();
            // The handler stays registered for this instance, and the message text becomes the
            // pop-up body.
            MessagingCenter.Subscribe<PatientsRestAPIClientService, string>(this, "openPopUp", (obj, msg) => {
                ErrorMsgPopUp = msg;
                ShowErrorPopUp = true;
                OnPropertyChanged("ErrorMsgPopUp");
                OnPropertyChanged("ShowErrorPopUp");
            });
        }

        private async void LoadReports()
        {
            // LoadedReports is set only after a valid response, so a failed load is retried the
            // next time reports are chosen. Until one succeeds, ClinicalReportsObs stays null.
            if (LoadedReports) return;
            UserDialogs.Instance.ShowLoading(Translations.Translations.LoadingReports);
            ClinicalReportsResponse clinicalReportsResponse = await getClinicalReports();
            if (clinicalReportsResponse?.Valid == true)
            {
                LoadedReports = true;
                ClinicalReports = clinicalReportsResponse.Reports;
                ClinicalReportsObs = new ObservableCollection<ClinicalReport>(ClinicalReports);
            }
            // Raised whether or not the load succeeded, and the loading indicator is hidden in
            // both cases.
            OnPropertyChanged("ClinicalReportsObs");
            OnPropertyChanged("NoReports");
            OnPropertyChanged("HaveReports");
            UserDialogs.Instance.HideLoading();
        }

        private async void LoadDiagnostics()
        {
            // Same once-only rule as LoadReports, applied to the diagnostic tests.
            if (LoadedDiagnostics) return;
            UserDialogs.Instance.ShowLoading(Translations.Translations.LoadingDiagnosticTests);
            DiagnosticTestsResponse diagnosticTestsResponse = await getDiagnosticTests();
            if (diagnosticTestsResponse?.Valid == true)
            {
                LoadedDiagnostics = true;
                DiagnosticTests = diagnosticTestsResponse.DiagnosisTests;
                DiagnosticTestsObs = new ObservableCollection<DiagnosticTest>(DiagnosticTests);
            }
            OnPropertyChanged("DiagnosticTestsObs");
            OnPropertyChanged("NoDiagnostics");
            OnPropertyChanged("HaveDiagnostics");
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Any filter type other than "Reports" filters diagnostic tests. A record matches when any
        /// of type, hospital, date text or doctor contains the search text, both sides lower-cased.
        /// </summary>
        public void ExecuteFilter(string typeOfFilter)
        {
            // Each call rebuilds from the full list, so shortening the search text widens the
            // results again. An empty search text matches every record with at least one non-empty
            // field, because Contains("") is true. For example, a report with only HospitalName
            // set matches "", but one with all four fields empty does not.
            if (typeOfFilter == "Reports")
            {
                ClinicalReportsObs = new ObservableCollection<ClinicalReport>
                    (ClinicalReports.FindAll(x => 
                        (!string.IsNullOrEmpty(x.Type) && x.Type.ToLower().Contains(searchClinicalReports.ToLower())) ||
                        (!string.IsNullOrEmpty(x.HospitalName) && x.HospitalName.ToLower().Contains(searchClinicalReports.ToLower())) ||
                        (!string.IsNullOrEmpty(x.DateString) && x.DateString.ToLower().Contains(searchClinicalReports.ToLower())) ||
                        (!string.IsNullOrEmpty(x.DoctorName) && x.DoctorName.ToLower().Contains(searchClinicalReports.ToLower()))
                    ));
                OnPropertyChanged("ClinicalReportsObs");
            } else
            {
                DiagnosticTestsObs = new ObservableCollection<DiagnosticTest>
                    (DiagnosticTests.FindAll(x =>
                        (!string.IsNullOrEmpty(x.Type) && x.Type.ToLower().Contains(searchDiagnosticTests.ToLower())) ||
                        (!string.IsNullOrEmpty(x.HospitalName) && x.HospitalName.ToLower().Contains(searchDiagnosticTests.ToLower())) ||
                        (!string.IsNullOrEmpty(x.DateString) && x.DateString.ToLower().Contains(searchDiagnosticTests.ToLower())) ||
                        (!string.IsNullOrEmpty(x.DoctorName) && x.DoctorName.ToLower().Contains(searchDiagnosticTests.ToLower()))
                    ));
                OnPropertyChanged("DiagnosticTestsObs");
            }
        }

        /// <summary>
        /// A service instance is fetched from DependencyService on each call.
        /// </summary>
        public async Task<ClinicalReportsResponse> getClinicalReports()
        {
            PatientsRestAPIClientService patientsRestAPIClientService = DependencyService.Get<PatientsRestAPIClientService>();
            return await patientsRestAPIClientService.GetClinicalReports();
        }

        public async Task<DiagnosticTestsResponse> getDiagnosticTests()
        {
            PatientsRestAPIClientService patientsRestAPIClientService = DependencyService.Get<PatientsRestAPIClientService>();
            return await patientsRestAPIClientService.GetDiagnosticTests();
        }

        /// <summary>
        /// Only hides the error pop-up; its message is kept until the next "openPopUp" replaces it.
        /// </summary>
        public void closePopUpView()
        {
            ShowErrorPopUp = false;
            OnPropertyChanged("ShowErrorPopUp");
        }
    }
}
