using System.Collections.Generic;
using System.Linq;
using Priroto.EllaLio.Model;
using Browsers = PrivacyCore.Models.Enum.Browsers;
using SdkAttribute = PrivacySDK.Models.Enum.BrowserAttribute;

namespace Priroto.EllaLio
{
    /// <summary>
    /// Clearing a browser's history and stored data, handed on to PrivacySDK's
    /// BrowserCookieHelper (cookies go with the whitelist kept). Each kind maps to the SDK's
    /// choice that removes it: storage kept in the cache folders (IndexedDB, application cache,
    /// file system, Web SQL, media licences, ETags) with the cache, local storage with the
    /// temporary files, sessions and downloads with the website history, evercookies with the
    /// Flash cookies.
    /// </summary>
    public partial class BrowserFingerprinting
    {
        private static readonly Dictionary<BrowserAttribute, SdkAttribute> SdkAttributes = new Dictionary<BrowserAttribute, SdkAttribute>
        {
            { BrowserAttribute.COOKIES, SdkAttribute.HTTPCookies },
            { BrowserAttribute.EVERCOOKIES, SdkAttribute.FlashCookies },
            { BrowserAttribute.ETAGS, SdkAttribute.BrowserCache },
            { BrowserAttribute.SESSIONHISTORY, SdkAttribute.WebsiteHistory },
            { BrowserAttribute.DOWNLOADHISTORY, SdkAttribute.WebsiteHistory },
            { BrowserAttribute.INDEXEDDB, SdkAttribute.BrowserCache },
            { BrowserAttribute.FILESYSTEM, SdkAttribute.BrowserCache },
            { BrowserAttribute.LOCALSTORAGE, SdkAttribute.TemporaryInternetFiles },
            { BrowserAttribute.LowLocalStorage, SdkAttribute.TemporaryInternetFiles },
            { BrowserAttribute.MediaLicenses, SdkAttribute.BrowserCache },
            { BrowserAttribute.APPCACHE, SdkAttribute.BrowserCache },
            { BrowserAttribute.WebSQL, SdkAttribute.BrowserCache }
        };

        /// <summary>
        /// Returns how many of Chrome's cookies went.
        /// </summary>
        public int ClearChromeHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            return Clear(attributes, Browsers.GoogleChrome);
        }

        public int ClearFirefoxHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            return Clear(attributes, Browsers.MozillaFirefox);
        }

        public int ClearIEHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            return Clear(attributes, Browsers.InternetExplorer);
        }

        public int ClearEdgeHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            return Clear(attributes, Browsers.MicrosoftEdge);
        }

        public int ClearOperaHistoryAndStoredData(List<BrowserAttribute> attributes)
        {
            return Clear(attributes, Browsers.Opera);
        }

        private static int Clear(List<BrowserAttribute> attributes, Browsers browser)
        {
            List<SdkAttribute> sdkAttributes = (attributes ?? new List<BrowserAttribute>())
                .Where(a => SdkAttributes.ContainsKey(a)).Select(a => SdkAttributes[a]).Distinct().ToList();
            // The user's "remember my choice" of the clear-data popup is passed back unchanged:
            // a scheduled clear is no choice of theirs.
            bool isRememberSettings = string.Equals(global::PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(GalveVel.ModelHelper.Constants.ConfigKey.IsSaveMySetting), "True", System.StringComparison.OrdinalIgnoreCase);
            return PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.ClearSelectedContent(sdkAttributes, browser, null, isRememberSettings);
        }
    }
}
