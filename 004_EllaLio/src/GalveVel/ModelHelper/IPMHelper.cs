/*
 * Runs a timer-driven in-product message cycle. On each tick of a DispatcherTimer, IpmExecute
 * reads install, license and usage values from a shared per-user registry key and posts them as a
 * form-encoded request to a configured endpoint, then reads back a JSON action. When the action is
 * "showipm" it stores the next and last message times in the registry, reschedules the timer
 * through SyncIPMTimer, and shows the HTML message as a tray balloon on the dashboard's
 * dispatcher. Every other outcome raises the shared static failure count and reschedules with a
 * fixed wait through UpdateTimer, which stops the timer once that count passes a configured
 * maximum. Epoch values are seconds since 1970-01-01 UTC.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using GalveVel.CustomControl;
using GalveVel.Models;
using EllaLio.Models;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Construction only wires the tick handler; the timer first runs when UpdateTimer sets an
    /// interval and starts it, which happens through SyncIPMTimer or through the outcomes of
    /// IpmExecute.
    /// </summary>
    public class IPMHelper
    {

        public IPMHelper()
        {
            try
            {
                ipmTimer = new DispatcherTimer();
                ipmTimer.Tick += IpmExecute;
                // The key is opened only if no earlier code has set the shared field, so every
                // instance reuses one handle. It is opened writable because IpmExecute later calls
                // SetValue on it. If the subkey does not exist, OpenSubKey returns null and the
                // field stays null.
                if (Constants.EllaLioRegistryKey.TimenVersion == null)
                {
                    Constants.EllaLioRegistryKey.TimenVersion =  Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so construction itself never throws.
                Helper.WriteLogEntries(ex, "IPMHelper", "Error");
            }
        }

        private DispatcherTimer ipmTimer;

        /// <summary>
        /// Static, so every instance shares it. It counts rounds that failed or returned no
        /// message. Only a "showipm" response resets it to zero, and UpdateTimer compares it with
        /// MaxTryOnException.
        /// </summary>
        public static int ExceptionTry = 0;
        /// <summary>
        /// Function to handle IPM Event handler, calls IPM Callout, update timer and show IPM.
        /// </summary>
        public void IpmExecute(object sender, EventArgs e)
        {

            try
            {
                // The network work runs on a thread-pool task so it does not block the dispatcher
                // thread that raised the tick. The outer catch only sees failures in starting the
                // task; failures inside the task are handled by the inner catches.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // With no connection the round ends without touching ExceptionTry or the
                        // interval. A DispatcherTimer keeps ticking until stopped, so the next
                        // attempt comes after the same interval.
                        if (Helper.CheckForInternetConnection() == false)
                            return;

                        // This is a separate key, used only for the build version and installer
                        // language; when it is null those two fields are left out of the post.
                        RegistryKey buildVersionRegistryKey = RegistryHelper.InitializeRegistry();

                        Dictionary<string, string> jsonData = new Dictionary<string, string>();

                        //
                        //------------------- Demographics
                        //
                        jsonData.Add("TimeOfLastIPM", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(Constants.IPMConfig.epochAtLastIPM)));
                        jsonData.Add("guid", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("GUID")));
                        jsonData.Add("app_version", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("app_version")));
                        jsonData.Add("ActivationKey", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("ActivationKey")));
                        jsonData.Add("LicenseType", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("LicenseType")));
                        //
                        //-------------------- Comparison
                        //
                        jsonData.Add("TotalCookies", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("TotalCookies")));
                        jsonData.Add("PrivacyScore", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("PrivacyScore")));
                        jsonData.Add("TrackingAttemptsBlocked", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("TrackingAttemptsBlocked")));

                        // The flag is parsed rather than copied, so a missing or malformed
                        // registry value is sent as "False", because TryParse sets the out value
                        // to false on failure.
                        bool IsFreemiumAvailable_bool = false;
                        bool.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("IsFreemiumAvailable")), out IsFreemiumAvailable_bool);
                        jsonData.Add("IsFreemiumAvailable", IsFreemiumAvailable_bool.ToString());

                        bool isEliteAvailable = false;
                        bool.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("IsEliteAvailable")), out isEliteAvailable);
                        jsonData.Add("IsEliteAvailable", isEliteAvailable.ToString());

                        //
                        //-------------------- Frequency
                        //
                        int FreemiumIPMSeen_Int = 0;
                        // A missing or non-numeric count is sent as "0", because TryParse sets the
                        // out value to 0 on failure.
                        int.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(Constants.IPMConfig.freemiumIPMSeen)), out FreemiumIPMSeen_Int);
                        jsonData.Add("FreemiumIPMsSeen", FreemiumIPMSeen_Int.ToString());

                        jsonData.Add("InstallDate", Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue("EllaLioInstalledDate")));

                        double currentEpoch = GetCurrentEpochTime();
                        double EpochAtInstall = 0;
                        double.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(Constants.IPMConfig.epochAtInstall)), out EpochAtInstall);
                        // The value is converted to Int32, which rounds to the nearest second:
                        // with now 1000000.6 and install 999000 the field is "1001". If the
                        // install value is missing, EpochAtInstall stays 0 and the whole current
                        // epoch is sent.
                        jsonData.Add("epochSinceInstall", Convert.ToInt32(currentEpoch - EpochAtInstall).ToString());

                        if (buildVersionRegistryKey != null)
                        {
                            jsonData.Add("build_version", Convert.ToString(buildVersionRegistryKey.GetValue("DisplayVersion")));
                            int InstallerLanguage = 1033;
                            int.TryParse(Convert.ToString(buildVersionRegistryKey.GetValue("InstallerLanguage")), out InstallerLanguage);
                            jsonData.Add("Language", InstallerLanguage.ToString());

                        }

                        // Pairs are joined as key=value with '&', and each value is
                        // percent-escaped: guid "a b" and Language 1033 give
                        // "guid=a%20b&Language=1033". The empty seed leaves a leading '&', which
                        // is trimmed. A missing registry value becomes an empty string through
                        // Convert.ToString.
                        String postdata = jsonData.Aggregate("", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value))).TrimStart('&').TrimEnd('&');
                        if (Constants.AppSettingsConfig.debugLogging)
                        {
                            // The debug copy leaves out the ActivationKey pair; the request body
                            // still contains it.
                            String loggedPostdata = jsonData.Where(next => next.Key != "ActivationKey").Aggregate("", (data, next) => string.Format("{0}&{1}={2}", data, next.Key, Uri.EscapeDataString(next.Value))).TrimStart('&').TrimEnd('&');
                            Helper.WriteLog("Viewmodel - " + loggedPostdata, "IpmExecute");
                        }

                        // Creating WebRequest
                        var request = (HttpWebRequest)WebRequest.Create(Constants.IPMConfig.EndUri);
                        // Set Method to post
                        request.Method = "POST";
                        // Setting Header values
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        request.KeepAlive = false;
                        // Setting Post data
                        request.ContentLength = Encoding.UTF8.GetByteCount(postdata);

                        // Streaming the request
                        using (var writer = new StreamWriter(request.GetRequestStream()))
                        {
                            // Values are percent-escaped and keys are ASCII, so the UTF-8 byte
                            // count set as ContentLength equals the written length. Disposing the
                            // writer closes the request stream, which must happen before
                            // GetResponse. Failures while connecting or writing reach the
                            // task-level catch, which only logs them.
                            writer.Write(postdata);
                        }
                        try
                        {
                            // Reading the response
                            string response = string.Empty;
                            // GetResponse throws a WebException for error statuses, and that
                            // exception lands in the catch below; the status check here covers any
                            // other status than 200.
                            using (var httpResponse = (HttpWebResponse)request.GetResponse())
                            {
                                if (httpResponse.StatusCode != HttpStatusCode.OK)
                                {
                                    ExceptionTry++;
                                    UpdateTimer(Constants.IPMConfig.ExceptionWait);
                                    // The throw goes to the catch below, which counts and
                                    // reschedules again, so a non-200 status raises ExceptionTry
                                    // by 2.
                                    throw new HttpException((int)httpResponse.StatusCode, "IPM API did not return OK 200");
                                }
                                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                                {
                                    response = streamReader.ReadToEnd();
                                    if (Constants.AppSettingsConfig.debugLogging)
                                    {
                                        Helper.WriteLog(response, "EventActionCallout");
                                    }
                                    streamReader.Close();
                                }
                                httpResponse.Close();
                            };
                            IPMResponse ipmResponse = null;
                            try
                            {
                                // An empty body leaves ipmResponse null, and a null response falls
                                // to the default branch.
                                if (!String.IsNullOrWhiteSpace(response))
                                    ipmResponse = JsonConvert.DeserializeObject<IPMResponse>(response);
                            }
                            catch (Exception exeJson)
                            {
                                // A parse failure is counted here and, with ipmResponse still
                                // null, counted again in the default branch, so it adds 2.
                                ExceptionTry++;
                                UpdateTimer(Constants.IPMConfig.ExceptionWait);
                                if (Constants.AppSettingsConfig.debugLogging)
                                    Helper.WriteLogEntries(exeJson, "JSON Parse IPMExecute", "Error");
                            }

                            // Checking for Action
                            switch (ipmResponse?.Action ?.ToLower())
                            {
                                // We will display IPM
                                case "showipm":
                                    {
                                        // Resetting Exceptions so that we will try for continous as call as serive works fine
                                        ExceptionTry = 0;
                                        double _currentEpochTime = GetCurrentEpochTime();
                                        // For example, with now at 5000 and secondsUntilNextIPM at
                                        // 3600, 8600 is stored as the next due time. Both values
                                        // must be written before SyncIPMTimer, because it reads
                                        // the due time back from the registry.
                                        Constants.EllaLioRegistryKey.TimenVersion.SetValue(Constants.IPMConfig.epochForNextIPM, _currentEpochTime + ipmResponse.secondsUntilNextIPM);
                                        Constants.EllaLioRegistryKey.TimenVersion.SetValue(Constants.IPMConfig.epochAtLastIPM, _currentEpochTime);
                                        // Will Sync timer after writing EpochTime in Registry
                                        SyncIPMTimer();
                                        // Show IPM
                                        ShowIPMNotification(ipmResponse);
                                    }
                                    break;

                                // No IPM comming for now
                                default:
                                    // Any action other than "showipm", matched case-insensitively
                                    // through ToLower, counts as a miss. That includes a null
                                    // response or a missing Action, and the retry comes after
                                    // ExceptionWait.
                                    ExceptionTry++;
                                    UpdateTimer(Constants.IPMConfig.ExceptionWait);
                                    break;
                            }
                        }
                        catch (Exception exe)
                        {
                            // This catch receives WebExceptions from GetResponse, the non-200
                            // HttpException, and errors while writing to the registry or showing
                            // the balloon.
                            ExceptionTry++;
                            UpdateTimer(Constants.IPMConfig.ExceptionWait);
                            Helper.WriteLogEntries(exe, "EventActionCallout - WebResponse", "Error");
                        }
                    }
                    catch (Exception exe)
                    {
                        // Errors outside the inner try are logged as warnings without
                        // rescheduling, so the timer keeps its previous interval.
                        Helper.WriteLogEntries(exe, "IpmExecute - Task", "Warning");
                    }
                });
            }
            catch (Exception exe)
            {
                ExceptionTry++;
                UpdateTimer(Constants.IPMConfig.ExceptionWait);
                Helper.WriteLogEntries(exe, "IpmExecute", "Error");
            }
        }

        /// <summary>
        /// Functiont to display an IPM for specific time duration in specific place in UI.
        /// </summary>
        public void ShowIPMNotification(IPMResponse ipmResponse)
        {
            try
            {
                // Invoke runs synchronously on the dashboard's dispatcher thread, where WPF
                // controls must be created, so the calling task waits until the balloon has been
                // shown.
                EllaLioDashboard.CustDispatcher.Invoke(new Action(() =>
                {
                    Hardcodet.Wpf.TaskbarNotification.BalloonPosition balloonPosition = new Hardcodet.Wpf.TaskbarNotification.BalloonPosition();
                    // Location must match a BalloonPosition member name. When it is null or does
                    // not match, TryParse leaves the enum's default value.
                    Enum.TryParse(ipmResponse.Location, out balloonPosition);
                    // Lifetime is given in seconds and turned into milliseconds, so 15 becomes
                    // 15000. A null Lifetime and a zero Lifetime both select -1.
                    int displayIPMTime = ipmResponse.Lifetime.HasValue && ipmResponse.Lifetime.Value != 0 ? ipmResponse.Lifetime.Value * 1000 : -1; //For Infinite timespan use -1, default value
                    IPMNotification window = new IPMNotification(ipmResponse.HTML, ipmResponse);
                    EllaLioDashboard.notifyIcon.ShowCustomBalloon(window, PopupAnimation.Slide, displayIPMTime, balloonPosition);
                }));
            }
            catch (Exception exe)
            {
                Helper.WriteLogEntries(exe, "ShowIPMNotification", "Error");
            }
        }

        /// <summary>
        /// This Method Sync timer will checker local timer against IPMConfig.epochForNextIPM saved in the registry and make sure that timer take effect.
        /// in Certain situations when use choose to dismiss IPM, timere still keep on going because IPM is modal and we do not let user to swith intended usage without dismissing it.
        /// This Method will correct the timer to take effect for future IPMs comming.
        /// </summary>
        public void SyncIPMTimer()
        {
            try
            {
                double _currentEpochTime = GetCurrentEpochTime();
                double expectedIPMEventTime;
                // When the value is missing, TryParse yields 0, which is never later than now, so
                // the AfterWait branch is taken.
                double.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(Constants.IPMConfig.epochForNextIPM)), out expectedIPMEventTime);

                if (expectedIPMEventTime <= _currentEpochTime)
                {
                    UpdateTimer(Constants.IPMConfig.AfterWait);
                }
                else
                {
                    // For example, with the due time at 8600 and now at 5000, the timer fires in
                    // 3600 seconds.
                    UpdateTimer(expectedIPMEventTime - _currentEpochTime);
                }
            }
            catch (Exception exe)
            {
                Helper.WriteLogEntries(exe, "SyncIPMTimer", "Error");
            }
        }
        /// <summary>
        /// This restarts the countdown with a new interval while ExceptionTry is at or below the
        /// maximum. With a maximum of 3, counts 0 to 3 restart the timer and 4 stops it. Only a
        /// "showipm" round, which needs a tick, resets the count, so once stopped the timer stays
        /// stopped within this class.
        /// </summary>
        private void UpdateTimer(double seconds)
        {
            try
            {
                if (ExceptionTry <= Constants.IPMConfig.MaxTryOnException)
                {
                    // Stopping before setting Interval and starting again makes the new interval
                    // count from this moment.
                    if (ipmTimer.IsEnabled)
                        ipmTimer.Stop();
                    ipmTimer.Interval = TimeSpan.FromSeconds(seconds);
                    ipmTimer.Start();
                }
                else
                {
                    ipmTimer.Stop();
                }

            }
            catch (Exception exe)
            {
                Helper.WriteLogEntries(exe, "UpdateTimer", "Error");
            }
        }
        /// <summary>
        /// This Method returns epoch time for specific moemnt of timer data
        /// </summary>
        public double GetCurrentEpochTime()
        {
            try
            {
                // Subtracting the 1970 date gives seconds since the Unix epoch as a double,
                // fractional part included.
                TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
                return t.TotalSeconds;
            }
            catch (Exception exe)
            {
                Helper.WriteLogEntries(exe, "IPMHelper => GetCurrentEpochTime", "Error");
                // The fallback returns only the seconds field of the current UTC time, a value
                // from 0 to 59.
                return DateTime.UtcNow.Second;
            }
        }
    }
}
