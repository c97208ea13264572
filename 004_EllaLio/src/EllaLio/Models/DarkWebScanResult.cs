/*
 * Plain data classes for a dark web scan. They hold per-email breach results with their latest
 * breaches and categories, and the per-email monitoring status.
 */
using System.Collections.Generic;

namespace EllaLio.Models
{
    public class DarkWebSCan
    {

    }

    public class DarkWebScanResult
    {
        public string email { get; set; }
        public int count { get; set; }
        public int severity { get; set; }
        public string breachType { get; set; }
        public string company { get; set; }
        /// <summary>
        /// The date is held as a plain number, not a DateTime, so callers must convert it
        /// themselves.
        /// </summary>
        public double date { get; set; }

        public List<ExposedBreaches> latestBreach { get; set; }
        public List<string> finalCategories { get; set; }
    }

    public class DarkWebScanEmailStatusResult
    {
        public string email { get; set; }
        public string status { get; set; }
        public bool monitor { get; set; }
    }

    public class ExposedBreaches
    {
        public string category { get; set; }
        public string status { get; set; }
    }
}
