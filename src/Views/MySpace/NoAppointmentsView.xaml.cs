/*
 * Forwards both event handlers to the AppointmentsPage given to the constructor, which must not be
 * null.
 */
namespace DralaNor.Views.MySpace;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoAppointmentsView : ContentView
{
    private AppointmentsPage DelegatePage;
    public NoAppointmentsView(AppointmentsPage _delegatePage)
	{
        DelegatePage = _delegatePage;
		InitializeComponent ();
	}
    private void scheduleAppointment(object sender, EventArgs e)
    {
        // Passes null where the reuse path passes an existing appointment.
        DelegatePage.showScheduleAppointment(null);
    }
    private void showArchivedAppointments(object sender, EventArgs e)
    {
        DelegatePage.showArchivedAppointments();
    }
}
