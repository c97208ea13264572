using System;
using System.Configuration;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Priroto.EllaLio.Helper;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Calls to the feedback IPM server at https://api.notify.example/api/v1/feedback/get-ipm,
    /// or at the address appSettings FeedbackIPMApiUrl gives (up to and including "?guid=").
    /// </summary>
    public class APIHelper
    {
        private const string FeedbackIPMApiUrl = "https://api.notify.example/api/v1/feedback/get-ipm?guid=";

        /// <summary>
        /// Tells the server this install (HKCU GUID) with the given licence has seen the feedback
        /// prompt; epoch is when the server wants the next one (seconds since 1970 UTC). False,
        /// with epoch 0, when the server cannot be reached or names no time.
        /// </summary>
        public bool ConfirmFeedbackIPM(string license, out double epoch)
        {
            epoch = 0;
            try
            {
                string setting = ConfigurationManager.AppSettings["FeedbackIPMApiUrl"];
                string guid = global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("GUID").String();
                string url = (string.IsNullOrWhiteSpace(setting) ? FeedbackIPMApiUrl : setting)
                    + Uri.EscapeDataString(guid) + "&license=" + Uri.EscapeDataString(license ?? string.Empty);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.Accept = "application/json";
                request.Timeout = 15000;
                string text;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    text = reader.ReadToEnd();
                }
                JToken next = JObject.Parse(text)["nextEpoch"];
                if (next == null || next.Type == JTokenType.Null)
                {
                    return false;
                }
                epoch = next.Value<double>();
                return epoch > 0;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "APIHelper => ConfirmFeedbackIPM");
                epoch = 0;
                return false;
            }
        }
    }
}
