/*
 * Holds fixed values for the upgrade link and for scheduling and fetching IPM messages, plus the
 * event names used by usage callouts.
 */
namespace EllaLio.Models
{
    public static class AppConstants
    {
        public static string UpgradeURL = "https://vendor.example/upgrade";
        public static class IPMConfig
        {
            public static readonly int AfterWait = 300;
            public static readonly int FirstLaunchWait = 300;
            public static readonly int ExceptionWait = 300;
            public static readonly int MaxTryOnException = 5;
            /// <summary>
            /// This is read once, when IPMConfig is first used. A missing IPMApiUrl app setting, or
            /// one that is empty or whitespace, falls back to the built-in address.
            /// </summary>
            public static readonly string EndUri = System.Configuration.ConfigurationManager.AppSettings["IPMApiUrl"] is string setting && !string.IsNullOrWhiteSpace(setting) ? setting : "https://reseller.vendor.example/api/v3/ipm";
            public static readonly string FallbackProductUrl = "https://www.vendor.example/en/products/standard";
            /// <summary>
            /// These four strings are names that other code looks values up by, so changing one
            /// breaks reads of anything already stored under the old name.
            /// </summary>
            public static readonly string freemiumIPMSeen = "freemiumIPMSeen";
            public static readonly string epochAtInstall = "epochAtInstall";
            public static readonly string epochForNextIPM = "epochForNextIPM";
            public static readonly string epochAtLastIPM = "epochAtLastIPM";
        }

        /// <summary>
        /// Event types of the V2 usage callout; the name is sent as the EventType.
        /// </summary>
        public enum APICallType
        {
            install,
            activation
        }
    }
}
