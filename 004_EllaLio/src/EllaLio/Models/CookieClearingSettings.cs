/*
 * Eight independent booleans, one per kind of browsing data to clear; each defaults to false.
 */
namespace EllaLio.Models
{
    public class CookieClearingSettings
    {
        public bool IsAddressBarHistory { get; set; }
        public bool IsWebsiteHistory { get; set; }
        public bool IsTemporaryInternetFiles { get; set; }
        public bool IsBrowserCache { get; set; }
        public bool IsFlashCookies { get; set; }
        public bool IsMicrosoftSilverlight { get; set; }
        /// <summary>
        /// Toggles independently of the Flash cookies flag.
        /// </summary>
        public bool IsHttpCookies { get; set; }
        public bool IsAutocomplete { get; set; }
    }
}
