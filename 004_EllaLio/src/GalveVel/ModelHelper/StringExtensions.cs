using System;
using System.Globalization;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// String helpers the GalveVel code calls as extensions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// "dashboard screen" becomes "Dashboard Screen"; null stays null.
        /// </summary>
        public static string ToTitleCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.ToLowerInvariant());
        }

        /// <summary>
        /// Reads a date text (a yyyyMMdd install date or any form DateTime understands) as local
        /// time; throws FormatException when it is no date, as the callers expect.
        /// </summary>
        public static DateTime ToLocalDateTime(this string value)
        {
            DateTime result;
            if (DateTime.TryParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
                return result;
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal).ToLocalTime();
        }
    }
}
