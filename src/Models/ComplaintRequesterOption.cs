/*
 * Whether a complaint's requester is the affected person, with NONE as the zero default.
 */
namespace DralaNor.Models
{
    public enum ComplaintRequesterOption
    {
        NONE,
        REQUESTER_IS_THE_AFFECTED_PERSON,
        REQUESTER_IS_NOT_THE_AFFECTED_PERSON
    }
}
