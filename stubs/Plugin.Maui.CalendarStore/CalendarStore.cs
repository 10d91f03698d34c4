// Stand-in for Plugin.Maui.CalendarStore: the device's calendars, in memory. One writable calendar
// ("DralaNor", id "1") and one read-only ("Holidays", id "2").
//
// Hook: CalendarStore.Events lists the events created.
namespace Plugin.Maui.CalendarStore
{
    public class Calendar
    {
        public Calendar(string id, string name, bool isReadOnly)
        {
            Id = id;
            Name = name;
            IsReadOnly = isReadOnly;
        }

        public string Id { get; }
        public string Name { get; }
        public bool IsReadOnly { get; }
    }

    public class CalendarEvent
    {
        public string Id { get; init; }
        public string CalendarId { get; init; }
        public string Title { get; init; }
        public string Description { get; init; }
        public string Location { get; init; }
        public DateTimeOffset Start { get; init; }
        public DateTimeOffset End { get; init; }
    }

    public interface ICalendarStore
    {
        Task<IEnumerable<Calendar>> GetCalendars();
        /// <summary>
        /// Only these two calls are offered, unlike the plugin's ICalendarStore, which can also
        /// fetch a calendar by id and list a calendar's events.
        /// </summary>
        Task<string> CreateEvent(string calendarId, string title, string description, string location, DateTimeOffset startDateTime, DateTimeOffset endDateTime);
    }

    public class CalendarStore : ICalendarStore
    {
        public static ICalendarStore Default { get; } = new CalendarStore();

        public static List<CalendarEvent> Events { get; } = new List<CalendarEvent>();

        private static readonly Calendar[] calendars = { new Calendar("1", "DralaNor", false), new Calendar("2", "Holidays", true) };

        public Task<IEnumerable<Calendar>> GetCalendars() => Task.FromResult<IEnumerable<Calendar>>(calendars);

        public Task<string> CreateEvent(string calendarId, string title, string description, string location, DateTimeOffset startDateTime, DateTimeOffset endDateTime)
        {
            lock (Events)
            {
                var calendarEvent = new CalendarEvent
                {
                    Id = (Events.Count + 1).ToString(),
                    CalendarId = calendarId,
                    Title = title,
                    Description = description,
                    Location = location,
                    Start = startDateTime,
                    End = endDateTime
                };
                Events.Add(calendarEvent);
                return Task.FromResult(calendarEvent.Id);
            }
        }
    }
}
