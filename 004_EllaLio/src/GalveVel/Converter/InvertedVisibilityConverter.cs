/*
 * Flips a Visibility value for bindings: Visible becomes Collapsed, and Hidden or Collapsed
 * becomes Visible. Convert and ConvertBack share the same mapping, so a Hidden source value comes
 * back as Visible after a round trip.
 */
using System;
using System.Windows;
using System.Windows.Data;
using GalveVel.ModelHelper;

namespace GalveVel.Converter
{
    public class InvertedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ChangeVisibility(value);
        }
        private static object ChangeVisibility(object value)
        {
            try
            {
                // A value that is not a Visibility, such as null or a bool, fails this cast and
                // reaches the catch.
                if ((Visibility)value == Visibility.Visible)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InvertedVisibilityConverter => ChangeVisibility", "Error");
                // Falls back to Visible after logging, so a bad binding value leaves the element
                // shown.
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ChangeVisibility(value);
        }
    }
}
