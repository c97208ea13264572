using PrivacyCore.Models.Enum;

namespace PrivacyCore.Models
{
    /// <summary>
    /// One installed browser as BrowserHelper.GetBrowsers finds it, with the state the tabs fill
    /// in before sending it to the page.
    /// </summary>
    public class BrowserDetails
    {
        public Browsers Browser { get; set; }

        /// <summary>
        /// The browser's program file as the registry names it.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// True for the browser Windows opens http links with.
        /// </summary>
        public bool IsDefault { get; set; }

        public bool IsProtectionEnabled { get; set; }

        public bool IsExtensionEnabled { get; set; }

        /// <summary>
        /// Hours between scheduled cookie clearings; 0 means none.
        /// </summary>
        public int CookieSchedulingStatus { get; set; }

        public int CookieCount { get; set; }
    }
}
