/*
 * Shows a patient's archived appointments and forwards loading, filtering and clearing to an
 * ArchivedAppointmentsViewModel that the constructor creates with this view and the patient id.
 * Loading runs only when the list is empty or a reload is forced.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using DralaNor.ViewModels;
using DralaNor.Models;
using DralaNor.Translations;

namespace DralaNor.Views.MySpace;

public partial class ArchivedAppointmentsView : ContentView
{
	private string _patientId;
	public string PatientId {
		get => _patientId;
		set {
			_patientId = value;
            // The constructor sets PatientId before the view model exists, so that first value
            // only reaches the field; the view model gets it through its constructor instead.
            if (viewModel != null)
            {
                viewModel.PatientId = value;
            }
		}
	}

	AppointmentsPage DelegatePage;
    public ArchivedAppointmentsViewModel viewModel;
    public ArchivedAppointmentsView(AppointmentsPage _delegatePage, string patientId)
	{
		InitializeComponent();
		DelegatePage = _delegatePage;
		PatientId = patientId;
		BindingContext = viewModel = new ArchivedAppointmentsViewModel(this, PatientId);
	}
	public void CleanData() {
		viewModel.CleanData();
	}
	public async Task LoadAppointments(bool forceReload = false)
	{
		// For example, LoadAppointments() with three items already loaded does nothing, while
		// LoadAppointments(true) fetches again.
		if (viewModel.Appointments.Count == 0 | forceReload)
			await viewModel.ExecuteLoadAppointmentsCommand();
    }

	private void FilterArchivedAppointments(object sender, TextChangedEventArgs e)
	{
		viewModel.ExecuteFilter();
	}
}
