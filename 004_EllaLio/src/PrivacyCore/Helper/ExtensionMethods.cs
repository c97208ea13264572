using System;
using System.Globalization;
using System.Reflection;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Conversions the program applies to registry, config and page values.
    /// </summary>
    public static class ExtensionMethods
    {
        private static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The value as text: "" for null, an enum value by the first name declared for it (so
        /// aliased names always give the same text), anything else as Convert.ToString gives it.
        /// </summary>
        public static string String(this object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is System.Enum)
            {
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetValue(null).Equals(value))
                    {
                        return field.Name;
                    }
                }
            }
            return Convert.ToString(value);
        }

        /// <summary>
        /// True for null, empty or white space.
        /// </summary>
        public static bool NullOrWhitespace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The value's text escaped for a URL query; "" for null.
        /// </summary>
        public static string ToEscapeDataString(this object value)
        {
            return Uri.EscapeDataString(value.String());
        }

        /// <summary>
        /// A local (or unspecified, taken as local) time as whole seconds since 1970 UTC.
        /// </summary>
        public static double? LocalToEpoch(this DateTime value)
        {
            return value.LocalToEpochNoNull();
        }

        /// <summary>
        /// As LocalToEpoch(DateTime); null stays null.
        /// </summary>
        public static double? LocalToEpoch(this DateTime? value)
        {
            return value.HasValue ? value.Value.LocalToEpochNoNull() : (double?)null;
        }

        /// <summary>
        /// A local (or unspecified, taken as local) time as whole seconds since 1970 UTC.
        /// </summary>
        public static double LocalToEpochNoNull(this DateTime value)
        {
            return Math.Floor((value.ToUniversalTime() - EpochStart).TotalSeconds);
        }

        /// <summary>
        /// Text holding seconds since 1970 UTC, or a date, as local time; null when it is
        /// neither.
        /// </summary>
        public static DateTime? ToLocalDateTime(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            double epoch;
            if (double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out epoch))
            {
                return EpochStart.AddSeconds(epoch).ToLocalTime();
            }
            DateTime date;
            if (DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out date))
            {
                return date;
            }
            return null;
        }
    }
}
