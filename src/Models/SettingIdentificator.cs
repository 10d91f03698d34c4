/*
 * Identifies entries in a settings list, with NONE as the zero default.
 */
namespace DralaNor.Models
{
    public enum SettingIdentificator
    {
        NONE,
        NEWS,
        GROUPS_OF_PATIENTS,
        EVENTS,
        CHANGE_PASSWORD,
        CHANGE_PIN,
        UNBIND_DEVICE,
        SIGN_OUT,
        LEGAL_NOTE,
    }
}
