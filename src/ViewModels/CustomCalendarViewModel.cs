/*
 * Drives an XCalendar month calendar for the appointment form held by
 * ScheduleAppointmentViewModel. The constructor fixes the layout sizes, the colours and two typed
 * commands. NavigateCalendar moves the calendar by whole months and asks the parent to reload its
 * days for the new month. ChangeDateSelection records a tapped date and reports it back to the
 * parent. formatCalendar recomputes each day's IsInvalid and IsToday flags from the parent's Days
 * list, so the enabled days shown in the grid depend on what that list holds.
 */
using Microsoft.Maui.Graphics;
using System;
using System.Linq;
using XCalendar.Core.Extensions;

namespace DralaNor.ViewModels
{
    public class CustomCalendarViewModel : BaseViewModel
    {
        /// <summary>
        /// Back-reference to the owning form: navigation and selection both call into it, and
        /// formatCalendar reads its Days list.
        /// </summary>
        private ScheduleAppointmentViewModel parentVM { get; set; }
        public XCalendar.Core.Models.Calendar<XCalendar.Core.Models.CalendarDay> Calendar { get; set; }
        public string NavigationTimeUnit { get; set; }
        public bool CalendarIsVisible { get; set; }
        public double DaysViewHeightRequest { get; set; }
        public double DayNamesHeightRequest { get; set; }
        public double NavigationHeightRequest { get; set; }
        public double DayHeightRequest { get; set; }
        public double DayWidthRequest { get; set; }
        public bool DayAutoSetStyleBasedOnDayState { get; set; }

        public int ForwardsNavigationAmount { get; set; }
        public int BackwardsNavigationAmount { get; set; }

        public Color CalendarBackgroundColor { get; set; }
        public Color NavigationBackgroundColor { get; set; }
        public Color NavigationTextColor { get; set; }
        public Color NavigationArrowColor { get; set; }
        public Color NavigationArrowBackgroundColor { get; set; }
        public Color DayCurrentMonthBackgroundColor { get; set; }
        public Color DayCurrentMonthTextColor { get; set; }
        public Color DayTodayBackgroundColor { get; set; }
        public Color DayTodayTextColor { get; set; }
        public Color DaySelectedBackgroundColor { get; set; }
        public Color DaySelectedTextColor { get; set; }
        public Color DayInvalidBackgroundColor { get; set; }
        public Color DayInvalidTextColor { get; set; }

        public System.Windows.Input.ICommand NavigateCalendarCommand { get; set; }
        public System.Windows.Input.ICommand ChangeDateSelectionCommand { get; set; }

        /// <summary>
        /// The booking form's month calendar: the arrows move one month, only the parent's
        /// bookable days are enabled (formatCalendar), and a tapped day goes back to the parent.
        /// Colours follow the app's palette (App.xaml).
        /// </summary>
        public CustomCalendarViewModel(ScheduleAppointmentViewModel parent)
        {
            parentVM = parent;
            Calendar = new XCalendar.Core.Models.Calendar<XCalendar.Core.Models.CalendarDay>();
            NavigationTimeUnit = "Month";
            CalendarIsVisible = true;
            // Signed month counts for forward and backward steps; NavigateCalendar uses the sign
            // to pick the overflow direction.
            ForwardsNavigationAmount = 1;
            BackwardsNavigationAmount = -1;
            DayAutoSetStyleBasedOnDayState = true;
            NavigationHeightRequest = 50;
            DayNamesHeightRequest = 25;
            DaysViewHeightRequest = 270;
            DayHeightRequest = 40;
            DayWidthRequest = 40;

            CalendarBackgroundColor = Colors.White;
            NavigationBackgroundColor = Color.FromArgb("#63B2E5");
            NavigationTextColor = Colors.White;
            NavigationArrowColor = Colors.White;
            NavigationArrowBackgroundColor = Colors.Transparent;
            DayCurrentMonthBackgroundColor = Color.FromArgb("#E5F7FC");
            DayCurrentMonthTextColor = Color.FromArgb("#009AE2");
            DayTodayBackgroundColor = Colors.Transparent;
            DayTodayTextColor = Color.FromArgb("#87868A");
            DaySelectedBackgroundColor = Color.FromArgb("#63B2E5");
            DaySelectedTextColor = Colors.White;
            DayInvalidBackgroundColor = Colors.Transparent;
            DayInvalidTextColor = Colors.LightGray;

            // Typed commands: the view must pass an int month count to the first and a DateTime to
            // the second, matching the two handler signatures.
            NavigateCalendarCommand = new Command<int>(NavigateCalendar);
            ChangeDateSelectionCommand = new Command<DateTime>(ChangeDateSelection);
        }

