/*
 * Maps between stored document-type codes and their translated display strings for MAUI bindings.
 * Convert compares the lowercased code with "dni", "nie" and "passaport" and returns the matching
 * translation. ConvertBack compares the lowercased text with each lowercased translation and
 * returns the code in canonical case. Null or unmatched input gives an empty string in both
 * directions.
 */
using System;
using DralaNor.Translations;
using System.Globalization;

namespace DralaNor.Classes.UI.Converters
{
    public class DocumentTypeConverter : Microsoft.Maui.Controls.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // Lowercasing makes "DNI" and "dni" both select the DNI translation.
            if (value.ToString().ToLower() == "dni")
            {
                return Translations.Translations.DNI;
            }
            else if (value.ToString().ToLower() == "nie")
            {
                return Translations.Translations.NIE;
            }
            else if (value.ToString().ToLower() == "passaport")
            {
                return Translations.Translations.Passaport;
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            // Translations are lowercased too, so "dni" still maps back to "DNI".
            if (value.ToString().ToLower() == Translations.Translations.DNI.ToLower())
            {
                return "DNI";
            }
            else if (value.ToString().ToLower() == Translations.Translations.NIE.ToLower())
            {
                return "NIE";
            }
            else if (value.ToString().ToLower() == Translations.Translations.Passaport.ToLower())
            {
                return "Passaport";
            }

            return "";
        }
    }
}
