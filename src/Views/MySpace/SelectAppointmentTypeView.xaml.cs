/*
 * A popup view with three actions, each of which first sends "ClosePopUpAppointmentType" so a
 * subscriber can close the popup. Two of them then push a new page onto the main page's navigation
 * stack.
 */
namespace DralaNor.Views.MySpace;

public partial class SelectAppointmentTypeView : ContentView
{
	public SelectAppointmentTypeView()
	{
		InitializeComponent();
    }

    /* New Appointment button action */
    private async void newAppointment(object sender, EventArgs e)
    {
        MessagingCenter.Send(this, "ClosePopUpAppointmentType");
        // Popping to root first puts the scheduling page directly above the root page rather than
        // above whatever pages were already stacked.
        await Application.Current.MainPage.Navigation.PopToRootAsync();
        await Application.Current.MainPage.Navigation.PushAsync(new ScheduleAppointmentPage(null));
    }

    /* Previous Appointment button action */
    private async void previousAppointment(object sender, EventArgs e)
    {
        MessagingCenter.Send(this, "ClosePopUpAppointmentType");
        var appointmentsPage = new AppointmentsPage(null);
        // This is called before PushAsync, so the page is set up before it is shown.
        appointmentsPage.showArchivedAppointments();
        await Application.Current.MainPage.Navigation.PushAsync(appointmentsPage);
    }

    /* Popup closing action */
    private void tancaPopUp(object sender, System.EventArgs e)
    {
        MessagingCenter.Send(this, "ClosePopUpAppointmentType");
    }

    /* Refresh action */
    internal void refresh()
    {
        // Re-runs InitializeComponent, which rebuilds the content defined in the XAML.
        this.InitializeComponent();
    }

}
