/*
 * Translates between the stored appointment type keys and their labels in the current language, in
 * both directions, for a MAUI binding. Convert matches the key and ConvertBack matches the label,
 * both after lower-casing with the current culture. Anything unmatched, null included, becomes an
 * empty string.
 */
using System;
using DralaNor.Translations;
using System.Globalization;

namespace DralaNor.Classes.UI.Converters
{
    /// <summary>
    /// Maps an appointment's Type ("private" or "insurance", any casing) to its translated label;
    /// any other value becomes an empty string.
    /// </summary>
    public class AppointmentTypeConverter : Microsoft.Maui.Controls.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // ToString runs again for each test. The targetType, parameter and culture arguments
            // are never read, so "Insurance" and "INSURANCE" give the same label.
            if (value.ToString().ToLower() == "private")
            {
                return Translations.Translations.PrivateAppointment;
            }
            else if (value.ToString().ToLower() == "insurance")
            {
                return Translations.Translations.Insurance;
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            if (value.ToString().ToLower() == Translations.Translations.PrivateAppointment.ToLower())
            {
                return "private";
            }
            else if (value.ToString().ToLower() == Translations.Translations.Insurance.ToLower())
            {
                return "insurance";
            }

            return "";
        }
    }
}
