/*
 * Identifies app sections, from home through logout, with NONE as the zero default.
 */
namespace DralaNor.Models
{
    public enum SectionIdentificator
    {
        NONE,
        HOME,
        USER_MANAGMENT,
        ARCHIVED_APPOINTMENTS,
        MY_DATA,
        CONFIGURE,
        SHARE_CLINICAL_DATA,
        CONTACT_FORM,
        CHANGE_PASSWORD,
        UNSUBSCRIBE,
        LEGAL_NOTICE,
        CURRENT_HOSPITAL,
        LOGOUT,
        /// <summary>
        /// Placed last, so its implicit value is 13; inserting members above it would change that
        /// number.
        /// </summary>
        UPCOMING_APPOINTMENTS
    }
}
