using GalveVel.Models;
using PrivacyCore.Helper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using AppHelper = EllaLio.AppHelper.AppHelper;
using ConfigKey = GalveVel.ModelHelper.Constants.ConfigKey;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The reseller API calls (handed on to EllaLio.AppHelper.AppHelper where it makes them) and
    /// the settings a licence change brings.
    /// </summary>
    public partial class EllaLioHelper
    {
        /// <summary>
        /// Tells the reseller the activation key and e-mail; true when it took them.
        /// </summary>
        public bool ResellerCallout(string activationKey, string email)
        {
            AppHelper.ResellerCallout(activationKey, email);
            return string.Equals(Config.GetValue(ConfigKey.ResellerCalloutSuccess), "True", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends a usage event ("install", "activation", ...); offline it waits in V2APIPending.
        /// </summary>
        public void InstallEllaLioAPICallout_V2(string eventType)
        {
            AppHelper.InstallEllaLioAPICallout_V2(eventType);
        }

        /// <summary>
        /// Sends the events that waited offline (HKCU V2APIPending, "event-licence-epoch~" each).
        /// </summary>
        public void CheckV2PendingAPICalls()
        {
            try
            {
                string pending = Convert.ToString(global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("V2APIPending"));
                foreach (string item in pending.Split('~').Where(i => !string.IsNullOrWhiteSpace(i)))
                {
                    string[] data = item.Split('-');
                    AppHelper.InstallEllaLioAPICallout_V2(data[0], data[1], Convert.ToDouble(data[2]), true);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => CheckV2PendingAPICalls");
            }
        }

        /// <summary>
        /// Sends the freemium user's state to the reseller (/api/v2/freemium, event "freemium");
        /// true when it was taken.
        /// </summary>
        public bool FreemiumCallout(FreemiumUserData user)
        {
            try
            {
                if (user == null || !Helper.CheckForInternetConnection())
                    return false;
                string baseUrl = ConfigurationManager.AppSettings["ResellerApiBaseUrl"];
                string url = (string.IsNullOrWhiteSpace(baseUrl) ? "https://reseller.example" : baseUrl) + "/api/v2/freemium";
                Dictionary<string, string> fields = new Dictionary<string, string>
                {
                    { "EventType", "freemium" },
                    { "GUID", user.GUID },
                    { "email", user.email },
                    { "LicenseState", user.LicenseType },
                    { "app_version", user.app_version },
                    { "privacyScore", Convert.ToString(user.privacyScore) },
                    { "fpChangesLeft", Convert.ToString(user.fpChangesLeft) },
                    { "cookiesLeftToClear", Convert.ToString(user.cookiesLeftToClear) },
                    { "trackingAttemptsBlocked", Convert.ToString(user.trackingAttemptsBlocked) },
                    { "totalCookies", Convert.ToString(user.totalCookies) },
                    { "toast", Convert.ToString(user.toast) }
                };
                string body = string.Join("&", fields.Select(f => f.Key + "=" + (f.Value ?? string.Empty).ToEscapeDataString()));
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadString(url, body);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => FreemiumCallout", "Warning");
                return false;
            }
        }

        /// <summary>
        /// A paid edition after freemium: protection for every browser and tracking detection on.
        /// </summary>
        public void UpdateSettingsOnVersionUpgrade()
        {
            foreach (string key in new[] { ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesOPERA, ConfigKey.GlobalFGChangesNetFilter })
            {
                Config.UpdateValueByKey(key, "True");
            }
        }

        /// <summary>
        /// The periodic change of identity for every protected browser; true when one at least is
        /// protected (the change is then booked in EllaLioEntries).
        /// </summary>
        public bool ObfuscationForRequestedBrowser()
        {
            BrowserStatus status = GetFingerprintStatusforBrowsers();
            if (!(status.IE || status.Firefox || status.Chrome || status.Edge || status.Opera))
                return false;
            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateAll();
            new Priroto.ModelHelper.EllaLioEntriesHelper().Insert(DateTime.Now, string.Empty, string.Empty);
            return true;
        }

        /// <summary>
        /// A value of HKCU ...\Uninstall\TimenVersion as text; "" when missing.
        /// </summary>
        public string GetTimenVersionField(string name)
        {
            return Convert.ToString(global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(name));
        }

        /// <summary>
        /// Keeps a little over a year of history (the yearly counters need the current year):
        /// PrivacyCore's history tables and EllaLioEntries rows older than that go.
        /// </summary>
        public void ClearOldEllaLioEntires()
        {
            try
            {
                global::PrivacyCore.PrivacyCore.Instance.CommonDbHelper.ClearOldRecords();
                using (System.Data.SqlServerCe.SqlCeConnection connection = new System.Data.SqlServerCe.SqlCeConnection(Helper.GetConnectionString()))
                using (System.Data.SqlServerCe.SqlCeCommand command = new System.Data.SqlServerCe.SqlCeCommand("DELETE FROM EllaLioEntries WHERE [EllaLioEntryDate] < @before", connection))
                {
                    command.Parameters.AddWithValue("@before", DateTime.Now.AddDays(-400));
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => ClearOldEllaLioEntires");
            }
        }
    }
}
