/*
 * Shows one patient's upcoming appointments through a view model that the constructor creates and
 * sets as the binding context. Loading runs only when the list is empty or a reload is forced.
 */
using System.Threading.Tasks;
using DralaNor.Classes.UI;
using DralaNor.ViewModels;
using Microsoft.Maui.Controls;

namespace DralaNor.Views.MySpace;

public partial class UpcomingAppointmentsView : ContentView
{
	private string _patientId;
	private AppointmentsPage DelegatePage;
	public UpcomingAppointmentsViewModel viewModel;
	private SelectAppointmentLayoutButtonBarComponent selectAppointmentLayoutBarButton;
	public string PatientId
	{
		get
		{
			return _patientId;
		}
		set
		{
			_patientId = value;
			if (viewModel != null)
			{
				viewModel.PatientId = value;
			}
		}
	}

	public UpcomingAppointmentsView(AppointmentsPage _delegatePage, string patientId)
	{
		DelegatePage = _delegatePage;
		// The view model is still null here, so the setter stores only the field; the id reaches
		// the view model through its constructor.
		PatientId = patientId;
		InitializeComponent();
		BindingContext = viewModel = new UpcomingAppointmentsViewModel(this, PatientId);
	}

	public void CleanData()
	{
		viewModel.CleanData();
	}

	public async Task LoadAppointments(bool forceReload = false)
	{
		if (viewModel.Appointments.Count == 0 || forceReload)
		{
			await viewModel.ExecuteLoadAppointmentsCommand();
		}
	}
}
