using System;

namespace Priroto.EllaLio.Helper
{
    /// <summary>
    /// Turns epoch times (seconds since 1970 UTC) into local dates.
    /// </summary>
    public static class EpochHelper
    {
        /// <summary>
        /// 0 gives 1 January 1970 00:00 UTC in local time.
        /// </summary>
        public static DateTime ConvertEpochToDateTime(double epoch)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(epoch).ToLocalTime();
        }
    }
}
