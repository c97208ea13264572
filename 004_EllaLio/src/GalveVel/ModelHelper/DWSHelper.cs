using System;
using EllaLio.Models;
using AppDWSHelper = EllaLio.AppHelper.DWSHelper;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The dark web scan service as the GalveVel screens call it, handed on to
    /// EllaLio.AppHelper.DWSHelper; where a call carries no activation key, the one under HKCU
    /// TimenVersion goes with it.
    /// </summary>
    public class DWSHelper
    {
        private readonly AppDWSHelper dwsHelper = new AppDWSHelper();

        /// <summary>
        /// Scans the e-mail; an empty result when the service can't be reached.
        /// </summary>
        public DarkWebScanResult DarkWebScanCallout(string email, string activationKey, string guid)
        {
            return dwsHelper.DarkWebScanCallout(email, activationKey, guid);
        }

        /// <summary>
        /// Asks the service to send the verification e-mail; false when it refused or can't be
        /// reached.
        /// </summary>
        public bool DarkWebScanVerifyEmail(string email, string guid)
        {
            string message;
            return dwsHelper.DarkWebScanVerifyEmail(email, ActivationKey(), guid, out message);
        }

        /// <summary>
        /// The e-mail's verification status; null when the service can't be reached.
        /// </summary>
        public DarkWebScanEmailStatusResult DarkWebScanEmailStatus(string email, string guid)
        {
            return dwsHelper.DarkWebScanEmailStatus(email, ActivationKey(), guid);
        }

        /// <summary>
        /// Turns monitoring of the e-mail on or off; false when the service refused or can't be
        /// reached.
        /// </summary>
        public bool DarkWebScanUpdateEmailMonitor(string email, string guid, bool enabled)
        {
            string message;
            return dwsHelper.DarkWebScanUpdateEmailMonitor(email, ActivationKey(), guid, enabled, out message);
        }

        private static string ActivationKey()
        {
            return Convert.ToString(global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(Constants.ConfigKey.ActivationKey));
        }
    }
}
