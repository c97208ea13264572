using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using Newtonsoft.Json;
using PrivacyCore.Helper;
using EllaLio.CefHelper;
using EllaLio.Models;

namespace EllaLio.AppHelper
{
    /// <summary>
    /// In-product messages of the trial: a timer asks the IPM server when the next message is due,
    /// and a "showipm" answer opens a TrialIPMNotification with the message's HTML. The due time
    /// and the last-shown time are kept in HKCU, as Index seeds them at install.
    /// </summary>
    public class TrialIPMHelper
    {
        private readonly Index MainForm;

        private readonly CefAsyncCommonObject CefCommon;

        private readonly DispatcherTimer ipmTimer = new DispatcherTimer();

        /// <summary>
        /// Failed calls in a row; past AppConstants.IPMConfig.MaxTryOnException the timer stops.
        /// </summary>
        private static int ExceptionTry = 0;

        public TrialIPMHelper(Index mainForm, CefAsyncCommonObject cefCommon)
        {
            try
            {
                MainForm = mainForm;
                CefCommon = cefCommon;
                ipmTimer.Tick += IpmExecute;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "TrialIPMHelper");
            }
        }

        /// <summary>
        /// Seconds to wait up to the epoch stored in HKCU under epochName (epochForNextIPM for the
        /// next IPM call), or AfterWait when that time is missing, unparsable or already past.
        /// </summary>
        internal static double GetSecondsUntil(string epochName)
        {
            double currentEpoch = AppHelper.CurrentEpochTime();
            double.TryParse(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(epochName).String(), out double expectedIPMEventTime);
            return expectedIPMEventTime <= currentEpoch ? AppConstants.IPMConfig.AfterWait : expectedIPMEventTime - currentEpoch;
        }

        /// <summary>
        /// Sets the timer to the due time stored in the registry, so a message dismissed or missed
        /// earlier does not keep an old schedule.
        /// </summary>
        public void SyncIPMTimer()
        {
            try
            {
                UpdateTimer(GetSecondsUntil(AppConstants.IPMConfig.epochForNextIPM));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "SyncIPMTimer");
            }
        }

        /// <summary>
        /// Posts the install's state to the IPM server off the UI thread; a "showipm" answer stores
        /// the next due time, resyncs the timer and shows the message. Any other answer or failure
        /// counts as a failure and retries after ExceptionWait.
        /// </summary>
        private void IpmExecute(object sender, EventArgs e)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Offline: no reschedule, the timer ticks again at its interval.
                        if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection())
                        {
                            return;
                        }

                        var registry = PrivacyCore.PrivacyCore.Instance.RegistryHelper;
                        var jsonData = new Dictionary<string, string>
                        {
                            { "TimeOfLastIPM", registry.GetHKCUKeyValue(AppConstants.IPMConfig.epochAtLastIPM).String() },
                            { "guid", registry.GetHKCUKeyValue("GUID").String() },
                            { "app_version", registry.GetHKCUKeyValue("app_version").String() },
                            { "ActivationKey", registry.GetHKCUKeyValue("ActivationKey").String() },
                            { "LicenseType", registry.GetHKCUKeyValue("LicenseType").String() },
                            { "TotalCookies", registry.GetHKCUKeyValue("TotalCookies").String() },
                            { "PrivacyScore", registry.GetHKCUKeyValue("PrivacyScore").String() },
                            { "TrackingAttemptsBlocked", registry.GetHKCUKeyValue("TrackingAttemptsBlocked").String() }
                        };

                        bool.TryParse(registry.GetHKCUKeyValue("IsFreemiumAvailable").String(), out bool isFreemiumAvailable);
                        jsonData.Add("IsFreemiumAvailable", isFreemiumAvailable.ToString());
                        bool.TryParse(registry.GetHKCUKeyValue("IsEliteAvailable").String(), out bool isEliteAvailable);
                        jsonData.Add("IsEliteAvailable", isEliteAvailable.ToString());
                        int.TryParse(registry.GetHKCUKeyValue(AppConstants.IPMConfig.freemiumIPMSeen).String(), out int freemiumIPMSeen);
                        jsonData.Add("FreemiumIPMsSeen", freemiumIPMSeen.ToString());

                        double currentEpoch = AppHelper.CurrentEpochTime();
                        double.TryParse(registry.GetHKCUKeyValue(AppConstants.IPMConfig.epochAtInstall).String(), out double epochAtInstall);
                        jsonData.Add("epochSinceInstall", Convert.ToInt32(currentEpoch - epochAtInstall).ToString());
                        jsonData.Add("build_version", registry.GetHKLMKeyValue("DisplayVersion").String());
                        int.TryParse(registry.GetHKLMKeyValue("InstallerLanguage").String(), out int installerLanguage);
                        jsonData.Add("Language", installerLanguage.ToString());

                        string postdata = string.Join("&", jsonData.Select(pair => pair.Key + "=" + Uri.EscapeDataString(pair.Value ?? string.Empty)));

                        var request = (HttpWebRequest)WebRequest.Create(AppConstants.IPMConfig.EndUri);
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        request.KeepAlive = false;
                        request.ContentLength = Encoding.UTF8.GetByteCount(postdata);
                        using (var writer = new StreamWriter(request.GetRequestStream()))
                        {
                            writer.Write(postdata);
                        }

                        string response;
                        using (var httpResponse = (HttpWebResponse)request.GetResponse())
                        using (var reader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            response = reader.ReadToEnd();
                        }

                        IPMResponse ipmResponse = string.IsNullOrWhiteSpace(response) ? null : JsonConvert.DeserializeObject<IPMResponse>(response);

                        if (ipmResponse?.Action?.ToLower() == "showipm")
                        {
                            ExceptionTry = 0;
                            double now = AppHelper.CurrentEpochTime();
                            // The due time is written first: SyncIPMTimer reads it back.
                            registry.SaveHKCUKeyValue(AppConstants.IPMConfig.epochForNextIPM, now + ipmResponse.secondsUntilNextIPM);
                            registry.SaveHKCUKeyValue(AppConstants.IPMConfig.epochAtLastIPM, now);
                            MainForm.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SyncIPMTimer();
                                ShowIPMNotification(ipmResponse);
                            }));
                        }
                        else
                        {
                            RetryLater();
                        }
                    }
                    catch (Exception ex)
                    {
                        RetryLater();
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, "IpmExecute - Task");
                    }
                });
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "IpmExecute");
            }
        }

        /// <summary>
        /// Opens the message window; it stays hidden until its page reports its size.
        /// </summary>
        private void ShowIPMNotification(IPMResponse ipmResponse)
        {
            try
            {
                var notification = new TrialIPMNotification(MainForm, this, CefCommon, ipmResponse);
                notification.Show();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "ShowIPMNotification");
            }
        }

        private void RetryLater()
        {
            ExceptionTry++;
            MainForm.Dispatcher.BeginInvoke(new Action(() => UpdateTimer(AppConstants.IPMConfig.ExceptionWait)));
        }

        /// <summary>
        /// Restarts the timer with the given wait while failures stay within MaxTryOnException;
        /// past that it stops until the next start.
        /// </summary>
        private void UpdateTimer(double seconds)
        {
            try
            {
                ipmTimer.Stop();
                if (ExceptionTry <= AppConstants.IPMConfig.MaxTryOnException)
                {
                    ipmTimer.Interval = TimeSpan.FromSeconds(seconds);
                    ipmTimer.Start();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "UpdateTimer");
            }
        }
    }
}
