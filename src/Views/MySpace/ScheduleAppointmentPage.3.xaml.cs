#nullable disable
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScheduleAppointmentPage : ELNELORContentPage
{
    public ScheduleAppointmentPage()
    {
        // Builds the markup layout; named controls stay null until this runs.
        InitializeComponent();
    }
}
