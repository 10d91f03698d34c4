namespace DralaNor.Models
{
    public enum NotificationType
    {
        /// <summary>
        /// GENERIC is the default value, so an unset type reads as GENERIC.
        /// </summary>
        GENERIC, //message notification
        APPOINTMENT, //appointment notification
        APPOINTMENT_NEW,
        APPOINTMENT_CANCEL,
        APPOINTMENT_UPDATE,
        UNKNOWN //unknown type
    }
}
