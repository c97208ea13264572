/*
 * Static helpers used by the app for time, tracker statistics, date formatting and two server
 * callouts. Tracker sources from the current month are reduced to a two-label domain, grouped and
 * ranked to give the most frequent sites. The time left before a tracking ID change is derived
 * from two config values and the current epoch time. ResellerCallout posts the activation key and
 * email once and records in config whether the server answered with status 200.
 * InstallEllaLioAPICallout_V2 runs on a background task and posts an event with licence, score and
 * system details. Failed or offline events are kept in the HKCU value V2APIPending as
 * "event-licence-epoch~" entries so they can be sent again with their original time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Linq;
using System.Threading.Tasks;
using PrivacyCore.Helper;
using PrivacyCore;
using System.Net;
using Newtonsoft.Json;
using PrivacyCore.Models.Constants;
using PrivacyCore.Models.Enum;

namespace EllaLio.AppHelper
{
    public static class AppHelper
    {
        /// <summary>
        /// Return the current epoch time
        /// </summary>
        /// <returns></returns>
        public static double CurrentEpochTime()
        {
            // Seconds since 1970-01-01, including a fractional part; DateTime.UtcNow is used so
            // the result does not shift with the local time zone.
            return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        /// <summary>
        /// Returns up to five anonymous objects with TrackingCount and SiteName for this month's
        /// trackers, or null if anything outside the per-item handling throws.
        /// </summary>
        public static object GetTopFiveTrackingWebsites()
        {
            try
            {
                DateTime currentDate = DateTime.Now;
                DateTime firstDayOfCurrentMonth = new DateTime(currentDate.Year, currentDate.Month, 1);
                // The look-back window runs from local midnight on the first of the month to now;
                // on the 3rd at 12:00 that is 2 days and 12 hours, so 3600 minutes.
                var minutesDifferenceToday = (int)(currentDate - firstDayOfCurrentMonth).TotalMinutes;
                var trackingData = PrivacyCore.PrivacyCore.Instance.TrackingHelper.GetTrackersMinutesBefore(minutesDifferenceToday);

                // index is only used as the label count in the fallback path below.
                int index = 0;
                List<string> items = new List<string>();
                foreach (var item in trackingData)
                {
                    try
                    {
                        string source = item?.Source;
                        source = source.ToLower().Contains("http") || source.Contains("https") ? source : "http://" + source;
                        Uri label = new Uri(source);
                        // The result of GetDomain.GetDomainFromUrl replaces Source on the item
                        // itself.
                        item.Source = GetDomain.GetDomainFromUrl(label);
                    }
                    catch (Exception ex)
                    {
                        // When the Uri path fails, the domain is cut out of the text by hand
                        // below.
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex);
                        item.Source = string.IsNullOrEmpty(item?.Source) ? string.Empty : item?.Source?.ToLower();
                        item.Source = item?.Source?.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                        item.Source = item?.Source?.IndexOf("/") > 0 ? item?.Source?.Substring(0, item.Source.IndexOf("/")) : item?.Source;
                        item.Source = item?.Source?.IndexOf("?") > 0 ? item?.Source?.Substring(0, item.Source.IndexOf("?")) : item?.Source;
                        if (item?.Source?.Split('.')?.Length > 1)
                        {
                            index = Convert.ToInt32(item.Source.Split('.')?.Length);
                            var arrDomain = item.Source.Split('.');
                            item.Source = arrDomain[index - 2] + "." + arrDomain[index - 1];
                        }
                    }
                    // Each tracker record adds one entry, so the group count below is the number
                    // of tracking records per site.
                    items?.Add(item.Source);
                }
                // Sites are ordered by count descending, and equal counts are ordered by name, so
                // the chosen five do not depend on record order.
                return items?.GroupBy(site => site).Select(group => new { TrackingCount = group.Count(), SiteName = group.Key })?.OrderByDescending(o => o.TrackingCount)?.ThenBy(o => o.SiteName)?.Take(5)?.AsEnumerable();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Seconds until the next tracking ID change, from the epoch stored when the ID last
        /// changed plus the configured interval in minutes.
        /// </summary>
        public static int GetTimeLeftToChangeTrackingId()
        {
            try
            {
                // TryParse failures leave 0, so a missing or unreadable value counts as epoch 0 or
                // a 0-minute interval instead of throwing.
                double.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.EpochAtTimerTrackingIDChangedAt), out double DateNow);
                int.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.NextTrackingIDChangeIn), out int MinuteToAdd);
                // Example: changed 600 seconds ago with a 30-minute interval gives 1800 - 600 =
                // 1200; the result turns negative once the change is overdue, and Convert.ToInt32
                // rounds the fractional seconds.
                var Result = Convert.ToInt32((DateNow + (MinuteToAdd * 60)) - CurrentEpochTime());
                return Result;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);

                // Thirty minutes, in seconds, is returned when reading or converting fails.
                return 1800;
            }
        }


        /// <summary>
        /// Turns an 8-character yyyyMMdd date into epoch text through LocalToEpoch; strings longer
        /// than 8 are taken as already formatted and returned untouched.
        /// </summary>
        public static string GetFormattedDate(string date)
        {
            if (date?.Length > 8)
            {
                return date;
            }

            var firstBreachDate = "";

            DateTime? _date = null;

            try
            {
                if (!string.IsNullOrEmpty(date))
                {
                    // Parsing is exact and culture-invariant, so "20190315" parses, while shorter
                    // strings, separators or invalid days throw and end in the catch with an empty
                    // result.
                    var dateTemp = DateTime.ParseExact(date, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                    if (dateTemp != DateTime.MinValue)
                        _date = dateTemp;
                }

                // Null, empty or unparsable input yields "" rather than an error.
                firstBreachDate = (_date == null || _date == DateTime.MinValue) ? "" : _date.LocalToEpoch().String();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            return firstBreachDate;
        }


        /// <summary>
        /// Sends the activation key and email once, synchronously, and stores "True" or "False"
        /// under ResellerCalloutSuccess in config whatever the outcome.
        /// </summary>
        public static void ResellerCallout(string activationKey, string email)
        {
            bool isDataSend = false;
            try
            {
                if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection())
                {
                    isDataSend = false;
                }

                // The base URL comes from the ResellerApiBaseUrl app setting when it is set and
                // non-blank, otherwise from the built-in default, with "/api/v1/app" appended.
                string url = (System.Configuration.ConfigurationManager.AppSettings["ResellerApiBaseUrl"] is string setting && !string.IsNullOrWhiteSpace(setting) ? setting : "https://reseller.example") + "/api/v1/app";
                string postParams = "ActivationKey=" + activationKey + "&Email=" + email;
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    var response = client.UploadString(url, postParams);

                    // The response is read as JSON and counts as delivered only when its status
                    // field equals 200; a reply that is not JSON throws and leaves the flag false.
                    dynamic res = JsonConvert.DeserializeObject(response);
                    isDataSend = (res.status == 200);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            // This sits after the try, so a failed send still records False.
            PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.ResellerCalloutSuccess, string.Format("{0}", isDataSend));
        }

        /// <summary>
        /// Queues the work on a background task and returns at once, so callers get no result.
        /// Passing epochTime sends it as datetime and, on success, removes the matching queued
        /// entry; with isPending true, failures add no new entry.
        /// </summary>
        public static void InstallEllaLioAPICallout_V2(string eventType, string _licenseState = null, double? epochTime = null, bool isPending = false)
        {

            _ = Task.Factory.StartNew(() =>
            {
                // The licence state comes from the argument or, when that is blank, from the HKCU
                // LicenseType value; "Standard" is reported as "Basic".
                string liceneceState = string.IsNullOrWhiteSpace(_licenseState) ? Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.LicenseType)) : _licenseState.Trim();
                liceneceState = liceneceState == "Standard" ? "Basic" : liceneceState;
                // The pending queue is read once at the start and rewritten in full on each save.
                string transctionIDs = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("V2APIPending"));
                try
                {
                    // When offline, a new event is appended with the current epoch and the task
                    // ends; an event being resent is left in the queue unchanged.
                    if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection())
                    {
                        if (!isPending)
                        {
                            transctionIDs += string.Format("{0}-{1}-{2}~", eventType, liceneceState, CurrentEpochTime());
                            PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2APIPending", transctionIDs);
                        }
                        return;
                    }
                    bool isInvalidReference = false;

                    try
                    {
                        string email = string.Empty;
                        // Every event except "install" needs a valid email, looked up in the
                        // registry first and then in config.
                        if (eventType != "install")
                        {
                            email = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("UserEmail"));
                            if (string.IsNullOrWhiteSpace(email) || !PrivacyCore.PrivacyCore.Instance.CommonHelper.EmailValid(email))
                                email = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue("UserEmail");
                            if (string.IsNullOrWhiteSpace(email) || !PrivacyCore.PrivacyCore.Instance.CommonHelper.EmailValid(email))
                            {
                                // With no valid email nothing is sent or queued; only an error is
                                // logged below.
                                isInvalidReference = true;
                            }
                            else
                            {
                                //Adding Escap sequence since some special chars like & are not allowed
                                email = email.ToEscapeDataString();
                            }
                        }

                        if (!isInvalidReference)
                        {
                            string guid = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("GUID")).ToEscapeDataString();

                            // A licence state equal to Constants.None, in any letter case, is
                            // reported as Basic.
                            if (!string.IsNullOrWhiteSpace(liceneceState) && liceneceState.ToLower() == Constants.None.ToLower())
                                liceneceState = License.Basic.String();

                            liceneceState = liceneceState.ToEscapeDataString();
                            string app_version = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("app_version")).ToEscapeDataString();
                            //Native Score
                            string privacyScore = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("PrivacyScore")).ToEscapeDataString();
                            //0 always
                            string fpChangesLeft = "0";

                            // The cookie count is read live from PrivacySDK rather than from a
                            // stored registry value.
                            string cookiesLeftToClear = PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.GetCookieCount().TotalCookies.String();

                            //Native score for tracking attemps blocked
                            string trackingAttemptsBlocked = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("TrackingAttemptsBlocked")).ToEscapeDataString();

                            //Native score for total cookies 
                            string totalCookies = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("TotalCookies")).ToEscapeDataString();

                            bool.TryParse(Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("IsFreemiumAvailable")), out bool isFreemiumAvailable);
                            bool.TryParse(Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("IsEliteAvailable")), out bool isEliteAvailable);

                            string isFreemium = isFreemiumAvailable ? "1" : "0";
                            string isElite = isEliteAvailable ? "1" : "0";

                            //for system build information
                            string ActivationKey = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("ActivationKey")).ToEscapeDataString();
                            ActivationKey = string.IsNullOrWhiteSpace(ActivationKey) ? string.Empty : ActivationKey;
                            string displayVersion = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("DisplayVersion").String().ToEscapeDataString();
                            // Uses the two-letter ISO language name of the current culture.
                            string languageThreeLetterCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToEscapeDataString();
                            string osInfo = PrivacyCore.PrivacyCore.Instance.CommonHelper.GetOSInfo().ToEscapeDataString();

                            string postParams = string.Empty;

                            // The ActivationKey field is added only when the stored key is
                            // non-blank and not the text "null"; otherwise the body is identical.
                            if (string.IsNullOrWhiteSpace(ActivationKey) || string.IsNullOrEmpty(ActivationKey) || ActivationKey == "null")
                            {
                                postParams = "GUID=" + guid + "&LicenseState=" + liceneceState + "&app_version=" + app_version + "&email=" + email + "&toast=-1&privacyScore=" + privacyScore + "&fpChangesLeft=" + fpChangesLeft + "&cookiesLeftToClear=" + cookiesLeftToClear + "&trackingAttemptsBlocked=" + trackingAttemptsBlocked + "&totalCookies=" + totalCookies + "&build_version=" + displayVersion + "&is_freemium=" + isFreemium + "&is_elite=" + isElite + "&installed_language=" + languageThreeLetterCode + "&operating_system=" + osInfo + "&EventType=" + eventType;
                            }
                            else
                            {
                                postParams = "GUID=" + guid + "&LicenseState=" + liceneceState + "&app_version=" + app_version + "&email=" + email + "&toast=-1&privacyScore=" + privacyScore + "&fpChangesLeft=" + fpChangesLeft + "&cookiesLeftToClear=" + cookiesLeftToClear + "&trackingAttemptsBlocked=" + trackingAttemptsBlocked + "&totalCookies=" + totalCookies + "&build_version=" + displayVersion + "&is_freemium=" + isFreemium + "&is_elite=" + isElite + "&installed_language=" + languageThreeLetterCode + "&operating_system=" + osInfo + "&EventType=" + eventType + "&ActivationKey=" + ActivationKey;
                            }

                            if (epochTime != null)
                            {
                                postParams += string.Format("&datetime={0}", epochTime);
                            }

                            string resp = "";
                            using (WebClient client = new WebClient())
                            {
                                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                                resp = client.UploadString((System.Configuration.ConfigurationManager.AppSettings["ResellerApiBaseUrl"] is string setting && !string.IsNullOrWhiteSpace(setting) ? setting : "https://reseller.example") + "/api/v2/freemium", postParams);

                                // Success means a body of "success" or "200", ignoring case and
                                // surrounding whitespace.
                                if (resp?.ToLower().Trim() == "success" || resp?.ToLower().Trim() == "200")
                                {

                                    if (epochTime != null)
                                    {
                                        // The queue key is rebuilt from the three parts as queued (the
                                        // licence state as passed in, not as sent), so the sent entry
                                        // is removed. This relies on epochTime formatting as it did then.
                                        string key = string.Format("{0}-{1}-{2}~", eventType, _licenseState, epochTime);
                                        // Replace removes every copy of the entry; if none
                                        // matches, the queue is saved unchanged.
                                        transctionIDs = transctionIDs.Replace(key, "");
                                        transctionIDs = string.IsNullOrWhiteSpace(transctionIDs) ? string.Empty : transctionIDs.Trim();
                                        PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2APIPending", transctionIDs);
                                    }

                                }
                                else if (!isPending)
                                {
                                    // Any other reply queues a fresh entry stamped with the
                                    // current time, unless this call was a resend.
                                    transctionIDs += string.Format("{0}-{1}-{2}~", eventType, liceneceState, CurrentEpochTime());
                                    PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2APIPending", transctionIDs);
                                }
                            }
                        }

                        if (isInvalidReference)
                        {
                            PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(new Exception("Invalid data found"), "invalid_reference -> InstallEllaLioAPICallout_V2");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while building or sending are logged and queued in the same way
                        // as a failed reply.
                        PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex, "InstallEllaLioAPICallout_V2");
                        if (!isPending)
                        {
                            transctionIDs += string.Format("{0}-{1}-{2}~", eventType, liceneceState, CurrentEpochTime());
                            PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2APIPending", transctionIDs);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch only logs; nothing is queued from here.
                    PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex, "InstallEllaLioAPICallout_V2 - Task", "Warning");
                }
            });

        }
    }
}
