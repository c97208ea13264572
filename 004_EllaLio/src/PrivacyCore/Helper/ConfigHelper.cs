using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Priroto.EllaLio.Helper;
using Priroto.ModelHelper;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The CONFIG table of the shared database, read and written through
    /// Priroto.ModelHelper.ConfigKeyHelper.
    /// </summary>
    public class ConfigHelper
    {
        private readonly ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();

        /// <summary>
        /// The settings a lapsed licence turns off, with the value each goes back to. BackupData
        /// in Index saves them first, and RestoreDataOnLicenseUpgrade puts them back.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] ExpiredSettings =
        {
            new KeyValuePair<string, string>(ConfigKey.GlobalFGChangesCH, "False"),
            new KeyValuePair<string, string>(ConfigKey.GlobalFGChangesEDGE, "False"),
            new KeyValuePair<string, string>(ConfigKey.GlobalFGChangesFF, "False"),
            new KeyValuePair<string, string>(ConfigKey.GlobalFGChangesIE, "False"),
            new KeyValuePair<string, string>(ConfigKey.GlobalFGChangesOPERA, "False"),
            new KeyValuePair<string, string>(ConfigKey.GlobalFGChangesNetFilter, "False"),
            new KeyValuePair<string, string>(ConfigKey.CookieClearIntervalCH, "0"),
            new KeyValuePair<string, string>(ConfigKey.CookieClearIntervalEdge, "0"),
            new KeyValuePair<string, string>(ConfigKey.CookieClearIntervalFF, "0"),
            new KeyValuePair<string, string>(ConfigKey.CookieClearIntervalIE, "0"),
            new KeyValuePair<string, string>(ConfigKey.CookieClearIntervalOpera, "0"),
            new KeyValuePair<string, string>(ConfigKey.DWSEmailMonitoringEnabled, "False"),
            new KeyValuePair<string, string>(ConfigKey.VpnNetworkState, "0"),
            new KeyValuePair<string, string>(ConfigKey.IsVPNToConnectAtStart, "False")
        };

        /// <summary>
        /// The value stored under the key; null when it is empty, there is no such row or the table
        /// cannot be read.
        /// </summary>
        public string GetValue(string key)
        {
            try
            {
                string value;
                GetValues(new[] { key }).TryGetValue(key, out value);
                return value;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ConfigHelper => GetValue");
                return null;
            }
        }

        /// <summary>
        /// The values of the given keys in one read. Every key is there: one without a value (no
        /// row, or the empty value the schema seeds it with; every key, when the table cannot be
        /// read) with a null value, as callers such as Index.BackupData index the result directly.
        /// </summary>
        public Dictionary<string, string> GetValues(string[] keys)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            try
            {
                foreach (string key in keys.Where(k => k != null).Distinct())
                {
                    values[key] = null;
                }
                // ConfigKeyHelper hands back only the keys it found.
                Dictionary<string, string> found = new Dictionary<string, string>(values);
                configKeyHelper.GetAppConfingItemValues(ref found);
                foreach (KeyValuePair<string, string> pair in found)
                {
                    values[pair.Key] = string.IsNullOrEmpty(pair.Value) ? null : pair.Value;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ConfigHelper => GetValues");
            }
            return values;
        }

        /// <summary>
        /// Stores the value under the key, adding the row when there is none. False when
        /// neither the update nor the insert took. A null value is stored as "", which GetValue
        /// reads as none: SQL Server Compact refuses a parameter whose value is null.
        /// </summary>
        public bool UpdateValueByKey(string key, string value)
        {
            try
            {
                value = value ?? string.Empty;
                return configKeyHelper.Update(key, value) || configKeyHelper.Insert(key, value);
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ConfigHelper => UpdateValueByKey");
                return false;
            }
        }

        /// <summary>
        /// Sets the blocked-tracking counters (in all, and of today, this week, this month and
        /// this year) to the tracking attempts the filter recorded since each began (local time),
        /// so a counter starts again at 0 when its period turns over. It also stores the attempts
        /// since the current tracking ID was set (the latest obfuscation history row; 0 when there
        /// is none) and writes the total to HKCU TrackingAttemptsBlocked.
        /// </summary>
        public void ResetTrackingAttempt()
        {
            try
            {
                DateTime today = DateTime.Today;
                int sinceWeekStart = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                TrackingHelper tracking = global::PrivacyCore.PrivacyCore.Instance.TrackingHelper;
                int total = tracking.CountTrackersSince(null);
                UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Total, total.String());
                UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Today, tracking.CountTrackersSince(today).String());
                UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Week, tracking.CountTrackersSince(today.AddDays(-sinceWeekStart)).String());
                UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Month, tracking.CountTrackersSince(new DateTime(today.Year, today.Month, 1)).String());
                UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_Year, tracking.CountTrackersSince(new DateTime(today.Year, 1, 1)).String());
                UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_CurrentID, tracking.GetLastNObfuscationHistory(1).Select(o => tracking.CountTrackersSince(EpochHelper.ConvertEpochToDateTime(o.Epoch))).FirstOrDefault().String());
                global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("TrackingAttemptsBlocked", total.String());
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ConfigHelper => ResetTrackingAttempt");
            }
        }

        /// <summary>
        /// Turns off what a lapsed licence no longer covers: fingerprint protection per browser
        /// and for the filter, scheduled cookie clearing, dark web monitoring and the VPN.
        /// </summary>
        public void UpdateToExpiredSetting()
        {
            try
            {
                foreach (KeyValuePair<string, string> setting in ExpiredSettings)
                {
                    UpdateValueByKey(setting.Key, setting.Value);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ConfigHelper => UpdateToExpiredSetting");
            }
        }
    }
}
