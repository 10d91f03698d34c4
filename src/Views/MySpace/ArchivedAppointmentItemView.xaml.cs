/*
 * Shows one archived appointment bound as its BindingContext, raising OnShowDetailsPressed with
 * the appointment's UUID, and broadcasting the whole appointment through MessagingCenter for reuse
 * or receipt.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.ViewModels;

namespace DralaNor.Views.MySpace;

public partial class ArchivedAppointmentItemView : ContentView
{

    public event EventHandler<OnSelectedAppointmentEventArgs> OnShowDetailsPressed;

    public ArchivedAppointmentItemView()
    {
        InitializeComponent();
    }

    public void ShowDetails(object sender, EventArgs args)
    {

        // The cast throws if BindingContext is not an Appointment.
        OnSelectedAppointmentEventArgs eventParams = new OnSelectedAppointmentEventArgs()
        {
            AppointmentId = ((Appointment)BindingContext).UUID
        };

        OnShowDetailsPressed?.Invoke(this, eventParams);

    }

    private void reuseAppointment(object sender, EventArgs e)
    {
        // Subscribers must register for this sender type and exact message string.
        MessagingCenter.Send(this, "reuseAppointment", (Appointment)BindingContext);
    }

    private async void openReceipt(object sender, EventArgs e)
    {

        MessagingCenter.Send(this, "openReceipt", (Appointment)BindingContext);



    }


}
