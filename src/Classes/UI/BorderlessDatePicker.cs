/*
 * A DatePicker subclass that adds no members, so it behaves exactly like DatePicker.
 */
namespace DralaNor.Classes.UI;

public class BorderlessDatePicker : DatePicker
{

}
