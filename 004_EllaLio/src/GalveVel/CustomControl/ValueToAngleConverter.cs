/*
 * Maps an integer from 0 to 100 onto an angle from -144 to 144 degrees, and back. On any
 * conversion error it logs the error and returns the result for zero instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GalveVel.ModelHelper;

namespace GalveVel.CustomControl
{
    [ValueConversion(typeof(Int32), typeof(Double))]
    public class ValueToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Int32 number = 0;
            try
            {
                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(value)))
                    number = (Int32)value;

                // For 25: 25 / 100 * 288 - 144 = -72. For 50 the result is 0.
                return number / 100.0 * 288.0 - 144.0;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "ValueToAngleConverter => Convert", "Error");
                // A value that is not an Int32 fails the unboxing cast and leaves number at 0, so
                // this returns -144.
                return number / 100.0 * 288.0 - 144.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = 0;

            try
            {
                if (!string.IsNullOrWhiteSpace(System.Convert.ToString(value)))
                    number = (double)value;

                // Inverse of Convert: -72 / 288 * 100 + 50 = 25.
                return number / 288.0 * 100.0 + 50;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "ValueToAngleConverter => ConvertBack", "Error");
                return number / 288.0 * 100.0 + 50;
            }
        }
    }
}
