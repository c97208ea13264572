using GalveVel.Models;
using Microsoft.Win32;
using PrivacyCore.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ConfigKey = GalveVel.ModelHelper.Constants.ConfigKey;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// What the GalveVel screens ask about the program's state: counters and flags kept in the
    /// CONFIG table (through PrivacyCore's ConfigHelper), the tracking and fingerprint rows of
    /// EllaLioEntries, the registry, epochs, links and sizes.
    /// </summary>
    public partial class EllaLioHelper
    {
        private static ConfigHelper Config
        {
            get { return global::PrivacyCore.PrivacyCore.Instance.ConfigHelper; }
        }

        /// <summary>
        /// Now, in whole seconds since 1970 UTC (callers count with it as an int).
        /// </summary>
        public int GetCurrentEpochTime()
        {
            return (int)DateTime.Now.LocalToEpochNoNull();
        }

        /// <summary>
        /// True when the text is an e-mail address.
        /// </summary>
        public bool IsEmailValid(string email)
        {
            return Helper.IsEmailValid(email);
        }

        /// <summary>
        /// The lines of the cookie whitelist file (one "domain|epoch" entry a line); empty when
        /// the file is missing.
        /// </summary>
        public List<string> GetCookieWhitelistFromFile(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => GetCookieWhitelistFromFile");
                return new List<string>();
            }
        }

        /// <summary>
        /// The user's local application data folder.
        /// </summary>
        public string GetLocalAppDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        /// <summary>
        /// The window size a language's longer texts need, and the width of its left panel.
        /// </summary>
        public AppDimension GetApplicationDimensionByLanguage(EllaLioLanguages language, out double leftPanelWidth)
        {
            switch (language)
            {
                case EllaLioLanguages.German:
                case EllaLioLanguages.French:
                case EllaLioLanguages.Russian:
                case EllaLioLanguages.Spanish:
                case EllaLioLanguages.Italian:
                case EllaLioLanguages.Dutch:
                case EllaLioLanguages.Polish:
                    leftPanelWidth = 260;
                    return new AppDimension { Width = 1200, Height = 720 };
                default:
                    leftPanelWidth = 220;
                    return new AppDimension { Width = 1100, Height = 700 };
            }
        }

        /// <summary>
        /// The purchase link: the given address with the app, the screen (paramUrl), the call to
        /// action (termUrl) and the offer (purchaseValue) appended as query values.
        /// </summary>
        public string OpenPurchaseLink(string url, string paramUrl, string termUrl, string purchaseValue)
        {
            string link = url ?? string.Empty;
            link += (link.Contains("?") ? "&" : "?") + "utm_source=" + Uri.EscapeDataString(Constants.PurchaseURLParams.App)
                + "&utm_medium=" + Uri.EscapeDataString(paramUrl ?? string.Empty)
                + "&utm_campaign=" + Uri.EscapeDataString(purchaseValue ?? string.Empty)
                + "&utm_content=" + Uri.EscapeDataString(termUrl ?? string.Empty);
            return link;
        }

        /// <summary>
        /// Opens the web address in the user's default browser (PrivacyCore's BrowserHelper).
        /// </summary>
        public void LaunchBrowserForSearch(string url)
        {
            global::PrivacyCore.PrivacyCore.Instance.BrowserHelper.LaunchBrowserForSearch(url);
        }

        /// <summary>
        /// Keeps the freemium user's e-mail, licence type and version under HKCU TimenVersion;
        /// false when the key cannot be written.
        /// </summary>
        public bool UpdateUserRegistryForFreemium(FreemiumUserData user)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath))
                {
                    if (key == null || user == null)
                        return false;
                    key.SetValue("UserEmail", user.email ?? string.Empty);
                    key.SetValue(ConfigKey.LicenseType, user.LicenseType ?? string.Empty);
                    if (!string.IsNullOrEmpty(user.app_version))
                        key.SetValue(ConfigKey.AppVersion, user.app_version);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => UpdateUserRegistryForFreemium");
                return false;
            }
        }

        /// <summary>
        /// Copies the activation key the activation wrote under HKCU TimenVersion into the CONFIG
        /// table, where the VPN reads it; false when there is none.
        /// </summary>
        public bool CheckActivationKeyInRegistry()
        {
            try
            {
                string key = Convert.ToString(global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.ActivationKey));
                if (string.IsNullOrWhiteSpace(key))
                    return false;
                return Config.UpdateValueByKey(ConfigKey.ActivationKey, key);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => CheckActivationKeyInRegistry");
                return false;
            }
        }

        /// <summary>
        /// Brings the tracking counters up to date from the tracking rows the filter keeps in
        /// EllaLioEntries (PrivacyCore does that work). The dashboard reads them back through
        /// GetTrackingAttemptCount.
        /// </summary>
        public void ResetTrackingAttempt()
        {
            Config.ResetTrackingAttempt();
        }

        /// <summary>
        /// The blocked-tracking counters, in all and per period; missing values count 0.
        /// </summary>
        public TrackingAttempt GetTrackingAttemptCount()
        {
            Dictionary<string, string> values = Config.GetValues(new[]
            {
                ConfigKey.TrackingAttemptsBlocked_Total, ConfigKey.TrackingAttemptsBlocked_Year, ConfigKey.TrackingAttemptsBlocked_Month,
                ConfigKey.TrackingAttemptsBlocked_Week, ConfigKey.TrackingAttemptsBlocked_Today
            });
            return new TrackingAttempt
            {
                TrackingAttemptsBlocked_Total = ToInt(values, ConfigKey.TrackingAttemptsBlocked_Total),
                TrackingAttemptsBlocked_Year = ToInt(values, ConfigKey.TrackingAttemptsBlocked_Year),
                TrackingAttemptsBlocked_Month = ToInt(values, ConfigKey.TrackingAttemptsBlocked_Month),
                TrackingAttemptsBlocked_Week = ToInt(values, ConfigKey.TrackingAttemptsBlocked_Week),
                TrackingAttemptsBlocked_Today = ToInt(values, ConfigKey.TrackingAttemptsBlocked_Today)
            };
        }

        /// <summary>
        /// Cookies the program cleared, in all and this week.
        /// </summary>
        public BrowsingDataCleared GetBrowsingDataCleared()
        {
            Dictionary<string, string> values = Config.GetValues(new[] { ConfigKey.TotalCookiesCleared, ConfigKey.CookieClearedByWeek });
            return new BrowsingDataCleared
            {
                CookiesCleared = ToInt(values, ConfigKey.TotalCookiesCleared),
                CookiesClearedThisWeek = ToInt(values, ConfigKey.CookieClearedByWeek)
            };
        }

        /// <summary>
        /// Which browsers have fingerprint protection switched on (CONFIG GlobalFGChanges*).
        /// </summary>
        public BrowserStatus GetFingerprintStatusforBrowsers()
        {
            Dictionary<string, string> values = Config.GetValues(new[]
            {
                ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesOPERA
            });
            return new BrowserStatus
            {
                IE = ToBool(values, ConfigKey.GlobalFGChangesIE),
                Firefox = ToBool(values, ConfigKey.GlobalFGChangesFF),
                Chrome = ToBool(values, ConfigKey.GlobalFGChangesCH),
                Edge = ToBool(values, ConfigKey.GlobalFGChangesEDGE),
                Opera = ToBool(values, ConfigKey.GlobalFGChangesOPERA)
            };
        }

        /// <summary>
        /// The browsers tab's name for the same flags.
        /// </summary>
        public BrowserStatus GetBrowsersObfuscationStatus()
        {
            return GetFingerprintStatusforBrowsers();
        }

        /// <summary>
        /// The current tracking ID: the avatar of the latest fingerprint change (avatar 1 and no
        /// name before the first) and the tracking rows of EllaLioEntries since it was made.
        /// </summary>
        public TrackingIDDetails GetCurrentTrackingIDDetails()
        {
            TrackingIDDetails details = new TrackingIDDetails();
            ObfuscationDetails latest = new Priroto.EllaLio.BrowserFingerprinting().GetFingerprintChanges(1).FirstOrDefault();
            if (latest != null)
            {
                if (latest.AvatarId != -1)
                    details.AvatarID = latest.AvatarId;
                if (latest.AvatarName != "-999")
                    details.AvatarName = latest.AvatarName;
            }
            try
            {
                details.CurrentIdTrackers = PrivacyCore.PrivacyCore.Instance.TrackingHelper.CountTrackersSince(latest != null ? latest.ObfuscatedDateTime : (DateTime?)null);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => GetCurrentTrackingIDDetails");
            }
            return details;
        }

        /// <summary>
        /// The five pages with the most tracking attempts this month, most first.
        /// </summary>
        public IEnumerable<TopTrackingWebsites> GetTopFiveTrackingWebsites()
        {
            DateTime now = DateTime.Now;
            int minutes = Convert.ToInt32((now - new DateTime(now.Year, now.Month, 1)).TotalMinutes);
            return new Priroto.EllaLio.BrowserFingerprinting().GetPotentialTrackingAttempts(minutes)
                .GroupBy(t => HostOf(t.TrackingSource))
                .Select(g => new TopTrackingWebsites { TrackingWebsite = g.Key, TrackingCount = g.Count() })
                .OrderByDescending(t => t.TrackingCount)
                .Take(5)
                .ToList();
        }

        private static string HostOf(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : url;
        }

        private static int ToInt(Dictionary<string, string> values, string key)
        {
            string value;
            int result;
            return values != null && values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : 0;
        }

        private static bool ToBool(Dictionary<string, string> values, string key)
        {
            string value;
            bool result;
            return values != null && values.TryGetValue(key, out value) && bool.TryParse(value, out result) && result;
        }
    }
}
