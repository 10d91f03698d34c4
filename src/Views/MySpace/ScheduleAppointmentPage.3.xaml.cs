#nullable disable
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScheduleAppointmentPage : ELNELORContentPage
{
}
