/*
 * Passes values to the target unchanged and upper-cases non-empty strings on the way back to the
 * source. For example, "en" is stored as "EN", while null, empty strings and values that are not
 * strings are returned as they are.
 */
using System;
using System.Windows.Data;
using GalveVel.ModelHelper;

namespace GalveVel.Converter
{
    public class SmallToCapsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string convertedLanguage = value as string;
                if (!string.IsNullOrEmpty(convertedLanguage))
                    return convertedLanguage.ToUpper();

                return value;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SmallToCapsConverter => ConvertBack", "Error");
                return value;
            }
        }
    }
}
