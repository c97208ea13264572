/*
 * Sends usage hits to the analytics collect endpoint as form-encoded POST bodies, each on a
 * background task so the caller returns at once. The three public callouts all follow the same
 * path: a connectivity probe through Helper, a parameter dictionary built from Constants, then
 * either registry values (screen and event callouts) or an IPMGAModel (IPMGACallout), then
 * caller-supplied fields. The dictionary is then joined into an escaped query string, posted, and
 * the response status is checked. GetLanguageCodeFromId turns a stored language id into the "ul"
 * code. Failures are logged through Helper and never reach the caller, so a failed hit is simply
 * lost.
 */
using Microsoft.Win32;
using Priroto.EllaLio.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace GalveVel.ModelHelper
{
    public class GoogleAnalyticsHelper
    {
        /// <summary>
        /// Shared by ScreenviewCallout and EventActionCallout to fill their registry value
        /// dictionaries. Because every hit runs on its own task, overlapping callouts use this one
        /// instance at the same time.
        /// </summary>
        RegistryHelper ellaLioRegistryHelper = new RegistryHelper();
        /// <summary>
        /// Any value without a case falls to "en-us", including integers read from the registry
        /// that match no EllaLioLanguages member. For example, German gives "de" and English gives
        /// "en-us".
        /// </summary>
        public string GetLanguageCodeFromId(EllaLioLanguages language)
        {
            try
            {
                switch (language)
                {
                    case EllaLioLanguages.German:
                        return "de";
                    case EllaLioLanguages.English:
                        return "en-us";
                    case EllaLioLanguages.Spanish:
                        return "es";
                    case EllaLioLanguages.French:
                        return "fr";
                    case EllaLioLanguages.Italian:
                        return "it";
                    case EllaLioLanguages.Japanese:
                        return "ja";
                    case EllaLioLanguages.Dutch:
                        return "nl";
                    case EllaLioLanguages.Russian:
                        return "ru";
                    case EllaLioLanguages.Chinese:
                        return "zh";
                    default:
                        return "en-us";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GoogleAnalyticsHelper => GetLanguageCodeFromId");
                return "en-us";
            }
        }

        /// <summary>
        /// Fire-and-forget: the method returns before anything is sent. Keys in additionalParam are
        /// added after the built-in ones. A key that repeats one already present (for example "cd"
        /// or "cid") makes Dictionary.Add throw. The task-level catch then logs a warning and the
        /// hit is dropped.
        /// </summary>
        public void ScreenviewCallout(string screenName, Dictionary<string, string> additionalParam)
        {
            try
            {
                // All work inside the lambda is wrapped in its own try, so the task does not
                // fault. The outer catch only sees errors raised while scheduling the task.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Each hit makes its own connectivity request first. When offline, the hit
                        // is discarded with no queue or retry.
                        if (!Helper.CheckForInternetConnection()) return;
                        Dictionary<string, string> parameters = new Dictionary<string, string>();

                        // Fixed fields come first: protocol version, hit type, tracking id and
                        // application name. The production flag goes into custom dimension 1.
                        parameters.Add("v", Constants.GAConfig.ProtocolVersion);
                        parameters.Add("t", Constants.GAConfig.Hittype_Screenview);
                        parameters.Add("tid", Constants.GAConfig.TrackingID);
                        parameters.Add("an", Constants.GAConfig.ApplicationName);
                        parameters.Add("cd1", Constants.AppSettingsConfig.IsProduction.ToTitleCase());
                        parameters.Add("cd", screenName.ToTitleCase());
                        // Opened under the current user with write access. If the key is absent,
                        // OpenSubKey returns null and cid, cd2 and av are left out of the hit.
                        var registryKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath, true);
                        if (registryKey != null)
                        {
                            // Lists the value names to read, each seeded with an empty string as
                            // its default before ReadRegistryKey runs.
                            Dictionary<string, string> _dictTrackTimeRequiredKeys = new Dictionary<string, string> {
                                { "GUID", string.Empty },
                                { "app_version", string.Empty } //Version
                        };
                            ellaLioRegistryHelper.ReadRegistryKey(ref _dictTrackTimeRequiredKeys, registryKey);
                            // The same GUID is sent both as the client id and as custom dimension
                            // 2.
                            parameters.Add("cid", Convert.ToString(_dictTrackTimeRequiredKeys["GUID"]));
                            parameters.Add("cd2", Convert.ToString(_dictTrackTimeRequiredKeys["GUID"]));
                            // The app version is added only when the registry value is not blank.
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(_dictTrackTimeRequiredKeys["app_version"]))) parameters.Add("av", Convert.ToString(_dictTrackTimeRequiredKeys["app_version"]).ToTitleCase());
                        }
                        // When InitializeRegistry returns null, both aiid and ul are left out.
                        RegistryKey _regKeyPath = RegistryHelper.InitializeRegistry();
                        if (_regKeyPath != null)
                        {
                            Dictionary<string, string> _dictRequiredKeys = new Dictionary<string, string> {
                                { "DisplayVersion", string.Empty },
                                { "InstallerLanguage", string.Empty }
                        };
                            ellaLioRegistryHelper.ReadRegistryKey(ref _dictRequiredKeys, _regKeyPath);
                            parameters.Add("aiid", Convert.ToString(_dictRequiredKeys["DisplayVersion"]).ToTitleCase());
                            // Convert.ToInt32 throws FormatException on an empty or non-numeric
                            // InstallerLanguage. The whole hit is then dropped through the task
                            // catch. A null value converts to 0.
                            parameters.Add("ul", GetLanguageCodeFromId((EllaLioLanguages)Convert.ToInt32(_dictRequiredKeys["InstallerLanguage"])));
                        }



                        if (additionalParam != null && additionalParam.Count > 0)
                        {
                            foreach (var item in additionalParam)
                            {
                                parameters.Add(item.Key, item.Value);
                            }
                        }

                        // Builds "&key=value" pairs and trims the leading '&'. Values pass through
                        // Uri.EscapeDataString, but keys are not escaped. For example, {"a":"x
                        // y","b":"1"} becomes "a=x%20y&b=1". A null value makes EscapeDataString
                        // throw, which drops the hit.
                        var result = parameters.Aggregate("", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value)))
                        .TrimStart('&')
                            .TrimEnd('&');
                        // Escaped values already carry no spaces, so this only changes spaces that
                        // came in through keys.
                        result = string.IsNullOrWhiteSpace(result) ? string.Empty : result.Replace(" ", "%20");
                        // With debug logging on, the full payload, including the client id, is
                        // written to the log.
                        if (Constants.AppSettingsConfig.debugLogging)
                        {
                            Helper.WriteLog("Viewmodel - " + result, "ScreenviewCallout");
                        }



                        // The collect path is appended to the configured base address.
                        var request = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");

                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        // Closes the connection after each hit instead of reusing it.
                        request.KeepAlive = false;
                        // Must equal the number of bytes written below. StreamWriter over a stream
                        // writes UTF-8 without a byte-order mark, so the UTF-8 byte count matches.
                        // A different encoding would make the request fail.
                        request.ContentLength = Encoding.UTF8.GetByteCount(result);

                        // Write the post body data
                        using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                        {
                            // Disposing the writer closes the request stream, which has to happen
                            // before GetResponse is called.
                            writer.Write(result);
                        }

                        // Send Request
                        try
                        {
                            // HttpWebRequest already throws WebException for error statuses. So
                            // this check only catches success codes other than 200, such as 204,
                            // and those are logged as errors.
                            var response = (HttpWebResponse)request.GetResponse();
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                throw new HttpException((int)response.StatusCode, "Google Analytics tracking did not return OK 200");
                            }
                            response.Close();
                        }
                        catch (Exception webex)
                        {
                            // Transport and status failures are logged as errors here. Failures
                            // while building the hit are logged as warnings by the outer task
                            // catch.
                            Helper.WriteLogEntries(webex, "ScreenviewCallout - WebResponse");
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "ScreenviewCallout - Task", "Warning");
                    }
                });

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScreenviewCallout");
            }
        }
        /// <summary>
        /// Follows the same pipeline as ScreenviewCallout but sends an event hit. It adds ea, ec,
        /// el and ev when they are not blank, then appends additionalParam. A duplicate key there
        /// drops the hit the same way.
        /// </summary>
        public void EventActionCallout(string screenName, string eventCategory, string eventAction, string eventLabel, string eventValue, Dictionary<string, string> additionalParam)
        {
            try
            {

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (!Helper.CheckForInternetConnection()) return;

                        Dictionary<string, string> parameters = new Dictionary<string, string>();

                        parameters.Add("v", Constants.GAConfig.ProtocolVersion);
                        parameters.Add("t", Constants.GAConfig.Hittype_Event);
                        parameters.Add("tid", Constants.GAConfig.TrackingID);
                        parameters.Add("an", Constants.GAConfig.ApplicationName);
                        // Unlike ScreenviewCallout, the production flag is sent here without
                        // ToTitleCase.
                        parameters.Add("cd1", Constants.AppSettingsConfig.IsProduction);
                        parameters.Add("cd", screenName.ToTitleCase());
                        var registryKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath, true);
                        if (registryKey != null)
                        {
                            Dictionary<string, string> _dictTrackTimeRequiredKeys = new Dictionary<string, string> {
                                { "GUID", string.Empty },
                                { "app_version", string.Empty } //Version
                        };
                            ellaLioRegistryHelper.ReadRegistryKey(ref _dictTrackTimeRequiredKeys, registryKey);
                            parameters.Add("cid", Convert.ToString(_dictTrackTimeRequiredKeys["GUID"]));
                            parameters.Add("cd2", Convert.ToString(_dictTrackTimeRequiredKeys["GUID"]));
                            if (!string.IsNullOrWhiteSpace(Convert.ToString(_dictTrackTimeRequiredKeys["app_version"]))) parameters.Add("av", Convert.ToString(_dictTrackTimeRequiredKeys["app_version"]).ToTitleCase());
                        }
                        RegistryKey _regKeyPath = RegistryHelper.InitializeRegistry();
                        if (_regKeyPath != null)
                        {
                            Dictionary<string, string> _dictRequiredKeys = new Dictionary<string, string> {
                                { "DisplayVersion", string.Empty },
                                { "InstallerLanguage", string.Empty }
                        };
                            ellaLioRegistryHelper.ReadRegistryKey(ref _dictRequiredKeys, _regKeyPath);
                            parameters.Add("aiid", Convert.ToString(_dictRequiredKeys["DisplayVersion"]).ToTitleCase());
                            parameters.Add("ul", GetLanguageCodeFromId((EllaLioLanguages)Convert.ToInt32(_dictRequiredKeys["InstallerLanguage"])));
                        }
                        // Each event field is added only when it is non-blank, after passing
                        // through ToTitleCase. The event value travels as a string like the
                        // others.
                        if (!string.IsNullOrWhiteSpace(eventAction)) parameters.Add("ea", eventAction.ToTitleCase());
                        if (!string.IsNullOrWhiteSpace(eventCategory)) parameters.Add("ec", eventCategory.ToTitleCase());
                        if (!string.IsNullOrWhiteSpace(eventLabel)) parameters.Add("el", eventLabel.ToTitleCase());
                        if (!string.IsNullOrWhiteSpace(eventValue)) parameters.Add("ev", eventValue.ToTitleCase());

                        if (additionalParam != null && additionalParam.Count > 0)
                        {
                            foreach (var item in additionalParam)
                            {
                                parameters.Add(item.Key, item.Value);
                            }
                        }

                        // Unlike the other two callouts, no space replacement follows. Values are
                        // already escaped by EscapeDataString.
                        var result = parameters.Aggregate("", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value)))
                        .TrimStart('&')
                            .TrimEnd('&');
                        if (Constants.AppSettingsConfig.debugLogging)
                        {
                            Helper.WriteLog("Viewmodel - " + result, "EventActionCallout");
                        }

                        var request = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");

                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        request.KeepAlive = false;
                        request.ContentLength = Encoding.UTF8.GetByteCount(result);

                        // Write the post body data
                        using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                        {
                            writer.Write(result);
                        }


                        // Send Request
                        try
                        {
                            // Error statuses surface as WebException from GetResponse. A 2xx code
                            // other than 200 is turned into an HttpException so that it gets
                            // logged.
                            var response = (HttpWebResponse)request.GetResponse();
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                throw new HttpException((int)response.StatusCode, "Google Analytics tracking did not return OK 200");
                            }
                            response.Close();
                        }
                        catch (Exception webex)
                        {
                            Helper.WriteLogEntries(webex, "EventActionCallout - WebResponse");
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "EventActionCallout - Task", "Warning");
                    }
                }); //end Running Task for calling web request

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EventActionCallout");
            }
        }
        /// <summary>
        /// Takes every identity and version field from model instead of the registry. isEvent picks
        /// the hit type and decides whether ec, ea, el and ev are used at all. A null model, or a
        /// null ScreenName or UserGuid, raises an exception inside the task. That exception is
        /// logged as a warning and the hit is dropped.
        /// </summary>
        public void IPMGACallout(bool isEvent, IPMGAModel model, string ec = null, string ea = null, string el = null, string ev = null)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (!Helper.CheckForInternetConnection()) return;

                        Dictionary<string, string> parameters = new Dictionary<string, string>();

                        parameters.Add("v", Constants.GAConfig.ProtocolVersion);
                        parameters.Add("t", isEvent ? Constants.GAConfig.Hittype_Event : Constants.GAConfig.Hittype_Screenview);
                        parameters.Add("tid", Constants.GAConfig.TrackingID);
                        parameters.Add("an", Constants.GAConfig.ApplicationName);
                        parameters.Add("cd1", Constants.AppSettingsConfig.IsProduction);
                        // The screen name is sent as given, without ToTitleCase, unlike the other
                        // callouts.
                        parameters.Add("cd", model.ScreenName);
                        int appLang = 1033;
                        Int32.TryParse(model.AppLanguage, out appLang);
                        parameters.Add("ul", GetLanguageCodeFromId((EllaLioLanguages)appLang));
                        // The user GUID fills both the client id and custom dimension 2, matching
                        // the registry-based callouts.
                        parameters.Add("cid", model.UserGuid);
                        parameters.Add("cd2", model.UserGuid);
                        // The app version goes to both av and cd13. Below, the build version fills
                        // both aiid and cd18, and the license type fills cd14. Each is sent only
                        // when it is not blank.
                        if (!string.IsNullOrWhiteSpace(model.AppVersion))
                        {
                            parameters.Add("av", model.AppVersion);
                            parameters.Add("cd13", model.AppVersion);
                        }
                        if (!string.IsNullOrWhiteSpace(model.LicenseType)) parameters.Add("cd14", model.LicenseType);
                        if (!string.IsNullOrWhiteSpace(model.BuildVersion))
                        {
                            parameters.Add("aiid", model.BuildVersion);
                            parameters.Add("cd18", model.BuildVersion);
                        }

                        // Screen hits ignore any event fields passed in.
                        if (isEvent)
                        {
                            if (!string.IsNullOrWhiteSpace(ec)) parameters.Add("ec", ec.ToTitleCase());
                            if (!string.IsNullOrWhiteSpace(ea)) parameters.Add("ea", ea.ToTitleCase());
                            if (!string.IsNullOrWhiteSpace(el)) parameters.Add("el", el.ToTitleCase());
                            if (!string.IsNullOrWhiteSpace(ev)) parameters.Add("ev", ev.ToTitleCase());
                        }

                        var result = parameters.Aggregate("", (curr, next) => string.Format("{0}&{1}={2}", curr, next.Key, Uri.EscapeDataString(next.Value)))
                        .TrimStart('&')
                            .TrimEnd('&');
                        // Escaped values contain no spaces, so only spaces in keys are changed.
                        result = string.IsNullOrWhiteSpace(result) ? string.Empty : result.Replace(" ", "%20");
                        if (Constants.AppSettingsConfig.debugLogging)
                        {
                            Helper.WriteLog((isEvent ? "Event " : "Screen ") + "Viewmodel - " + result, "IPMGACallout");
                        }

                        var request = (HttpWebRequest)WebRequest.Create(Constants.GAConfig.EndUri + "/collect");

                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        request.KeepAlive = false;
                        request.ContentLength = Encoding.UTF8.GetByteCount(result);

                        // Write the post body data
                        using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                        {
                            writer.Write(result);
                        }

                        // Send Request
                        try
                        {
                            var response = (HttpWebResponse)request.GetResponse();
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                // A non-200 success status is reported only when debug logging is
                                // on. Otherwise the response is closed without any record.
                                if (Constants.AppSettingsConfig.debugLogging) throw new HttpException((int)response.StatusCode, "Google Analytics tracking did not return OK 200");
                            }
                            response.Close();
                        }
                        catch (Exception webex)
                        {
                            Helper.WriteLogEntries(webex, "ScreenviewCallout - WebResponse");
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "IPMEventAction - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "IPMEventAction");
            }
        }

    }
}
