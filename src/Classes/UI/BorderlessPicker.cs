/*
 * A Picker subclass that adds no members or behavior beyond the base Picker.
 */
namespace DralaNor.Classes.UI;

public class BorderlessPicker : Picker
{
    public BorderlessPicker()
    {
    }
}
