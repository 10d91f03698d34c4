/*
 * Shows the personal-area shortcut panel and routes its taps. The constructor binds a
 * TramitsViewModel built from the owning MySpacePage and keeps that page so later handlers can
 * read its immediate-appointments state. Most tap handlers reset the main navigation stack to its
 * root and push one destination page. The appointment-type handler only sends a message.
 * updateAssistanceStatus restyles the immediate-appointments button from an AssistanceStatus.
 */
using DralaNor.Models;
using DralaNor.Services;
using DralaNor.ViewModels;
using DralaNor.Views.MySpace.PersonalData;
using Microsoft.Maui.ApplicationModel;

namespace DralaNor.Views.MySpace;

public partial class TramitsView : ContentView
{
    public enum TramitsOptions
    {
        APPOINTMENTS,
        LATEST_REPORTS,
        CHANGE_PERSONAL_INFO,
        ALL_NEWS,
    };

    public MySpacePage ContentPageDelegate;

    /// <summary>
    /// Recomputed on each access from the current main page's flyout detail rather than cached.
    /// </summary>
    private NavigationPage detailNavPage
    {
        get { return (Application.Current.MainPage as FlyoutPage).Detail as NavigationPage; }
    }

    public TramitsView(MySpacePage _contentPageDelegate)
    {
        BindingContext = new TramitsViewModel(_contentPageDelegate);
        this.ContentPageDelegate = _contentPageDelegate;

        InitializeComponent();
        Device.BeginInvokeOnMainThread(async () =>
        {
            // The 300 ms wait runs after the constructor has returned, so the badge update is sent
            // once the view is set up.
            await Task.Delay(300);
            MessagingCenter.Instance.Send(DependencyService.Get<NotificationsClientService>(), "UpdateNotificationsBadge");
        });
    }

    async void selectAppointmentType(object sender, EventArgs args)
    {
        MessagingCenter.Send(this, "ShowPopUpAppointmentType");
    }
    async void goToImmediateAppointments(object sender, EventArgs args)
    {
        // A tap does nothing unless the owner page reports appointments awaiting confirmation.
        if (!ContentPageDelegate.estatCitesInmediates.teCitesPerConfirmar) return;
        // Popping to root first makes the new page sit directly above the root instead of stacking
        // on earlier pages.
        await Application.Current.MainPage.Navigation.PopToRootAsync();
        await Application.Current.MainPage.Navigation.PushAsync(new ImmediateAppointmentsPage());
    }
    async void goToPromotions(object sender, EventArgs args)
    {
        await Application.Current.MainPage.Navigation.PopToRootAsync();
        await Application.Current.MainPage.Navigation.PushAsync(new PromotionsPage());
    }

    async void goToPersonalData(object sender, EventArgs args)
    {
        await Application.Current.MainPage.Navigation.PopToRootAsync();
        await Application.Current.MainPage.Navigation.PushAsync(new PersonalDataPage());
    }
    async void goToReportsTests(object sender, EventArgs args)
    {
        await Application.Current.MainPage.Navigation.PopToRootAsync();
        await Application.Current.MainPage.Navigation.PushAsync(new InfoEspaiELNELORPage());
    }
    void testAction(object sender, EventArgs e)
    {
    }

    internal async void updateAssistanceStatus(AssistanceStatus value)
    {
        // Runs the UI changes on the main thread, so this can be called from any thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            object colorVerd;
            Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("VerdCheckIn", out colorVerd);
            var imageGreen = ImageSource.FromFile("immediate_appointments_icon");

            // The button stays visible in both cases. Without pending confirmations it is made
            // transparent, with no label colour and no image.
            botoCitesImmediates.IsVisible = true;
            if (value.teCitesPerConfirmar)
            {
                Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue("VerdCheckIn", out colorVerd);
                botoCitesImmediates.Color = (Microsoft.Maui.Graphics.Color)colorVerd;
                labelCitesImmediates.TextColor = Colors.White;
                imatgeCitesImmediates.Source = imageGreen;
            }
            else
            {
                botoCitesImmediates.Color = Colors.Transparent;
                labelCitesImmediates.TextColor = Colors.Transparent;
                imatgeCitesImmediates.Source = null;
            }
        });
    }
}
