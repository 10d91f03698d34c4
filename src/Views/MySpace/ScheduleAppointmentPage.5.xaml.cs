using Acr.UserDialogs;
using CommunityToolkit.Maui.Extensions;
using DralaNor.Dialogs;
using DralaNor.Models.Work.Detecciones;
using DralaNor.Models.Work.Individuals;
using DralaNor.Models.Work.Tramites;
using DralaNor.Models.XCalendar;
using DralaNor.Popups;
using DralaNor.Services;
using DralaNor.Services.Appointments;
using DralaNor.Utils;
using DralaNor.ViewModels.Utils;
using DralaNor.Views.Shared;
using Plugin.Maui.CalendarStore;
using XCalendar.Core.Models;

namespace DralaNor.Views.MySpace;

/* Page for scheduling appointments */
public partial class ScheduleAppointmentPage : ELNELORContentPage
{
}
