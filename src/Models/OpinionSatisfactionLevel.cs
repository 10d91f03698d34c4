/*
 * Happy, normal and angry opinion grades, implicitly numbered 0 to 2.
 */
namespace DralaNor.Models
{
    public enum OpinionSatisfactionLevel
    {
        HAPPY,
        NORMAL,
        ANGRY
    }
}
