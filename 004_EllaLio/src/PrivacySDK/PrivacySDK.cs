using System;
using System.Collections.Generic;
using System.Linq;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;

namespace PrivacySDK
{
    /// <summary>
    /// Entry point of the privacy functions: the filter process, browser fingerprints, cookies
    /// and the privacy score. One instance serves the whole program.
    /// </summary>
    public class PrivacySDK
    {
        private static readonly Lazy<PrivacySDK> instance = new Lazy<PrivacySDK>(() => new PrivacySDK());

        public static PrivacySDK Instance
        {
            get { return instance.Value; }
        }

        public ProcessHelper ProcessHelper { get; } = new ProcessHelper();

        public BrowserExtensionHelper BrowserExtensionHelper { get; } = new BrowserExtensionHelper();

        public BrowserCookieHelper BrowserCookieHelper { get; } = new BrowserCookieHelper();

        private PrivacySDK()
        {
        }

        /// <summary>
        /// Score from 0 to 100 over the protections in force, also stored in HKCU PrivacyScore:
        /// tracking detection (GlobalFGChangesNetFilter) 25, fingerprint protection of at least
        /// one browser (GlobalFGChanges*) 25, scheduled cookie clearing for at least one browser
        /// (CookieClearInterval* above 0) 20; with isElite a connected VPN (VpnNetworkState 4)
        /// 15; with isDWS dark web monitoring (DWSEmailMonitoringEnabled) 15.
        /// </summary>
        public int GetPrivacyScore(bool isElite, bool isDWS)
        {
            int score = 0;
            try
            {
                string[] fingerprint = { ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesOPERA };
                string[] schedules = { ConfigKey.CookieClearIntervalIE, ConfigKey.CookieClearIntervalCH, ConfigKey.CookieClearIntervalFF, ConfigKey.CookieClearIntervalEdge, ConfigKey.CookieClearIntervalOpera };
                string[] others = { ConfigKey.GlobalFGChangesNetFilter, ConfigKey.VpnNetworkState, ConfigKey.DWSEmailMonitoringEnabled };
                var values = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValues(fingerprint.Concat(schedules).Concat(others).ToArray()) ?? new Dictionary<string, string>();
                Func<string, string> value = key => values.TryGetValue(key, out string v) ? (v ?? string.Empty).Trim().ToLower() : string.Empty;

                if (value(ConfigKey.GlobalFGChangesNetFilter) == "true")
                {
                    score += 25;
                }
                if (fingerprint.Any(k => value(k) == "true"))
                {
                    score += 25;
                }
                if (schedules.Any(k => int.TryParse(value(k), out int interval) && interval > 0))
                {
                    score += 20;
                }
                if (isElite && value(ConfigKey.VpnNetworkState) == "4")
                {
                    score += 15;
                }
                if (isDWS && value(ConfigKey.DWSEmailMonitoringEnabled) == "true")
                {
                    score += 15;
                }
                PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("PrivacyScore", Convert.ToString(score));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return score;
        }
    }
}
