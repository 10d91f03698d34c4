/*
 * Code-behind for a XAML content view; its constructor only loads the markup-defined layout.
 */
using DralaNor.Translations;

namespace DralaNor.Views.MySpace;

public partial class ConfirmAppointmentScheduleView : ContentView
{
    public ConfirmAppointmentScheduleView()
	{
		InitializeComponent();
	}
}
