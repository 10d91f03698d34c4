using DralaNor.Models;
using Microsoft.Maui.Controls;

namespace DralaNor.Classes.UI;
    
/// <summary>
/// Picks the appointment row layout; items must be Appointment.
/// </summary>
public class UpcomingAppointmentDataTemplateSelector : DataTemplateSelector
{
	public DataTemplate UpcomingAppointmentDataTemplate { get; set; }
	public DataTemplate ImmediateAppointmentDataTemplate { get; set; }

	protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
	{
		// A ticket wins over every confirmation state.
		if (((Appointment)item).HasTicket)
		{
			return ImmediateAppointmentDataTemplate;
		}
		else
		{
			// Only not confirmable (NO) appointments without a ticket use the upcoming layout; all
			// others use the immediate one.
			switch (((Appointment)item).ConfirmationState)
			{
				case StatusConfirmAppointment.NO:
					return UpcomingAppointmentDataTemplate;
			}

			return ImmediateAppointmentDataTemplate;
		}
	}
}
