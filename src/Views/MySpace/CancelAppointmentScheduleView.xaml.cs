/*
 * Cancels the appointment held by a ScheduleAppointmentViewModel binding context through the
 * appointments REST client, with a loading dialog around the call. When the call ends, the view
 * model's cancellation state is reset, and then a success popup or an error modal is shown.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.Translations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Threading.Tasks;
using DralaNor.ViewModels;
using System;
using Acr.UserDialogs;

namespace DralaNor.Views.MySpace;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class CancelAppointmentScheduleView : ContentView
{
	public CancelAppointmentScheduleView()
	{
		InitializeComponent();
    }
    private async void cancelAppointment(object sender, EventArgs e)
    {
        // The binding context must be a ScheduleAppointmentViewModel; any other type makes this
        // cast throw.
        ScheduleAppointmentViewModel vm = (ScheduleAppointmentViewModel)this.BindingContext;

        // With no current patient, this pops to the root page and goes no further.
        if (vm.currentPatient == null)
        {
            vm.cancelAppointmentCancellation();
            await Application.Current.MainPage.Navigation.PopToRootAsync();
            return;
        }
        // When both UUIDs are empty, nothing is sent and no dialog is shown.
        if( !string.IsNullOrEmpty(vm.appointment.UUID) || !string.IsNullOrEmpty(vm.appointmentToEdit.UUID))
        {
            UserDialogs.Instance.ShowLoading(Translations.Translations.CancellingAppointment);
            // The UUID on appointment wins, and appointmentToEdit's UUID is used only when that
            // one is null or empty.
            DefaultResponse response = await deleteAppointment(string.IsNullOrEmpty(vm.appointment.UUID) ? vm.appointmentToEdit.UUID : vm.appointment.UUID);
            UserDialogs.Instance.HideLoading();
            // This resets the view model on both success and failure, before any popup appears.
            vm.cancelAppointmentCancellation();
            // A null response counts as a failure and leads to the error modal.
            if (response?.Valid == true)
                await vm.showPopUpCancelSuccessful();
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(new Utils.PopUpPage(true, Translations.Translations.Error, Translations.Translations.CannotDoOperationTryAgainLater));
        }
    }

    public async Task<DefaultResponse> deleteAppointment(string appointmentId)
    {
        
        // The client comes from DependencyService each time this method is called.
        var appointmentsClient = DependencyService.Get<AppointmentsRestAPIClientService>();
        var result = await appointmentsClient.CancelAppointment(appointmentId);
        return result;
    }

    void tancaPopUp(object sender, EventArgs e)
    {

    }
}
