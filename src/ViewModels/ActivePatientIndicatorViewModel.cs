/*
 * Keeps the patient marked active and the list of patients the user may switch to. The constructor
 * reads the active patient from secure storage as JSON. The load command fetches patients through
 * the REST client, refills the bound collection in place and sets whether more than one exists,
 * while a loading dialog covers the fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace DralaNor.ViewModels;

public class ActivePatientIndicatorViewModel : BaseViewModel
{
	private EventHandler _onChangeActivePatient;

	private ContentPage _page;

	private bool _showSwitchPatientButton;

	private Patient _activePatient;

	private bool _hasMultiplePatients;

	private ObservableCollection<Patient> _patients;

	public EventHandler OnChangeActivePatient
	{
		get
		{
			return _onChangeActivePatient;
		}
		set
		{
			SetProperty(ref _onChangeActivePatient, value);
		}
	}

	public ContentPage Page
	{
		get
		{
			return _page;
		}
		set
		{
			SetProperty(ref _page, value);
		}
	}

	public bool ShowSwitchPatientButton
	{
		get
		{
			return _showSwitchPatientButton;
		}
		set
		{
			SetProperty(ref _showSwitchPatientButton, value);
		}
	}

	public Patient ActivePatient
	{
		get
		{
			return _activePatient;
		}
		set
		{
			SetProperty(ref _activePatient, value);
		}
	}

	public bool HasMultiplePatients
	{
		get
		{
			return _hasMultiplePatients;
		}
		set
		{
			SetProperty(ref _hasMultiplePatients, value);
		}
	}

	public ObservableCollection<Patient> Patients
	{
		get
		{
			return _patients;
		}
		set
		{
			SetProperty(ref _patients, value);
		}
	}

	public Command LoadPatientsCommand { get; set; }

	public ActivePatientIndicatorViewModel()
	{
		// Reads only ActivePatient, so running before Patients is created is fine; a missing key
		// leaves ActivePatient null.
		LoadActivePatient();
		HasMultiplePatients = false;
		Patients = new ObservableCollection<Patient>();
		LoadPatientsCommand = new Command(async () =>
		{
			await ExecuteLoadPatientsCommand();
		});
	}

	public void LoadActivePatient()
	{
		SecureStorageService service = DependencyService.Get<SecureStorageService>();
		if (service.HasKey("active_patient"))
		{
			string value = service.GetValue("active_patient");
			ActivePatient = JsonConvert.DeserializeObject<Patient>(value);
		}
	}

	public async Task ExecuteLoadPatientsCommand()
	{
		try
		{
			Dialog.ShowLoading("Carregant");
			PatientsResponse patientsResponse = await GetPatients();
			string msgError = "No s'han pogut carregar els pacients, provi-ho més tard.";
			// A null response hides the dialog and returns with no alert; only a response marked
			// invalid shows msgError.
			if (patientsResponse == null)
			{
				Dialog.HideLoading();
				return;
			}
			if (!patientsResponse.Valid)
			{
				Dialog.HideLoading();
				Dialog.Alert(msgError);
				return;
			}
			List<Patient> patients = patientsResponse.Patients;
			// Refilled in place, so views bound to this same collection see the change. With 2
			// patients HasMultiplePatients becomes true; with 0 or 1 it is false.
			Patients.Clear();
			foreach (Patient item in patients)
			{
				Patients.Add(item);
			}
			HasMultiplePatients = Patients.Count > 1;
			Dialog.HideLoading();
		}
		catch (Exception)
		{
		}
		finally
		{
			// Runs on every path, including exceptions caught and dropped above, so on success
			// HideLoading is called twice.
			Dialog.HideLoading();
		}
	}

	public async Task<PatientsResponse> GetPatients()
	{
		return await DependencyService.Get<PatientsRestAPIClientService>().GetPatients();
	}
}
