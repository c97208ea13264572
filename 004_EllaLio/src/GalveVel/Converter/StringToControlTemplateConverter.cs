/*
 * Turns a string-valued binding into the ControlTemplate stored under that key in App.SVGAvatar.
 * If the lookup or the cast throws, the error is logged and the "Avatar1" entry is returned
 * instead. The conversion is one-way only.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using EllaLio;
using GalveVel.ModelHelper;

namespace GalveVel.Converter
{
    public class StringToControlTemplateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value becomes an empty-string key rather than being passed into the
                // lookup.
                string templateName = (value != null) ? value.ToString() : string.Empty;

                return (ControlTemplate)App.SVGAvatar[templateName];
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StringToControlTemplateConverter => Convert", "Error");
                return (ControlTemplate)App.SVGAvatar["Avatar1"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting a template back to a string is not supported, so this converter must only
            // be used on one-way bindings.
            throw new NotSupportedException();
        }
    }
}
