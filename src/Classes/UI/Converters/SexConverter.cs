using System;
using DralaNor.Translations;
using System.Globalization;

namespace DralaNor.Classes.UI.Converters
{
    /// <summary>
    /// Maps the stored sex codes ("M", "F") to translated labels and back; any other value becomes
    /// an empty string in both directions.
    /// </summary>
    public class SexConverter : Microsoft.Maui.Controls.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value?.ToString() == "M")
            {
                return Translations.Translations.Man;
            }
            else if (value?.ToString() == "F")
            {
                return Translations.Translations.Woman;
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value?.ToString() == Translations.Translations.Man)
            {
                return "M";
            }
            else if (value?.ToString() == Translations.Translations.Woman)
            {
                return "F";
            }

            return "";
        }
    }
}
