namespace DralaNor.Models
{
    /// <summary>
    /// Represents the current status of an appointment.
    /// </summary>
    public enum AppointmentStatus
    {
        /// <summary>
        /// Values start at 1, so a default of zero matches no named status.
        /// </summary>
        CONFIRMED = 1,
        PENDING = 2,
        PROCESSING_DATE_CHANGE = 3,
        PROCESSING_CANCELATION = 4,
        ATTENDED = 5,
        NOT_ATTENDED = 6,
        QMATIC_CONFIRMED = 7,
        QMATIC_NOT_CONFIRMED = 8
    }
}
