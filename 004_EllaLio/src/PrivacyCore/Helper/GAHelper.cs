/*
 * Builds one analytics event from the fixed GAConfig values, the install GUID read from HKCU and
 * the caller's values, then posts it as a form body to a collect address. EventActionCallout
 * assembles and encodes the body and picks the address, then hands both to Post on a background
 * task. Any failure in either stage is logged and not passed back, and the caller never waits for
 * the send to finish.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Priroto.EllaLio.Helper;
using GAConfig = GalveVel.ModelHelper.Constants.GAConfig;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Analytics hits (Measurement Protocol events) to the address GalveVel's GAConfig names, or
    /// to the one appSettings GAApiUrl gives.
    /// </summary>
    public class GAHelper
    {
        /// <summary>
        /// Sends one event in the background: screen, category, action, label and value, the
        /// extra parameters, and the install's GUID (HKCU), production flag, app and build
        /// versions and language. A failed send is only logged.
        /// </summary>
        public void EventActionCallout(string screenName, string eventCategory, string eventAction, string eventLabel, string eventValue,
            Dictionary<string, string> additionalParam, string isProduction, string appVersion, string buildVersion, string language)
        {
            try
            {
                // A missing registry value gives null, which String() turns into "", so cid and
                // cd2 are then dropped by the blank filter below.
                string guid = global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("GUID").String();
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "v", GAConfig.ProtocolVersion },
                    { "t", GAConfig.Hittype_Event },
                    { "tid", GAConfig.TrackingID },
                    { "an", GAConfig.ApplicationName },
                    { "cid", guid },
                    { "cd1", isProduction },
                    { "cd2", guid },
                    { "cd", screenName },
                    { "ec", eventCategory },
                    { "ea", eventAction },
                    { "el", eventLabel },
                    { "ev", eventValue },
                    { "av", appVersion },
                    { "aiid", buildVersion },
                    { "ul", language }
                };
                if (additionalParam != null)
                {
                    foreach (KeyValuePair<string, string> item in additionalParam)
                    {
                        // The indexer lets extra parameters replace the defaults, so an
                        // additionalParam "ul" overrides language; Add would throw on such a
                        // duplicate key.
                        parameters[item.Key] = item.Value;
                    }
                }
                // Blank values are left out, so an unset label or value is not sent. Each value is
                // escaped, so ec "Home Page" becomes ec=Home%20Page.
                string body = string.Join("&", parameters
                    .Where(p => !string.IsNullOrWhiteSpace(p.Value))
                    .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
                string setting = ConfigurationManager.AppSettings["GAApiUrl"];
                string url = (string.IsNullOrWhiteSpace(setting) ? GAConfig.EndUri : setting.TrimEnd('/')) + "/collect";
                // The task is not awaited, so this method returns before the request is sent.
                Task.Factory.StartNew(() => Post(url, body));
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "GAHelper => EventActionCallout");
            }
        }

        private static void Post(string url, string body)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.KeepAlive = false;
                request.Timeout = 15000;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse throws on error statuses, so this check only catches other
                    // success codes, which are warned about and not retried.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        NLogHelper.Logger?.Warn("GAHelper => EventActionCallout: answer " + (int)response.StatusCode);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Warn(ex, "GAHelper => EventActionCallout - Post");
            }
        }
    }
}
