// Stand-in for XCalendar.Core: the month model behind the calendar views. Days holds the navigated
// month padded to whole weeks (from StartOfWeek), each day knowing whether it is in that month,
// today, selected (SelectedDates) or invalid (set by the app).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace XCalendar.Core.Models
{
    public abstract class BaseObservable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
                return;
            field = value;
            RaisePropertyChanged(name);
        }

        protected void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public class CalendarDay : BaseObservable
    {
        private DateTime dateTime;
        private bool isCurrentMonth, isToday, isSelected, isInvalid;

        public DateTime DateTime { get => dateTime; set => Set(ref dateTime, value); }
        public bool IsCurrentMonth { get => isCurrentMonth; set => Set(ref isCurrentMonth, value); }
        public bool IsToday { get => isToday; set => Set(ref isToday, value); }
        public bool IsSelected { get => isSelected; set => Set(ref isSelected, value); }
        public bool IsInvalid { get => isInvalid; set => Set(ref isInvalid, value); }
    }

    public class Calendar<T> : BaseObservable where T : CalendarDay, new()
    {
        private DateTime navigatedDate;
        private DayOfWeek startOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        private ObservableCollection<T> days = new ObservableCollection<T>();

        public Calendar()
        {
            SelectedDates.CollectionChanged += (s, e) => MarkSelected();
            NavigatedDate = DateTime.Today;
        }

        public ObservableCollection<DateTime> SelectedDates { get; } = new ObservableCollection<DateTime>();

        public ObservableCollection<T> Days { get => days; private set => Set(ref days, value); }

        public List<DayOfWeek> DayNamesOrder => Enumerable.Range(0, 7).Select(i => (DayOfWeek)(((int)StartOfWeek + i) % 7)).ToList();

        public DayOfWeek StartOfWeek
        {
            get => startOfWeek;
            set
            {
                Set(ref startOfWeek, value);
                RaisePropertyChanged(nameof(DayNamesOrder));
                UpdateDays();
            }
        }

        public DateTime NavigatedDate
        {
            get => navigatedDate;
            set
            {
                var monthChanged = value.Year != navigatedDate.Year || value.Month != navigatedDate.Month || Days.Count == 0;
                Set(ref navigatedDate, value);
                if (monthChanged)
                    UpdateDays();
            }
        }

        /// <summary>Moves the navigated date by the given time, stopping at the first and last dates there are.</summary>
        public void Navigate(TimeSpan timeSpan)
        {
            // Navigation here stops only at the ends of the DateTime range. XCalendar's Calendar
            // can also stop or loop at its NavigationLowerBound and NavigationUpperBound, as its
            // NavigationLoopMode sets, and this stub has none of these.
            long ticks = NavigatedDate.Ticks, max = DateTime.MaxValue.Ticks;
            NavigatedDate = new DateTime(timeSpan.Ticks > 0
                ? (ticks > max - timeSpan.Ticks ? max : ticks + timeSpan.Ticks)
                : Math.Max(ticks + timeSpan.Ticks, 0));
        }

        /// <summary>
        /// Days here always covers the whole weeks around the navigated month, so four to six rows.
        /// XCalendar's Calendar instead takes its row count from its Rows, AutoRows and
        /// AutoRowsIsConsistent properties, and this stub lacks them.
        /// </summary>
        private void UpdateDays()
        {
            var first = new DateTime(NavigatedDate.Year, NavigatedDate.Month, 1);
            var last = first.AddDays(DateTime.DaysInMonth(first.Year, first.Month) - 1);
            // Whole weeks: back to the week's first day, on to its last, within the dates there are.
            var start = first.AddDays(-Math.Min(((int)first.DayOfWeek - (int)StartOfWeek + 7) % 7, (first - DateTime.MinValue).Days));
            var end = last.AddDays(Math.Min(((int)StartOfWeek + 6 - (int)last.DayOfWeek + 7) % 7, (DateTime.MaxValue.Date - last).Days));

            var list = new ObservableCollection<T>();
            for (var date = start; ; date = date.AddDays(1))
            {
                list.Add(new T
                {
                    DateTime = date,
                    IsCurrentMonth = date.Month == first.Month && date.Year == first.Year,
                    IsToday = date == DateTime.Today,
                    IsSelected = SelectedDates.Any(d => d.Date == date)
                });
                if (date == end)
                    break;
            }
            Days = list;
        }

        private void MarkSelected()
        {
            foreach (var day in Days)
                day.IsSelected = SelectedDates.Any(d => d.Date == day.DateTime.Date);
        }
    }
}

namespace XCalendar.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool TryAddMonths(this DateTime self, int value, out DateTime result)
        {
            try
            {
                result = self.AddMonths(value);
                return true;
            }
            catch (ArgumentOutOfRangeException)
            {
                result = default;
                return false;
            }
        }
    }
}
