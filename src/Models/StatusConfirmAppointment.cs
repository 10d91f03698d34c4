/*
 * Appointment confirmation states, with NO as the zero default.
 */
namespace DralaNor.Models
{
    public enum StatusConfirmAppointment
    {
        NO,
        OK,
        ENABLED,
        DISABLED,
        ERROR,
        OUTHOUR
    }
}
