/*
 * Each handler casts BindingContext to AppointmentsPage and clears its confirmReuseAppointment
 * flag; confirming also reopens scheduling with the active appointment.
 */
namespace DralaNor.Views.MySpace;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReuseAppointmentView : ContentView
{
	public ReuseAppointmentView()
	{
		InitializeComponent();
	}

    private void reuseAppointment(object sender, EventArgs e)
    {
        AppointmentsPage page = (AppointmentsPage)BindingContext;
        page.confirmReuseAppointment = false;
        // Resetting the gap date and clearing both UUIDs hands the appointment to scheduling
        // without its previous slot or identifiers.
        page.activatedAppointment.Gap.Date = new DateTime();
        page.activatedAppointment.Gap.UUID = null;
        page.activatedAppointment.UUID = null;
        page.showScheduleAppointment(page.activatedAppointment);
    }
    private void cancelReuseAppointment(object sender, EventArgs e)
    {
        AppointmentsPage page = (AppointmentsPage)BindingContext;
        page.confirmReuseAppointment = false;
    }
    private void tancaPopUp(object sender, EventArgs e)
    {
        AppointmentsPage page = (AppointmentsPage)BindingContext;
        page.confirmReuseAppointment = false;
    }
}
