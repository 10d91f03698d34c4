/*
 * Login landing page that acts as its own binding context. It exposes half the screen height and
 * the full width in device-independent units. It routes three buttons: login broadcasts
 * "SessionOpened", the appointment button pushes ScheduleAppointmentPage with null, and any other
 * button pushes SignUpPage. A separate handler pushes the legal notice page.
 */
using DralaNor.Translations;
using DralaNor.Views.LegalNotice;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls.Xaml;
using DralaNor.ViewModels;
using DralaNor.Utils;
using DralaNor.Services;
using Microsoft.Maui.Devices;
using DralaNor.Views.MySpace;

namespace DralaNor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LogInPage : ELNELORContentPage
{
    public double deviceHeight { get; set; }
    public double deviceWidth { get; set; }
    public Microsoft.Maui.Graphics.Point puntInicial { get; set; }
    public Microsoft.Maui.Graphics.Point punt1 { get; set; }
    public Microsoft.Maui.Graphics.Point punt2 { get; set; }

    public LogInPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        // The size values are computed before InitializeComponent because these auto-properties
        // raise no change notification, so bindings must find them already set.
        BindingContext = this;
        // For example, 2340 px at density 3 gives 780, halved to 390.
        deviceHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density / 2;
        deviceWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        InitializeComponent();
    }

    private void botoApretatLogIn(object sender, EventArgs e)
    {
        var boto = (Button)sender;

        if (boto.Equals(logInBtn))
        {
            MessagingCenter.Instance.Send<ELNELORContentPage>(this, "SessionOpened");
        }
        else if (boto.Equals(appointmentNoLoginBtn))
        {
            // Navigation pushes here are not awaited; the handler returns immediately.
            App.Current.MainPage.Navigation.PushAsync(new ScheduleAppointmentPage(null));
        }
        else
        {
            App.Current.MainPage.Navigation.PushAsync(new SignUpPage());
        }
    }

    private void ShowLegalNotice(object sender, EventArgs e)
    {
        App.Current.MainPage.Navigation.PushAsync(new LegalNoticePage());
    }

    private async void testAction(object sender, EventArgs e)
    {
       
    }
}