        public async void NavigateCalendar(int amount)
        {
            // Converts a month step into the TimeSpan that Calendar.Navigate expects, as the gap
            // between the current date and the shifted one. For example, moving 15 Mar by -1 to 15
            // Feb gives -28 days. If the shift fails, the span is clamped to the largest positive
            // or negative TimeSpan according to the sign of amount.
            var timeSpan = Calendar.NavigatedDate.TryAddMonths(amount, out var dateTime)
                ? (dateTime - Calendar.NavigatedDate)
                : amount > 0
                    ? TimeSpan.MaxValue
                    : TimeSpan.MinValue;

            Calendar.Navigate(timeSpan);

            // Reloads the parent's days for the month now shown. NavigateCalendar is async void,
            // so whoever invokes it does not wait for this reload.
            await parentVM.LoadDays(Calendar.NavigatedDate.Date, true);
        }

        /// <summary>
        /// pintaDisponibles controls whether the parent's Days are re-enabled. exclude names one
        /// date that the first pass skips, so its IsInvalid keeps its previous value unless a later
        /// step sets it to false.
        /// </summary>
        public void formatCalendar(bool pintaDisponibles = true, DateTime? exclude = null)
        {
            foreach (var day in Calendar.Days)
            {

                if(exclude != null)
                {
                    if (day.DateTime.Date == ((DateTime)exclude).Date)
                    {
                        continue;
                    }
                }

                // First pass: every day of the shown month becomes invalid and days spilling in
                // from neighbouring months become valid. The steps below then re-enable specific
                // dates.
                day.IsInvalid = day.IsCurrentMonth;

            }

            // Today is enabled whenever it appears in the grid, whether or not it is a bookable
            // day.
            if (Calendar.Days.Where(x => DateTime.Now.Date == x.DateTime.Date).FirstOrDefault() != null)
            {
                Calendar.Days.Where(x => DateTime.Now.Date == x.DateTime.Date).First().IsInvalid = false;
            }

            if (pintaDisponibles)
            {
                // Marcar els dies disponibles
                foreach (DateTime dt in parentVM.Days)
                {
                    // Each parent date found in the grid is re-enabled, and dates outside the
                    // shown days are ignored. When the bookable date is today, its IsToday flag is
                    // cleared, which is what lets ChangeDateSelection accept a tap on today.
                    if (Calendar.Days.Where(x => x.DateTime.Date == dt.Date).FirstOrDefault() != null)
                    {
                        Calendar.Days.Where(x => x.DateTime.Date == dt.Date).First().IsInvalid = false;

                        if (DateTime.Now.Date == dt.Date)
                        {
                            Calendar.Days.Where(x => x.DateTime.Date == dt.Date).First().IsToday = false;
                        }
                    }
                }

            }


        }

        public async void ChangeDateSelection(DateTime dateTime)
        {

            // Today is skipped while it keeps its today flag, i.e. when it is not a bookable day
            // (formatCalendar clears the flag on a bookable today).
            if (Calendar.Days.FirstOrDefault(x => x.IsToday && x.DateTime.Date == dateTime.Date) == null)
            {
                // Single selection: the previous date is dropped before the tapped one is added.
                Calendar?.SelectedDates.Clear();

                Calendar?.SelectedDates.Add(dateTime);

                // Passing the tapped date as exclude stops the first pass of formatCalendar from
                // resetting that day's flag.
                formatCalendar(true, dateTime);

                // The parent receives the chosen date only after the grid flags have been
                // refreshed.
                parentVM.selectAppointmentDate(dateTime);

            }

        }
    }
}
