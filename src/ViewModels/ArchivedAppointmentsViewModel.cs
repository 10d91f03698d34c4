/*
 * Loads a patient's archived appointments and filters them by search text. The load command clears
 * the bound collection, fetches the archived list, keeps it whole in Appointments and copies each
 * item into AppointmentsObs marked as not upcoming. ExecuteFilter builds a fresh collection from
 * Appointments, so each search starts from the last loaded list, not from the previous filter
 * result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Utils;
using DralaNor.Views.MySpace;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels;

public class ArchivedAppointmentsViewModel : BaseViewModel
{
	public string PatientId;

	private ArchivedAppointmentsView ViewDelegate;

	public string searchArchivedAppointments { get; set; }

	/// <summary>
	/// Full result of the last valid load; this is the list ExecuteFilter searches.
	/// </summary>
	internal List<Appointment> Appointments = new List<Appointment>();

	private string _monthText = "FEBRER";

	private string _year = "2021";

	private ObservableCollection<Appointment> _appointmentsObs;

	public ObservableCollection<Appointment> AppointmentsObs
	{
		get
		{
			return _appointmentsObs;
		}
		set
		{
			SetProperty(ref _appointmentsObs, value);
		}
	}

	public Command LoadAppointmentsCommand { get; set; }

	public string MonthText
	{
		get
		{
			return _monthText;
		}
		set
		{
			SetProperty(ref _monthText, value);
		}
	}

	public string Year
	{
		get
		{
			return _year;
		}
		set
		{
			SetProperty(ref _year, value);
		}
	}

	public ArchivedAppointmentsViewModel(ArchivedAppointmentsView viewDelegate, string patientId)
	{
		ViewDelegate = viewDelegate;
		PatientId = patientId;
		AppointmentsObs = new ObservableCollection<Appointment>();
		LoadAppointmentsCommand = new Command(async () =>
		{
			await ExecuteLoadAppointmentsCommand();
		});
	}

	public void CleanData()
	{
		AppointmentsObs.Clear();
	}

	public async Task ExecuteLoadAppointmentsCommand()
	{
		try
		{
			// Cleared before fetching, so a failed or refused load leaves the list empty instead
			// of showing old rows.
			CleanData();
			AppointmentsResponse appointmentsResponse = await getArchivedAppointments();
			string msgError = "No s'han pogut carregar les cites passades, provi-ho més tard.";
			if (appointmentsResponse == null)
			{
				Dialog.Alert(msgError);
			}
			else
			{
				if (!appointmentsResponse.Valid)
				{
					Dialog.Alert(msgError);
					return;
				}
				// A null list becomes empty, so the loop and a later FindAll need no null check.
				Appointments = appointmentsResponse.Appointments ?? new List<Appointment>();
				AppointmentsObs.Clear();
				foreach (Appointment item in Appointments)
				{
					item.IsUpcoming = false;
					AppointmentsObs.Add(item);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Matches on specialty, doctor or date text, both sides lowercased. A null search text makes
	/// Contains throw.
	/// </summary>
	public void ExecuteFilter()
	{
		// An empty search text matches every appointment with any non-empty field, since every
		// string contains the empty string; a search of "card" matches a specialty "Cardiology".
		AppointmentsObs = new ObservableCollection<Appointment>(Appointments.FindAll(x => (!string.IsNullOrEmpty(x.Gap.SpecialtyName) && x.Gap.SpecialtyName.ToLower().Contains(searchArchivedAppointments.ToLower())) || (!string.IsNullOrEmpty(x.Gap.DoctorName) && x.Gap.DoctorName.ToLower().Contains(searchArchivedAppointments.ToLower())) || (!string.IsNullOrEmpty(x.Gap.DateString) && x.Gap.DateString.ToLower().Contains(searchArchivedAppointments.ToLower()))));
		OnPropertyChanged("AppointmentsObs");
	}

	public async Task<AppointmentsResponse> getArchivedAppointments()
	{
		return await DependencyService.Get<AppointmentsRestAPIClientService>().GetArchivedAppointments();
	}
}
