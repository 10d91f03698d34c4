using System;
using System.Collections.Generic;

namespace DralaNor.Models
{
    /// <summary>
    /// A notification, from the server list or from a push payload.
    /// </summary>
    public class Notification
    {
        public string Id { get; set; }
        public NotificationType Type { get; set; }
        public string IdPatient { get; set; }
        public string PatientName { get; set; }
        public string IdGroup { get; set; }
        public string IdAppointment { get; set; }
        public string IdNews { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Message { get; set; }
        public string Url { get; set; }
        public DateTime Timestamp { get; set; }
        public bool IsUnread { get; set; }
        public bool BelongsToPatient { get { return !String.IsNullOrEmpty(IdPatient); } }

        public Notification() { }

        /// <summary>
        /// Reads a push payload (keys id, type, id_patient, patient_name, id_group, id_appointment,
        /// id_news, title, subtitle, message, url, timestamp). Missing or empty values stay null; an
        /// unknown type reads as UNKNOWN and a missing timestamp as now. A pushed notification is
        /// unread.
        /// </summary>
        public Notification(IDictionary<string, string> data)
        {
            string Value(string key) => data.TryGetValue(key, out string value) && !String.IsNullOrEmpty(value) ? value : null;

            Id = Value("id");
            Type = Enum.TryParse(Value("type"), out NotificationType type) ? type : NotificationType.UNKNOWN;
            IdPatient = Value("id_patient");
            PatientName = Value("patient_name");
            IdGroup = Value("id_group");
            IdAppointment = Value("id_appointment");
            IdNews = Value("id_news");
            Title = Value("title");
            Subtitle = Value("subtitle");
            Message = Value("message");
            Url = Value("url");
            Timestamp = DateTime.TryParse(Value("timestamp"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime timestamp) ? timestamp : DateTime.Now;
            IsUnread = true;
        }
    }

    /// <summary>
    /// Orders notifications newest first.
    /// </summary>
    public class NotificationComparer : IComparer<Notification>
    {
        public int Compare(Notification x, Notification y)
        {
            return y.Timestamp.CompareTo(x.Timestamp);
        }
    }
}
