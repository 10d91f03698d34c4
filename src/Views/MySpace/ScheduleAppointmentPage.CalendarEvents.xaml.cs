/*
 * Builds the appointment scheduling page from its XAML, gives it a view model that receives the
 * page's Navigation, and logs any exception so that the constructor still returns.
 */
#nullable disable
using CommunityToolkit.Maui.Extensions;
using DralaNor.Classes.Helpers;
using DralaNor.Classes.UI.Calendar;
using DralaNor.Services;
using DralaNor.Translations;
using DralaNor.Views.Navigation;
using DralaNor.Views.Shared;
using Plugin.Maui.CalendarStore;
using System;
using XCalendar.Core.Models;
using Microsoft.Maui.Controls;
using XCalendar.Core;
using Acr.UserDialogs;
using DralaNor.Dialogs;
using DralaNor.Models.Work.Detecciones;
using DralaNor.Models.Work.Individuals;
using DralaNor.Models.Work.Tramites;
using DralaNor.Models.XCalendar;
using DralaNor.Popups;
using DralaNor.Services.Appointments;
using DralaNor.Utils;
using DralaNor.ViewModels.Utils;

namespace DralaNor.Views.MySpace;

/* Page for scheduling appointments */
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ScheduleAppointmentPage : ELNELORContentPage
{
    public ScheduleAppointmentPage()
    {
        try
        {
            InitializeComponent();

            // The view model gets this page's Navigation object and is created only after the XAML
            // elements exist.
            BindingContext = new ViewModels.MySpace.ScheduleAppointmentViewModel(Navigation);
        }
        catch (Exception ex)
        {
            // On failure a fixed warning line is written first, then the exception's message.
            SimpleLoggerService.Write("PATIENT WARNING: Add a Schedule Appoinment Page");
            SimpleLoggerService.Write(ex.Message);
        }
    }

}
