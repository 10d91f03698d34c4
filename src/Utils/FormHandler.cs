/*
 * Provides a static RemoveBorders method whose empty body returns immediately.
 */
using DralaNor.Classes.UI;
using Microsoft.Maui.Controls;

namespace DralaNor.Utils
{
    public static class FormHandler
    {
        public static void RemoveBorders()
        {
        }
    }
}
