/*
 * Three satisfaction grades numbered 0 to 2, plus UNDEFINED fixed at -1.
 */
namespace DralaNor.Classes.UI
{
    public enum SatisfactionLevel
    {
        UNDEFINED = -1,
        HAPPY = 0,
        NORMAL = 1,
        ANGRY = 2
    }
}
