using GalveVel.Models;
using PrivacySDK;
using PrivacySDK.Lic;
using System.Collections.Generic;
using System.Linq;
using Browsers = PrivacyCore.Models.Enum.Browsers;
using BrowserDetails = PrivacyCore.Models.BrowserDetails;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Cookie counts, the privacy score, installed browsers and extensions, handed on to
    /// PrivacySDK and PrivacyCore.
    /// </summary>
    public partial class EllaLioHelper
    {
        private static BrowserCookieHelper Cookies
        {
            get { return PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper; }
        }

        public int GetGoogleChromeCookieCount()
        {
            return Cookies.GetGoogleChromeCookieCount();
        }

        public int GetMozillaFirefoxCookieCount()
        {
            return Cookies.GetMozillaFirefoxCookieCount();
        }

        public int GetIECookieCount()
        {
            return Cookies.GetIECookieCount();
        }

        public int GetEdgeCookieCount()
        {
            return Cookies.GetEdgeCookieCount();
        }

        public int GetOperaCookieCount()
        {
            return Cookies.GetOperaCookieCount();
        }

        /// <summary>
        /// The cookies each browser holds now.
        /// </summary>
        public Models.BrowserCookieCount GetCookieCount()
        {
            return new Models.BrowserCookieCount
            {
                IE = GetIECookieCount(),
                Edge = GetEdgeCookieCount(),
                Chrome = GetGoogleChromeCookieCount(),
                Firefox = GetMozillaFirefoxCookieCount(),
                Opera = GetOperaCookieCount()
            };
        }

        /// <summary>
        /// The privacy score (0 to 100) for the protections in force and what the licence
        /// covers (VPN with Elite, monitoring with dark web scan).
        /// </summary>
        public int GetPrivacyScore()
        {
            return PrivacySDK.PrivacySDK.Instance.GetPrivacyScore(LicenseHelper.EliteAvailable, LicenseHelper.DWSAvailable);
        }

        /// <summary>
        /// Which browsers are installed.
        /// </summary>
        public BrowserStatus GetBrowserInstallationStatus()
        {
            BrowserDetails current;
            List<Browsers> installed = global::PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowsers(out current).Select(b => b.Browser).ToList();
            return new BrowserStatus
            {
                IE = installed.Contains(Browsers.InternetExplorer),
                Firefox = installed.Contains(Browsers.MozillaFirefox),
                Chrome = installed.Contains(Browsers.GoogleChrome),
                Edge = installed.Contains(Browsers.MicrosoftEdge),
                Opera = installed.Contains(Browsers.Opera)
            };
        }

        /// <summary>
        /// The installed browsers that take the program's extension (Chrome, Firefox, Opera).
        /// </summary>
        public BrowserStatus GetExtensionBrowserInstallationStatus()
        {
            BrowserStatus installed = GetBrowserInstallationStatus();
            return new BrowserStatus { Chrome = installed.Chrome, Firefox = installed.Firefox, Opera = installed.Opera };
        }

        /// <summary>
        /// True when the browser has the program's extension; Internet Explorer and Edge need
        /// none, so they count as enabled (as does no browser).
        /// </summary>
        public bool IsBrowserExtensionEnabled(AllowedBrowsers? browser, string extensionId)
        {
            Priroto.EllaLio.BrowserFingerprinting bfp = new Priroto.EllaLio.BrowserFingerprinting();
            switch (browser)
            {
                case AllowedBrowsers.GoogleChrome:
                    return bfp.IsChromeExtensionEnabled(extensionId);
                case AllowedBrowsers.MozillaFirefox:
                    return bfp.IsFirefoxExtensionEnabled(extensionId);
                case AllowedBrowsers.Opera:
                    return bfp.IsOperaExtensionEnabled(extensionId);
                default:
                    return true;
            }
        }
    }
}
