using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Management;
using System.Net;
using System.Text;
using EllaLio.Models;
using Newtonsoft.Json;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The VPN service's account calls shared by the GalveVel VPN screens: the machine's
    /// hardware id (the uuid the service binds a key to) and the endpoints a key may use.
    /// </summary>
    public static class VPNHelper
    {
        /// <summary>
        /// The VPN service's address; appSettings VPNApiBaseUrl points it elsewhere.
        /// </summary>
        internal static readonly string ApiBaseURL = System.Configuration.ConfigurationManager.AppSettings["VPNApiBaseUrl"] is string setting && !string.IsNullOrWhiteSpace(setting) ? setting : "https://api.vpnservice.example:3000";

        private static readonly string ClustersURL = ApiBaseURL + "/get_clusters";

        /// <summary>
        /// The machine's hardware UUID (WMI Win32_ComputerSystemProduct); empty when it can't be
        /// read.
        /// </summary>
        public static string GetHardwareID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        return Convert.ToString(item["UUID"]);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VPNHelper => GetHardwareID", "Warning");
            }
            return string.Empty;
        }

        /// <summary>
        /// The endpoints the activation key may use. isToShowUpgrade is true when the key has no
        /// VPN (the service refuses it, or the edition is not Elite): the caller offers the
        /// upgrade. Empty on any failure.
        /// </summary>
        public static List<VPNLocation> GetVPNClusters(string activationKey, bool isElite, out bool isToShowUpgrade)
        {
            isToShowUpgrade = !isElite;
            try
            {
                if (string.IsNullOrWhiteSpace(activationKey) || !Helper.CheckForInternetConnection())
                    return new List<VPNLocation>();

                string result;
                using (WebClient client = new WebClient())
                {
                    NameValueCollection parameters = new NameValueCollection
                    {
                        { "activation_key", activationKey },
                        { "uuid", GetHardwareID() }
                    };
                    result = Encoding.UTF8.GetString(client.UploadValues(ClustersURL, "POST", parameters));
                }

                if (result.TrimStart().StartsWith("["))
                    return JsonConvert.DeserializeObject<List<VPNLocation>>(result) ?? new List<VPNLocation>();

                VPNLocationFailure failure = JsonConvert.DeserializeObject<VPNLocationFailure>(result);
                Helper.WriteLog("VPN endpoints not loaded: " + failure?.status + " " + failure?.message, "VPNHelper => GetVPNClusters");
                isToShowUpgrade = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "VPNHelper => GetVPNClusters", "Warning");
            }
            return new List<VPNLocation>();
        }
    }
}
