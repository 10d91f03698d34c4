/*
 * Wraps one appointment for a calendar item and exposes its UUID as AppointmentId.
 */
using DralaNor.Models;

namespace DralaNor.ViewModels;

public class AppointmentCalendarItemViewModel : BaseViewModel
{
	private Appointment appointment;

	public string AppointmentId => appointment.UUID;

	public AppointmentCalendarItemViewModel(Appointment _appointment)
	{
		appointment = _appointment;
	}
}
