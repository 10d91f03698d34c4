/*
 * Ordinal steps from FIRST to FORTH, with NONE as the zero default.
 */
namespace DralaNor.Classes.UI
{
    public enum StepNumber
    {
        NONE,
        FIRST,
        SECOND,
        THIRD,
        FORTH
    }
}
