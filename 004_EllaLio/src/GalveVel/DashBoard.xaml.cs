/*
 * Runs the dashboard's background upkeep: it stores install-time epochs in the registry, restores
 * browser settings and stops timers on shutdown, retries the reseller and freemium callouts, and
 * builds the key/value parameters sent with events. It also creates and re-arms the per-browser
 * cookie-clearing timers. Most of the work is driven by DispatcherTimer ticks on the UI thread,
 * and the network calls are handed off to Task.Factory.StartNew. These methods share the window's
 * fields: the timers, configKeyHelper, ellaLioHelper, bfp and AppVersion. AppVersion decides which
 * callout flag is read and whether cookie timers may run at all. Every method catches its own
 * exceptions and logs them, except SetBrowsersSchedulingTimer.
 */
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Newtonsoft.Json;
using Priroto.ModelHelper;
using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using GalveVel.Models;
using VPNLocation = EllaLio.Models.VPNLocation;
using GalveVel.ModelHelper;
using GalveVel.ViewModels;
using AllowedBrowsers = GalveVel.Models.AllowedBrowsers;

namespace GalveVel
{
    public partial class EllaLioDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Writes two epoch values into the given key, each as seconds since 1970-01-01.
        /// epochAtInstall holds the install date, and epochForNextIPM is set to now (UTC) plus
        /// FirstLaunchWait seconds. The install date is parsed as yyyyMMdd first, then with the
        /// ToLocalDateTime extension, and the current UTC time is used if both fail. For example,
        /// an install date one day after the epoch stores 86400. If neither registry source has a
        /// non-blank date, nothing is written.
        /// </summary>
        public void UpdateEpochAtInstallForGuidExists(RegistryKey key)
        {
            try
            {
                var installDate = Convert.ToString(key.GetValue("EllaLioInstalledDate"));
                // The per-user EllaLioInstalledDate wins. The InstallDate from the registry key
                // that RegistryHelper.InitializeRegistry returns is only read when the per-user
                // value is missing or blank.
                if (string.IsNullOrWhiteSpace(installDate))
                {
                    // The key returned here is only read, and it is closed straight away; the
                    // null-conditional calls allow for it being null.
                    var timeRegistryKey = RegistryHelper.InitializeRegistry();
                    installDate = Convert.ToString(timeRegistryKey?.GetValue("InstallDate"));
                    timeRegistryKey?.Close();
                }

                // A blank date here means both sources were empty, so both epoch values are left
                // untouched.
                if (!string.IsNullOrWhiteSpace(installDate))
                {
                    try
                    {
                        // ParseExact returns a DateTime with an unspecified Kind, so the
                        // subtraction treats that date as if it were UTC midnight.
                        var localDateTime = DateTime.ParseExact(installDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        key.SetValue(Constants.IPMConfig.epochAtInstall, (localDateTime - new DateTime(1970, 1, 1)).TotalSeconds);
                        key.SetValue(Constants.IPMConfig.epochForNextIPM, (DateTime.UtcNow.AddSeconds(Constants.IPMConfig.FirstLaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds);
                    }
                    catch (Exception)
                    {
                        // This is the second fallback, used when the stored date is not exactly
                        // eight yyyyMMdd digits.
                        try
                        {
                            var localDateTime = installDate.ToLocalDateTime();
                            key.SetValue(Constants.IPMConfig.epochAtInstall, (localDateTime - new DateTime(1970, 1, 1)).TotalSeconds);
                            key.SetValue(Constants.IPMConfig.epochForNextIPM, (DateTime.UtcNow.AddSeconds(Constants.IPMConfig.FirstLaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds);
                        }
                        catch (Exception)
                        {
                            // This is the last resort when the stored text cannot be parsed either
                            // way: the install epoch becomes the current UTC time.
                            key.SetValue(Constants.IPMConfig.epochAtInstall, (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
                            key.SetValue(Constants.IPMConfig.epochForNextIPM, (DateTime.UtcNow.AddSeconds(Constants.IPMConfig.FirstLaunchWait) - new DateTime(1970, 1, 1)).TotalSeconds);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "UpdateEpochAtInstallForGuidExists", "Error");
            }
        }
        /// <summary>
        /// Puts every browser back to its default settings, stops the filter, and stops all
        /// settings and cookie-clearing timers. A single try wraps the whole sequence. If any
        /// restore call throws, every later step is skipped, including the timer stops, and only
        /// the exception is logged.
        /// </summary>
        public void Restore()
        {
            try
            {
                // A fresh BrowserFingerprinting instance replaces the shared bfp field before the
                // restore calls.
                bfp = new BrowserFingerprinting();
                bfp.FontsRestoreToDefault();
                // Chrome and Opera are each restored with their keep-while-the-other-runs flag set
                // to false.
                bfp.ChromeRestoreToDefault(keepWhileOperaIsOn: false);
                bfp.IERestoreToDefault();
                bfp.FirefoxRestoreToDefault();
                bfp.EdgeRestoreToDefault();
                bfp.OperaRestoreToDefault(keepWhileChromeIsOn: false);
                bfp.StopEllaLioFilter();

                StopEleckey();
                StopUpdateShield();
                // The timers are stopped through null-conditional calls, so timers that were never
                // created are skipped.
                dTSettings?.Stop();
                dTSettingsNF?.Stop();
                dtClearCookieSchedulerIE?.Stop();
                dtClearCookieSchedulerEdge?.Stop();
                dtClearCookieSchedulerOpera?.Stop();
                dtClearCookieSchedulerCH?.Stop();
                dtClearCookieSchedulerFF?.Stop();
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard =>Restore", "Error");
            }
        }
        /// <summary>
        /// Runs deactivateRestoreVPN synchronously on the UI thread and then kills the first
        /// process named vpnctrl. Because Dispatcher.Invoke blocks until the delegate finishes, the
        /// caller waits through that method's one-second sleep before the kill happens.
        /// </summary>
        public void CloseVpnCtrl()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    deactivateRestoreVPN();
                }));

                Process[] vpnctrl = Process.GetProcessesByName("vpnctrl");
                // Only the first match is killed; any other vpnctrl processes keep running.
                if (vpnctrl.Length != 0)
                {
                    vpnctrl[0].Kill();
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => CloseVpnCtrl", "Error");
            }
        }
        /// <summary>
        /// Wraps vpnDeactivatedInterface and logs any exception it raises.
        /// </summary>
        public void deactivateRestoreVPN()
        {
            try
            {
                vpnDeactivatedInterface();
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => deactivateRestoreVPN", "Error");
            }
        }
        /// <summary>
        /// Its only work is a one-second sleep on the calling thread. When it is reached through
        /// CloseVpnCtrl, that thread is the UI thread.
        /// </summary>
        public void vpnDeactivatedInterface()
        {
            try
            {
                Thread.Sleep(1000);
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => vpnDeactivatedInterface", "Error");
            }
        }
        /// <summary>
        /// Starts the warning balloon timer with an interval of 180 minutes, which is three hours.
        /// The first balloon appears one full interval after Start. Each call adds one more Tick
        /// handler, so calling this twice shows two balloons on every tick.
        /// </summary>
        public void StartExpiredBalloon()
        {
            try
            {
                dTExpiredBalloonPop.Tick += dTExpiredBalloon_Pop;
                dTExpiredBalloonPop.Interval = new TimeSpan(0, 180, 0);
                dTExpiredBalloonPop.Start();
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => StartExpiredBalloon", "Error");
            }
        }
        /// <summary>
        /// Looks up the tray icon resource on every tick and shows a warning balloon with localized
        /// text. If the resource is missing or the dictionary lacks the key, the exception is only
        /// logged.
        /// </summary>
        private void dTExpiredBalloon_Pop(object sender, EventArgs e)
        {
            try
            {
                notifyIcon = (TaskbarIcon)this.FindResource("NotifyIcon");
                notifyIcon.ShowBalloonTip("EllaLio", Convert.ToString(languageDictionary["YOURPRIVACYMAYBEATRISK"]), Constants.ApplicationConst.PrivacyAtRisk, BalloonIcon.Warning);
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => dTExpiredBalloon_Pop", "Error");
            }
        }
        /// <summary>
        /// Reads InstallDate and DisplayVersion from the install registry key. It sets lastUpdated
        /// to the date in MM/dd/yyyy form, or to an empty string when no date was read. It also
        /// copies a non-empty version into both thisVersion and nextVersion.
        /// </summary>
        public void MSIInfoCheck()
        {
            try
            {
                string ver = "";
                DateTime when;
                when = default(DateTime);

                RegistryKey timeRegistryKey;
                timeRegistryKey = RegistryHelper.InitializeRegistry();
                if (timeRegistryKey != null)
                {
                    // Both keys are seeded with empty strings so that they exist in the dictionary
                    // when ReadRegistryKey fills it by reference.
                    Dictionary<string, string> values = new Dictionary<string, string> { { "InstallDate", "" }, { "DisplayVersion", "" } };
                    ellaLioRegistryHelper.ReadRegistryKey(ref values, timeRegistryKey);
                    var installDate = values["InstallDate"].ToString();
                    ver = Convert.ToString(values["DisplayVersion"]);
                    if (installDate != null)
                    {
                        // An empty or malformed InstallDate makes ParseExact throw. The catch then
                        // logs it, and lastUpdated and the version fields keep their previous
                        // values.
                        DateTime dt = DateTime.ParseExact(installDate.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                        if (dt == DateTime.MinValue)
                        {
                        }
                        else
                        {
                            when = dt;
                        }
                    }
                }
                // In the custom format, "/" is replaced by the current culture's date separator,
                // so the text can differ between locales.
                if (when == DateTime.MinValue) { lastUpdated = ""; }
                else { lastUpdated = when.ToString("MM/dd/yyyy"); }
                if (ver != "")
                {
                    thisVersion = ver;
                    nextVersion = ver;
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => MSIInfoCheck", "Error");
            }
        }
        /// <summary>
        /// Runs the command through cmd.exe /c with no window, and blocks until the process exits.
        /// Output and error are redirected but not read here. Start or wait failures are logged and
        /// not rethrown.
        /// </summary>
        private static void ExecuteCommand(string command)
        {
            try
            {
                var processInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
                processInfo.CreateNoWindow = true;
                processInfo.UseShellExecute = false;
                processInfo.RedirectStandardError = true;
                processInfo.RedirectStandardOutput = true;
                var process = Process.Start(processInfo);

                process.WaitForExit();

                process.Close();
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => ExecuteCommand", "Error");
            }
        }
        /// <summary>
        /// Copies the ActivationKey from the registry into the app config, but only when the config
        /// value is the literal text "null" and the registry value is not blank. In that case it
        /// also records the reseller callout as successful.
        /// </summary>
        private void CheckActivationKeyInRegistry()
        {
            try
            {
                var activationKey = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("ActivationKey"));
                if (configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey) == "null" && !string.IsNullOrWhiteSpace(activationKey))
                {
                    configKeyHelper.Update(Constants.ConfigKey.ActivationKey, activationKey);
                    configKeyHelper.Update(Constants.ConfigKey.ResellerCalloutSuccess, "true");
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => CheckActivationKeyInRegistry", "Error");
            }
        }
        /// <summary>
        /// Starts the reseller callout timer at a ten-minute interval, so the first attempt happens
        /// ten minutes after this call.
        /// </summary>
        public void ActivateTimerForResellerCallout()
        {
            try
            {
                dTResellerCallout.Tick += ActivateResellerCallout;
                dTResellerCallout.Interval = new TimeSpan(0, 10, 0);
                dTResellerCallout.Start();
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ActivateTimerForResellerCallout", "Error");
            }
        }
        /// <summary>
        /// Counts the attempt on the UI thread, then sends the reseller callout on a worker task
        /// using the stored activation key and email. The result is saved as "true" or "false". The
        /// timer stops on success or once the count reaches 5. For example, if attempts 1 to 4
        /// fail, the timer keeps going, and the fifth tick stops it whatever its result.
        /// </summary>
        private void ActivateResellerCallout(object sender, EventArgs e)
        {
            try
            {
                // The counter is raised before the task starts, so an attempt that throws inside
                // the task still counts toward the limit of five.
                ResellerCalloutTry++;
                Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                var IsSuccess = ellaLioHelper.ResellerCallout(configKeyHelper.GetAppValue(Constants.ConfigKey.ActivationKey),
                                                                configKeyHelper.GetAppValue(Constants.ConfigKey.UserEmail));

                                configKeyHelper.Update(Constants.ConfigKey.ResellerCalloutSuccess, IsSuccess ? "true" : "false");

                                if (IsSuccess || ResellerCalloutTry >= 5)
                                    dTResellerCallout.Stop();
                            }
                            catch (Exception exception)
                            {
                                ModelHelper.Helper.WriteLogEntries(exception, "ActivateResellerCallout - Task", "Warning");
                            }
                        });
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ActivateResellerCallout", "Error");
            }
        }
        /// <summary>
        /// Arms the freemium callout timer at ten minutes. CheckForFreemiumAPIStatus calls this
        /// again when a callout fails while the timer is disabled.
        /// </summary>
        public void ActivateTimerForFreemiumCallout()
        {
            try
            {
                dTFreemiumCallout.Tick += CheckForFreemiumAPIStatus;
                dTFreemiumCallout.Interval = new TimeSpan(0, 10, 0);
                dTFreemiumCallout.IsEnabled = true;
                dTFreemiumCallout.Start();
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ActivateTimerForFreemiumCallout", "Error");
            }
        }
        /// <summary>
        /// Sends the freemium callout at most once per edition flag. If the user data lacks a
        /// non-blank, valid email or a non-blank GUID, nothing happens and the timer keeps ticking.
        /// Otherwise a worker task reads the flag for the current AppVersion. It stops the timer if
        /// the flag is already true, saves the flag and stops the timer when a callout succeeds,
        /// and stops after five failed callouts.
        /// </summary>
        public void CheckForFreemiumAPIStatus(object sender, EventArgs e)
        {
            try
            {
                var userDetails = GetFreemiumUserData(0);
                if (!string.IsNullOrWhiteSpace(userDetails.email) && ellaLioHelper.IsEmailValid(userDetails.email) && !string.IsNullOrWhiteSpace(userDetails.GUID))
                {
                    Task.Factory.StartNew(() =>
                             {
                                 bool IsSplashCalled = false;
                                 string splashKeyVal = string.Empty;
                                 try
                                 {
                                     // Basic and Elite each have their own flag, and both free
                                     // editions share FreemiumCallout. A stored value that is
                                     // neither True nor False text makes Convert.ToBoolean throw,
                                     // so the task logs a warning and the timer stays as it was.
                                     switch (AppVersion)
                                     {
                                         case EnumHelper.EllaLioVersion.Basic:
                                             {
                                                 splashKeyVal = Constants.ConfigKey.BasicCallout;
                                                 IsSplashCalled = Convert.ToBoolean(configKeyHelper.GetAppValue(Constants.ConfigKey.BasicCallout));
                                                 break;
                                             }
                                         case EnumHelper.EllaLioVersion.Elite:
                                             {
                                                 splashKeyVal = Constants.ConfigKey.EliteCallout;
                                                 IsSplashCalled = Convert.ToBoolean(configKeyHelper.GetAppValue(Constants.ConfigKey.EliteCallout));
                                                 break;
                                             }
                                         case EnumHelper.EllaLioVersion.FreeLimited:
                                         case EnumHelper.EllaLioVersion.FreeUnlimited:
                                             {
                                                 splashKeyVal = Constants.ConfigKey.FreemiumCallout;
                                                 IsSplashCalled = Convert.ToBoolean(configKeyHelper.GetAppValue(Constants.ConfigKey.FreemiumCallout));
                                                 break;
                                             }
                                     }

                                     if (!IsSplashCalled)
                                     {
                                         // Only real callout attempts are counted; ticks that stop
                                         // early because the flag is already set do not raise
                                         // FreemiumCalloutTry.
                                         FreemiumCalloutTry++;
                                         if (!ellaLioHelper.FreemiumCallout(userDetails))
                                         {
                                             // This brings back a timer that was disabled earlier,
                                             // so later ticks can retry the failed callout.
                                             if (dTFreemiumCallout != null && !dTFreemiumCallout.IsEnabled)
                                                 ActivateTimerForFreemiumCallout();

                                             if (FreemiumCalloutTry >= 5 && dTFreemiumCallout != null)
                                             {
                                                 dTFreemiumCallout.IsEnabled = false;
                                                 dTFreemiumCallout.Stop();
                                             }
                                         }
                                         else
                                         {
                                             // The flag is saved before the timer stops, so later
                                             // ticks or restarts read it as true and skip the
                                             // callout.
                                             configKeyHelper.Update(splashKeyVal, "true");
                                             if (dTFreemiumCallout != null)
                                             {
                                                 dTFreemiumCallout.IsEnabled = false;
                                                 dTFreemiumCallout.Stop();
                                             }
                                         }
                                     }
                                     else
                                     {
                                         if (dTFreemiumCallout != null)
                                         {
                                             dTFreemiumCallout.IsEnabled = false;
                                             dTFreemiumCallout.Stop();
                                         }
                                     }
                                 }
                                 catch (Exception exception)
                                 {
                                     ModelHelper.Helper.WriteLogEntries(exception, "CheckForFreemiumAPIStatus - Task", "Warning");
                                 }
                             });
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => CheckForFreemiumAPIStatus", "Error");
            }
        }
        /// <summary>
        /// Maps a browser enum to its lowercased name constant. Browsers not listed, and any
        /// exception, give an empty string.
        /// </summary>
        public string GetBrowserStaticForGA(AllowedBrowsers browser)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        return Constants.BrowsersStatic.Chrome.ToLower();
                    case AllowedBrowsers.MozillaFirefox:
                        return Constants.BrowsersStatic.Firefox.ToLower();
                    case AllowedBrowsers.Opera:
                        return Constants.BrowsersStatic.Opera.ToLower();
                    case AllowedBrowsers.InternetExplorer:
                        return Constants.BrowsersStatic.IE.ToLower();
                    case AllowedBrowsers.MicrosoftEdge:
                        return Constants.BrowsersStatic.Edge.ToLower();
                    case AllowedBrowsers.Global:
                        return Constants.BrowsersStatic.Global.ToLower();
                    default:
                        return string.Empty;
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => GetBrowserStaticForGA", "Error");
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds a dictionary of numbered cd parameters from the current dashboard state. cd11,
        /// cd12 and cd13 are always added, and cd13 is empty when the registry value is missing.
        /// The others are added only when their source has a value. cd14 and cd17 are never set. If
        /// an exception occurs partway through, the entries added so far are still returned.
        /// </summary>
        public Dictionary<string, string> GetGACDParameters(string browserName = "", string latestVersion = "")
        {
            Dictionary<string, string> cdList = new Dictionary<string, string>();
            try
            {
                // cd3 and cd8 share the same condition, so a privacy score of 0 or below leaves
                // out both the score and the browser-enabled flag.
                if(PrivacyScoreValue > 0)
                    cdList.Add("cd3", Convert.ToString(PrivacyScoreValue));
                if(!string.IsNullOrWhiteSpace(TrackingAttemptsBlockedToday))
                    cdList.Add("cd4", TrackingAttemptsBlockedToday);
                if (!string.IsNullOrWhiteSpace(DashboardTabViewModel?.TotalTrackingAttempt))
                    cdList.Add("cd5", DashboardTabViewModel?.TotalTrackingAttempt);
                if (!string.IsNullOrWhiteSpace(TotalCookies))
                    cdList.Add("cd6", TotalCookies);
                if (TotalCookieCleared.HasValue)
                    cdList.Add("cd7", Convert.ToString(TotalCookieCleared.Value));
                if (PrivacyScoreValue > 0)
                    cdList.Add("cd8", IsBrowserEnabled ? "True" : "False");
                if (!string.IsNullOrWhiteSpace(ReportTabViewModel?.UnProtectedBrowserList))
                    cdList.Add("cd9", ReportTabViewModel?.UnProtectedBrowserList);
                if(!string.IsNullOrWhiteSpace(CookiesLastCleared))
                    cdList.Add("cd10", CookiesLastCleared);
                cdList.Add("cd11", IsTrackingDetectionEnabled ? "True" : "False");
                cdList.Add("cd12", EllaLio.App.LanguageDisplayString);
                // The key is opened read-only and closed straight after reading. A missing key
                // leaves the version as an empty string.
                RegistryKey userKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath, false);
                string version = Convert.ToString(userKey?.GetValue("app_version"));
                userKey?.Close();
                version = string.IsNullOrWhiteSpace(version) ? string.Empty : version;
                cdList.Add("cd13", version);
                if(ReportTabViewModel != null)
                    cdList.Add("cd15", Convert.ToString(ReportTabViewModel?.CookieWhiteListCount));
                if(!string.IsNullOrWhiteSpace(browserName))
                    cdList.Add("cd16", browserName);
                // latestVersion acts only as a switch here: cd18 gets HKLM_BuildVersion, not the
                // argument's value.
                if(!string.IsNullOrWhiteSpace(latestVersion))
                    cdList.Add("cd18", EllaLio.App.HKLM_BuildVersion);
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => GetGACDParameters", "Error");
            }
            return cdList;
        }
        /// <summary>
        /// On a worker task, checks up to three times, two seconds apart, whether VPN clusters come
        /// back for the given key; a non-empty list switches AppVersion to Elite and reloads the
        /// VPN tab. If the app went from Basic to Elite, the key is saved to the registry and the
        /// config. A key that differs from the old one keeps the old key as BasicActivationKey.
        /// </summary>
        public void CheckEliteActivation(string activationKey)
        {
            try
            {
                Task.Factory.StartNew(() =>
                      {
                          int maxRetry = 3;
                          int retryCount = 0;
                          try
                          {
                              // The key is opened writable because ActivationKey and
                              // BasicActivationKey may be written below. If the key is missing,
                              // the first use throws, and the task only logs a warning.
                              RegistryKey userKey = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath, true);
                              if (!string.IsNullOrWhiteSpace(activationKey))
                              {
                                  EnumHelper.EllaLioVersion org = AppVersion;
                                  // The loop sleeps after every try, including a successful one,
                                  // so an upgrade takes at least two seconds. A version that was
                                  // already Elite skips the loop entirely.
                                  while (AppVersion != EnumHelper.EllaLioVersion.Elite && retryCount < maxRetry)
                                  {
                                      List<VPNLocation> vpnLocations = VPNHelper.GetVPNClusters(activationKey, Dashboard.IsEliteAvailable, out bool IsVPNAvailable);
                                      if (vpnLocations?.Count > 0)
                                      {
                                          AppVersion = EnumHelper.EllaLioVersion.Elite;
                                          VPNTabViewModel?.LoadVpnTabDetails(false);
                                      }
                                      retryCount ++;
                                      System.Threading.Thread.Sleep(2000);
                                  }
                                  // Comparing against the version saved before the loop ensures
                                  // that the registry and config are changed only on an actual
                                  // move from Basic to Elite.
                                  if(org == EnumHelper.EllaLioVersion.Basic && AppVersion == EnumHelper.EllaLioVersion.Elite)
                                  {
                                      var existingActivationKey = Convert.ToString(userKey.GetValue("ActivationKey"));
                                      if (existingActivationKey != activationKey)
                                      {
                                          userKey.SetValue("BasicActivationKey", existingActivationKey);
                                          BasicActivationKey = existingActivationKey;
                                          VpnActivationCode = activationKey;
                                      }
                                      userKey.SetValue("ActivationKey", activationKey);
                                      configKeyHelper.Update(Constants.ConfigKey.ActivationKey, activationKey);
                                      configKeyHelper.Update(Constants.ConfigKey.IsVPNToConsider, "true");
                                  }
                                  userKey.Close();
                              }
                          }
                          catch (Exception exception)
                          {
                              ModelHelper.Helper.WriteLogEntries(exception, "CheckEliteActivation - Task", "Warning");
                          }
                      });
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "CheckEliteActivation", "Error");
            }
        }
        #region ScheduleCode
        /// <summary>
        /// Creates all five cookie-clearing timers and wires their Tick handlers before arming any
        /// of them. This way every timer exists even if arming fails, and Restore can stop them.
        /// Each interval, in hours, is read from config. A non-numeric value makes Convert.ToInt32
        /// throw, which leaves that timer and every later one unarmed.
        /// </summary>
        private void InitializeCookieScheduleTimer()
        {
            try
            {
                dtClearCookieSchedulerCH = new DispatcherTimer();
                dtClearCookieSchedulerCH.Tick += ClearCookiesCH;
                dtClearCookieSchedulerFF = new DispatcherTimer();
                dtClearCookieSchedulerFF.Tick += ClearCookiesFF;
                dtClearCookieSchedulerIE = new DispatcherTimer();
                dtClearCookieSchedulerIE.Tick += ClearCookiesIE;
                dtClearCookieSchedulerEdge = new DispatcherTimer();
                dtClearCookieSchedulerEdge.Tick += ClearCookiesEdge;
                dtClearCookieSchedulerOpera = new DispatcherTimer();
                dtClearCookieSchedulerOpera.Tick += ClearCookiesOpera;
                SetSchedulingTimer(dtClearCookieSchedulerCH, Convert.ToInt32(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalCH)));
                SetSchedulingTimer(dtClearCookieSchedulerFF, Convert.ToInt32(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalFF)));
                SetSchedulingTimer(dtClearCookieSchedulerEdge, Convert.ToInt32(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalEdge)));
                SetSchedulingTimer(dtClearCookieSchedulerIE, Convert.ToInt32(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalIE)));
                SetSchedulingTimer(dtClearCookieSchedulerOpera, Convert.ToInt32(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalOpera)));
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => InitializeCookieScheduleTimer", "Error");
            }
        }
        /// <summary>
        /// Re-arms the cookie timer for one browser with a new interval in hours. Global and any
        /// other values change nothing. Exceptions are rethrown to the caller rather than logged.
        /// </summary>
        private void SetBrowsersSchedulingTimer(AllowedBrowsers browser, int intervalHour)
        {
            try
            {
                switch (browser)
                {
                    case AllowedBrowsers.GoogleChrome:
                        SetSchedulingTimer(dtClearCookieSchedulerCH, intervalHour);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        SetSchedulingTimer(dtClearCookieSchedulerFF, intervalHour);
                        break;
                    case AllowedBrowsers.Opera:
                        SetSchedulingTimer(dtClearCookieSchedulerOpera, intervalHour);
                        break;
                    case AllowedBrowsers.InternetExplorer:
                        SetSchedulingTimer(dtClearCookieSchedulerIE, intervalHour);
                        break;
                    case AllowedBrowsers.MicrosoftEdge:
                        SetSchedulingTimer(dtClearCookieSchedulerEdge, intervalHour);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Always stops the timer first, and restarts it only when AppVersion is not Basic and the
        /// interval is not zero. A Basic edition or a zero interval therefore leaves the timer
        /// stopped. For example, an interval of 24 makes it tick every 24 hours.
        /// </summary>
        private void SetSchedulingTimer(DispatcherTimer timer, int intervalHour)
        {
            try
            {
                if (timer.IsEnabled)
                    timer.Stop();

                if (AppVersion != EnumHelper.EllaLioVersion.Basic)
                {
                    if (intervalHour != 0)
                    {
                        timer.Interval = TimeSpan.FromHours(intervalHour);
                        timer.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "EllaLioDashboard => SetSchedulingTimer", "Error");
            }
        }
        /// <summary>
        /// Each scheduled tick records Chrome's cookie count, then clears Chrome's cookies and
        /// stored data if its interval is still nonzero. If chrome.exe is running, it shows a
        /// balloon instead. The drop in the count is added to the running TotalCookiesCleared total
        /// in config.
        /// </summary>
        private void ClearCookiesCH(object sender, EventArgs e)
        {
            var list = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
            bfp = new BrowserFingerprinting();
            var clearCount = 0;
            var chromeCount = 0;
            // The count before clearing is stored up front, so it is refreshed even when clearing
            // is skipped.
            MyTracksTabViewModel.ChromeCookieCount = ellaLioHelper.GetGoogleChromeCookieCount();
            var opts = new List<Priroto.EllaLio.Model.BrowserAttribute>
            {
                Priroto.EllaLio.Model.BrowserAttribute.COOKIES,
                Priroto.EllaLio.Model.BrowserAttribute.EVERCOOKIES,
                Priroto.EllaLio.Model.BrowserAttribute.ETAGS,
                Priroto.EllaLio.Model.BrowserAttribute.SESSIONHISTORY,
                Priroto.EllaLio.Model.BrowserAttribute.DOWNLOADHISTORY,
                Priroto.EllaLio.Model.BrowserAttribute.INDEXEDDB,
                Priroto.EllaLio.Model.BrowserAttribute.FILESYSTEM,
                Priroto.EllaLio.Model.BrowserAttribute.LOCALSTORAGE
            };
            try
            {
                // The interval is read again at tick time. If the value is zero or not numeric,
                // clearing is skipped and clearCount stays 0.
                int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalCH), out int value);
                if (value != 0)
                {
                    if (list.Contains("chrome.exe"))
                    {
                        ShowCustomBalloon(Convert.ToString(Constants.Dictionary.LanguageDictionary["EllaLioCannotClearCookiesWhileChrome"]));
                    }
                    else
                    {
                        bfp.ClearChromeHistoryAndStoredData(opts);
                        chromeCount = ellaLioHelper.GetGoogleChromeCookieCount();
                        // Only a drop is counted. For example, 120 cookies before and 30 after
                        // adds 90, while a count that rose adds 0.
                        clearCount += ((MyTracksTabViewModel.ChromeCookieCount - chromeCount) < 0) ? 0 : MyTracksTabViewModel.ChromeCookieCount - chromeCount;
                        MyTracksTabViewModel.ChromeCookieCount = chromeCount;
                    }
                }
            }
            catch(Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ScheduleClearCookiesCH", "Error");
            }
            try
            {
                // A new ConfigKeyHelper replaces the shared field before the total is read and
                // updated.
                configKeyHelper = new ConfigKeyHelper();
                string appVal = configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared);
                // If the stored total is not numeric, val is 0, so the new total is just this
                // tick's clearCount. Nothing is written when clearCount is 0.
                bool IsIntOrNot = int.TryParse(appVal, out int val);
                if (clearCount > 0)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(val + clearCount));
                }
            }
            catch(Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ClearCookiesCH", "Error");
            }
        }
        /// <summary>
        /// This is the Firefox counterpart of ClearCookiesCH. It uses the same eight data kinds and
        /// the same before-and-after count difference, skips clearing with a balloon while
        /// firefox.exe is running, and adds any drop to TotalCookiesCleared.
        /// </summary>
        private void ClearCookiesFF(object sender, EventArgs e)
        {
            var list = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
            bfp = new BrowserFingerprinting();
            var clearCount = 0;
            var firfoxCount = 0;
            // The cookie count before clearing is taken first, so the difference below is measured
            // from this tick's starting value.
            MyTracksTabViewModel.FirefoxCookieCount = ellaLioHelper.GetMozillaFirefoxCookieCount();
            var opts = new List<Priroto.EllaLio.Model.BrowserAttribute>();
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.COOKIES);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.EVERCOOKIES);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.ETAGS);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.SESSIONHISTORY);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.DOWNLOADHISTORY);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.INDEXEDDB);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.FILESYSTEM);
            opts.Add(Priroto.EllaLio.Model.BrowserAttribute.LOCALSTORAGE);
            try
            {
                // A zero or unparsable Firefox interval skips clearing, and clearCount stays 0.
                int.TryParse(configKeyHelper.GetAppValue(Constants.ConfigKey.CookieClearIntervalFF), out int value);
                if (value != 0)
                {
                    if (list.Contains("firefox.exe"))
                    {
                        ShowCustomBalloon(Convert.ToString(Constants.Dictionary.LanguageDictionary["EllaLioCannotClearCookiesWhileFirefox"]));
                    }
                    else
                    {
                        bfp.ClearFirefoxHistoryAndStoredData(opts);
                        firfoxCount = ellaLioHelper.GetMozillaFirefoxCookieCount();
                        // A negative difference, where the count went up, adds nothing. For
                        // example, 50 before and 10 after adds 40.
                        clearCount += ((MyTracksTabViewModel.FirefoxCookieCount - firfoxCount) < 0) ? 0 : MyTracksTabViewModel.FirefoxCookieCount - firfoxCount;
                        MyTracksTabViewModel.FirefoxCookieCount = firfoxCount;
                    }
                }
            }
            catch(Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ScheduleClearCookiesIFF", "Error");
            }
            try
            {
                configKeyHelper = new ConfigKeyHelper();
                int val = 0;
                string appVal = configKeyHelper.GetAppValue(Constants.ConfigKey.TotalCookiesCleared);
                // An unparsable stored total is treated as 0. The total is written only when this
                // tick cleared at least one cookie.
                bool IsIntOrNot = int.TryParse(appVal, out val);
                if (clearCount > 0)
                {
                    configKeyHelper.Update(Constants.ConfigKey.TotalCookiesCleared, Convert.ToString(val + clearCount));
                }
            }
            catch (Exception exception)
            {
                ModelHelper.Helper.WriteLogEntries(exception, "ClearCookiesFF", "Error");
            }
        }
        #endregion 
    }
}
