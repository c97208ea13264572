/*
 * Partial dashboard window code that runs timer-driven cleanup of cookies and other stored site
 * data for Opera, Edge and Internet Explorer, and handles settings actions, tracking-attempt
 * reminders, analytics events, start-at-boot registration, the filter on/off toggle, the update
 * check and tab navigation. The three cookie handlers share one flow: they store a baseline count
 * on MyTracksTabViewModel, skip clearing while the browser process runs, clear, recount, and add
 * any positive difference to the TotalCookiesCleared config total. dTTrackingAttempt must be
 * created by InitializaTrackingAttemptTimer before TrackingAttemptFrequencyChanged schedules it.
 * Several methods do their work on Task.Factory threads and return to the UI through Dispatcher.
 */
using Priroto.ModelHelper;
using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using Priroto.EllaLio.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalveVel.ModelHelper;
using GalveVel.Models;
using Upd;
using static GalveVel.ModelHelper.Constants;

namespace GalveVel
{
    public partial class EllaLioDashboard : Window, INotifyPropertyChanged
    {
        #region "CLEAR COOKIES BY TIMER - BROWSER SPECIFIC"
        /// <summary>
        /// Event handler with timer-tick signature; when the configured Opera interval is zero it
        /// stops dtClearCookieSchedulerOpera instead of clearing, and otherwise clears Opera data
        /// unless Opera is running.
        /// </summary>
        private void ClearCookiesOpera(object sender, EventArgs e)
        {
            // The running-process set is taken before any clearing; the Contains check below only
            // matches an entry that equals the bare executable name.
            HashSet<string> processFilePaths = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
            // Replaces the shared bfp field, so other methods in this window that use bfp see this
            // new instance afterwards.
            bfp = new BrowserFingerprinting();

            int totalClearedCookieCount = 0;
            int currentCount = 0;

            // Baseline taken before clearing; the difference from the recount below is the number
            // of cookies removed. The view model count is refreshed even when clearing is skipped.
            MyTracksTabViewModel.OperaCookieCount = ellaLioHelper.GetOperaCookieCount();

            //list of attributes to be cleared
            List<BrowserAttribute> lstBrowserAttributes = new List<BrowserAttribute>();
            // The same eight attribute kinds are cleared for each of the three browsers.
            lstBrowserAttributes.Add(BrowserAttribute.Cookies);
            lstBrowserAttributes.Add(BrowserAttribute.IndexedDB);
            lstBrowserAttributes.Add(BrowserAttribute.LocalStorage);
            lstBrowserAttributes.Add(BrowserAttribute.FileSystem);
            lstBrowserAttributes.Add(BrowserAttribute.LowLocalStorage);
            lstBrowserAttributes.Add(BrowserAttribute.MediaLicenses);
            lstBrowserAttributes.Add(BrowserAttribute.APPCACHE);
            lstBrowserAttributes.Add(BrowserAttribute.WebSQL);

            try
            {
                int scheduleTime;
                // If the value is missing or not a number, TryParse leaves scheduleTime at 0,
                // which is treated the same as a configured zero.
                int.TryParse(configKeyHelper.GetAppValue(ConfigKey.CookieClearIntervalOpera), out scheduleTime);

                // A zero interval means scheduled clearing is off, so the timer is stopped in the
                // else branch.
                if (scheduleTime != 0)
                {
                    // While Opera runs only a balloon is shown; the counts stay as they are and
                    // the stored total is not changed.
                    if (processFilePaths.Contains("opera.exe"))
                        ShowCustomBalloon(Convert.ToString(Dictionary.LanguageDictionary["EllaLioCannotClearCookiesWhileOpera"]));
                    else
                    {
                        bfp.ClearOperaHistoryAndStoredData(lstBrowserAttributes);
                        currentCount = ellaLioHelper.GetOperaCookieCount();
                        // Adds only decreases: a baseline of 120 and a recount of 15 adds 105; if
                        // the count grew, say from 10 to 12, the negative difference is clamped to
                        // 0.
                        totalClearedCookieCount += (MyTracksTabViewModel.OperaCookieCount - currentCount) < 0 ? 0 : (MyTracksTabViewModel.OperaCookieCount - currentCount);
                        // The recount becomes the baseline for the next tick.
                        MyTracksTabViewModel.OperaCookieCount = currentCount;
                    }
                }
                else
                    if (dtClearCookieSchedulerOpera.IsEnabled) dtClearCookieSchedulerOpera.Stop();
            }
            catch (Exception ex)
            {
                // Failures here leave totalClearedCookieCount at whatever it had reached, and the
                // total update below still runs.
                ModelHelper.Helper.WriteLogEntries(ex, "ScheduleClearCookiesOpera", "Error");
            }


            try
            {
                // A new ConfigKeyHelper replaces the shared field before the stored total is read.
                configKeyHelper = new ConfigKeyHelper();
                string totalCookiesCleared = configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared);

                int totalCookies;
                // If the stored total does not parse, totalCookies is 0 and the total restarts
                // from this tick's count; a stored "300" plus 105 cleared is written back as
                // "405".
                bool valueParsed = Int32.TryParse(totalCookiesCleared, out totalCookies);

                // Nothing is written when no cookies were removed, so a skipped or failed clear
                // leaves the stored total unchanged.
                if (totalClearedCookieCount > 0)
                {
                    configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookies + totalClearedCookieCount));
                }

            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ClearCookiesOpera", "Error");
            }

        }

        /// <summary>
        /// Same flow as ClearCookiesOpera, for Edge: zero or unparsable interval stops
        /// dtClearCookieSchedulerEdge, a running MicrosoftEdge.exe only shows a balloon, otherwise
        /// data is cleared and the removed count is added to the total.
        /// </summary>
        private void ClearCookiesEdge(object sender, EventArgs e)
        {
            HashSet<string> processFilePaths = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();

            bfp = new BrowserFingerprinting();

            int totalClearedCookieCount = 0;
            int currentCount = 0;

            // Baseline Edge count stored on the view model before clearing.
            MyTracksTabViewModel.EdgeCookieCount = ellaLioHelper.GetEdgeCookieCount();

            //list of attributes to be cleared
            List<BrowserAttribute> lstBrowserAttributes = new List<BrowserAttribute>();
            lstBrowserAttributes.Add(BrowserAttribute.Cookies);
            lstBrowserAttributes.Add(BrowserAttribute.IndexedDB);
            lstBrowserAttributes.Add(BrowserAttribute.LocalStorage);
            lstBrowserAttributes.Add(BrowserAttribute.FileSystem);
            lstBrowserAttributes.Add(BrowserAttribute.LowLocalStorage);
            lstBrowserAttributes.Add(BrowserAttribute.MediaLicenses);
            lstBrowserAttributes.Add(BrowserAttribute.APPCACHE);
            lstBrowserAttributes.Add(BrowserAttribute.WebSQL);

            try
            {
                int scheduleTime;
                // Unparsable interval text leaves scheduleTime at 0 and stops the Edge timer
                // below.
                int.TryParse(configKeyHelper.GetAppValue(ConfigKey.CookieClearIntervalEdge), out scheduleTime);

                if (scheduleTime != 0)
                {
                    // Clearing is skipped while an entry equal to the bare Edge executable name is
                    // in the process set.
                    if (processFilePaths.Contains("MicrosoftEdge.exe"))
                        ShowCustomBalloon(Convert.ToString(Dictionary.LanguageDictionary["EllaLioCannotClearCookiesWhileEdge"]));
                    else
                    {
                        bfp.ClearEdgeHistoryAndStoredData(lstBrowserAttributes);
                        currentCount = ellaLioHelper.GetEdgeCookieCount();
                        // Only a drop in the count is added; a baseline of 50 and a recount of 8
                        // adds 42, a rise adds 0.
                        totalClearedCookieCount += (MyTracksTabViewModel.EdgeCookieCount - currentCount) < 0 ? 0 : (MyTracksTabViewModel.EdgeCookieCount - currentCount);
                        MyTracksTabViewModel.EdgeCookieCount = currentCount;
                    }
                }
                else
                    if (dtClearCookieSchedulerEdge.IsEnabled) dtClearCookieSchedulerEdge.Stop();
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ScheduleClearCookiesEdge", "Error");
            }

            try
            {
                // Reads and updates the shared TotalCookiesCleared total, the same key the Opera
                // and IE handlers add to.
                configKeyHelper = new ConfigKeyHelper();
                string totalCookiesCleared = configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared);

                int totalCookies;
                bool valueParsed = Int32.TryParse(totalCookiesCleared, out totalCookies);

                // The total is written only when at least one cookie was removed.
                if (totalClearedCookieCount > 0)
                {
                    configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookies + totalClearedCookieCount));
                }

            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ClearCookiesEdge", "Error");
            }

        }

        /// <summary>
        /// Same flow as ClearCookiesOpera, for Internet Explorer, stopping dtClearCookieSchedulerIE
        /// when its interval is zero or unparsable.
        /// </summary>
        private void ClearCookiesIE(object sender, EventArgs e)
        {
            HashSet<string> processFilePaths = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();

            bfp = new BrowserFingerprinting();

            int totalClearedCookieCount = 0;
            int currentCount = 0;

            // Baseline IE count stored on the view model before clearing.
            MyTracksTabViewModel.IECookieCount = ellaLioHelper.GetIECookieCount();

            //list of attributes to be cleared
            List<BrowserAttribute> lstBrowserAttributes = new List<BrowserAttribute>();
            lstBrowserAttributes.Add(BrowserAttribute.Cookies);
            lstBrowserAttributes.Add(BrowserAttribute.IndexedDB);
            lstBrowserAttributes.Add(BrowserAttribute.LocalStorage);
            lstBrowserAttributes.Add(BrowserAttribute.FileSystem);
            lstBrowserAttributes.Add(BrowserAttribute.LowLocalStorage);
            lstBrowserAttributes.Add(BrowserAttribute.MediaLicenses);
            lstBrowserAttributes.Add(BrowserAttribute.APPCACHE);
            lstBrowserAttributes.Add(BrowserAttribute.WebSQL);

            try
            {
                int scheduleTime;
                // Unparsable interval text leaves scheduleTime at 0 and stops the IE timer below.
                int.TryParse(configKeyHelper.GetAppValue(ConfigKey.CookieClearIntervalIE), out scheduleTime);

                if (scheduleTime != 0)
                {
                    if (processFilePaths.Contains("iexplore.exe")) //iexplore.exe is the process for Internet Explorer
                        ShowCustomBalloon(Convert.ToString(Dictionary.LanguageDictionary["EllaLioCannotClearCookiesWhileIE"]));
                    else
                    {
                        bfp.ClearIEHistoryAndStoredData(lstBrowserAttributes);
                        currentCount = ellaLioHelper.GetIECookieCount();
                        // Only a drop in the count is added; a rise clamps to 0.
                        totalClearedCookieCount += (MyTracksTabViewModel.IECookieCount - currentCount) < 0 ? 0 : (MyTracksTabViewModel.IECookieCount - currentCount);
                        MyTracksTabViewModel.IECookieCount = currentCount;
                    }
                }
                else
                    if (dtClearCookieSchedulerIE.IsEnabled) dtClearCookieSchedulerIE.Stop();
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ScheduleClearCookiesIE", "Error");
            }


            try
            {
                // Adds this tick's removed count to the same stored total the other two handlers
                // update.
                configKeyHelper = new ConfigKeyHelper();
                string totalCookiesCleared = configKeyHelper.GetAppValue(ConfigKey.TotalCookiesCleared);

                int totalCookies;
                bool valueParsed = Int32.TryParse(totalCookiesCleared, out totalCookies);

                // The total is written only when at least one cookie was removed.
                if (totalClearedCookieCount > 0)
                {
                    configKeyHelper.Update(ConfigKey.TotalCookiesCleared, Convert.ToString(totalCookies + totalClearedCookieCount));
                }

            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ClearCookiesIE", "Error");
            }

        }
        #endregion

        #region "DATA FILTER NOTIFICATIONS: TRACKING ATTEMPT, DATA CAPTURE, AND PRIVACY SCORE NOTIFICATIONS"
        /// <summary>
        /// Applies a tracking-notification frequency choice: the hour-based choices set
        /// dTTrackingAttempt's interval and start it, every count-based choice, Never and any other
        /// value stop it. Afterwards an analytics event is sent with the label matching the choice,
        /// except while the application is launching.
        /// </summary>
        private void TrackingAttemptFrequencyChanged(TrackingAttemptFrequency trackingAttemptInterval, string eventScreen, string eventCategory, string eventAction)
        {
            try
            {
                var selectedEventLabel = "";
                switch (trackingAttemptInterval)
                {
                    // Count-based choices do not use the timer here, so it is stopped.
                    case TrackingAttemptFrequency.EveryHundredAttempts:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_10_every_100_attempts;
                        dTTrackingAttempt?.Stop();
                        break;
                    case TrackingAttemptFrequency.EveryFiftyAttempts:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_9_every_50_attempts;
                        dTTrackingAttempt?.Stop();
                        break;
                    case TrackingAttemptFrequency.EveryThirtyAttempts:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_8_every_30_attempts;
                        dTTrackingAttempt?.Stop();
                        break;
                    case TrackingAttemptFrequency.EveryTwentyAttempts:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_7_every_20_attempts;
                        dTTrackingAttempt?.Stop();
                        break;
                    case TrackingAttemptFrequency.EveryTenAttempts:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_6_every_10_attempts;
                        dTTrackingAttempt?.Stop();
                        break;
                    case TrackingAttemptFrequency.EveryOneAttempt:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_5_every_1_attempt;
                        dTTrackingAttempt?.Stop();
                        break;
                    // Never also stops the timer; its label is the only one besides the hour
                    // choices that is not count-based.
                    case TrackingAttemptFrequency.Never:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_1_never;
                        dTTrackingAttempt?.Stop();
                        break;
                    // The interval is set on dTTrackingAttempt directly, so
                    // InitializaTrackingAttemptTimer must have run before an hour-based choice
                    // arrives.
                    case TrackingAttemptFrequency.EveryHour:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_2_every_hour;
                        dTTrackingAttempt.Interval = new TimeSpan(1, 0, 0);
                        dTTrackingAttempt?.Start();
                        break;
                    // Four-hour interval, applied before Start.
                    case TrackingAttemptFrequency.EveryFourHours:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_3_every_4_hours;
                        dTTrackingAttempt.Interval = new TimeSpan(4, 0, 0);
                        dTTrackingAttempt?.Start();
                        break;
                    // Six-hour interval, applied before Start.
                    case TrackingAttemptFrequency.EverySixHours:
                        selectedEventLabel = GAConfig.EventLabel.dropdown_4_every_6_hours;
                        dTTrackingAttempt.Interval = new TimeSpan(6, 0, 0);
                        dTTrackingAttempt?.Start();
                        break;
                    // Unlisted values stop the timer and leave the label empty.
                    default:
                        dTTrackingAttempt?.Stop();
                        break;
                }

                // No analytics event is sent while ApplicationConst.IsApplicationLaunch is set, so
                // applying a stored choice at startup is not recorded as a click.
                if (!ApplicationConst.IsApplicationLaunch)
                {
                    // During onboarding the event is always filed under onboarding013, with the
                    // label prefixed by that screen name and two underscores; after onboarding the
                    // caller's screen, category and action are used.
                    if (OnboardingStep != OnboardingSteps.Done)
                        gaHelper.EventActionCallout(GAConfig.EventScreen.onboarding013, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventScreen.onboarding013 + "__" + selectedEventLabel, string.Empty, GetGACDParameters("", ""));
                    else
                        gaHelper.EventActionCallout(eventScreen, eventCategory, eventAction, selectedEventLabel, string.Empty, GetGACDParameters("", ""));
                }
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => TrackingAttemptFrequencyChanged", "Error");
            }
        }

        /// <summary>
        /// Creates the shared dTTrackingAttempt and attaches the tick handler; it is neither
        /// started nor given an interval here, which TrackingAttemptFrequencyChanged does.
        /// </summary>
        private void InitializaTrackingAttemptTimer()
        {
            try
            {
                dTTrackingAttempt = new DispatcherTimer();
                // Calling this again creates a new timer with its own subscription; the field then
                // refers only to the new one.
                dTTrackingAttempt.Tick += new EventHandler(dTTrackingAttempt_Tick);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => StartTrackingAttemptTimer", "Error");
            }
        }

        /// <summary>
        /// On each timer tick, reads the last shown tracking activity ID from config, asks for the
        /// count of tracking activity relative to that ID, and shows a notification only when the
        /// count is positive.
        /// </summary>
        void dTTrackingAttempt_Tick(object sender, EventArgs e)
        {
            try
            {
                Dictionary<string, string> configKeyValue = new Dictionary<string, string>();
                configKeyValue.Add(ConfigKey.LastShownTrackingActivityID, "");
                configKeyValue.Add(ConfigKey.TrackingAttemptInterval, "");
                // Both keys are filled in one batch read; only the activity ID is used below.
                configKeyHelper.GetAppConfingItemValues(ref configKeyValue);

                // If the stored ID is not numeric text, Convert.ToInt32 throws and the catch below
                // logs it, so the tick shows nothing.
                int trackingAttemptCount = ellaLioEntriesHelper.GetLatestTrackingActivityCount(Convert.ToInt32(configKeyValue[ConfigKey.LastShownTrackingActivityID]));
                if (trackingAttemptCount > 0)
                {
                    ShowCustomTrackingAttemptNotification(trackingAttemptCount);
                }
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => dTTrackingAttempt_Tick", "Error");
            }
        }

        /// <summary>
        /// Computes a cutoff at the first day of the month two months back and passes it to both
        /// delete calls for monitored and scanned email records.
        /// </summary>
        public void ClearDWSDataMonthsBefore()
        {
            try
            {
                // On 15 May the date becomes 15 March and the cutoff is 1 March; in January it
                // becomes November of the previous year. Only year and month are kept, so
                // AddMonths day clamping does not affect the result.
                DateTime now = DateTime.Now.AddMonths(-2);
                DateTime firstDayMonthsBefore = new DateTime(now.Year, now.Month, 1);

                dwsEntriesHelper.DeleteRecordsOfEmailMonitored(firstDayMonthsBefore);
                dwsEntriesHelper.DeleteRecordsOfScannedEmail(firstDayMonthsBefore);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => ClearDWSDataMonthsBefore", "Error");
            }
        }
        #endregion

        /// <summary>
        /// Maps the current onboarding step to its analytics screen name; any step not listed, and
        /// any exception, gives an empty string.
        /// </summary>
        public string SetOnboardingScreenName()
        {
            try
            {
                switch (OnboardingStep)
                {
                    case OnboardingSteps.BeginSetup:
                        return GAConfig.EventScreen.onboarding012;
                    case OnboardingSteps.TrackingDetection:
                        return GAConfig.EventScreen.onboarding013;
                    case OnboardingSteps.BrowserProtection:
                        return GAConfig.EventScreen.onboarding014;
                    case OnboardingSteps.CookieClear:
                        return GAConfig.EventScreen.onboarding015;
                    case OnboardingSteps.CompleteSetup:
                        return GAConfig.EventScreen.onboarding016;
                    default:
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => SetOnboardingScreenName", "Error");
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends one analytics click event on the Settings screen with the given label; failures
        /// are only logged.
        /// </summary>
        private void UpdateGACalloutForSettingsCheckbox(string el)
        {
            try
            {
                gaHelper.EventActionCallout(GAConfig.EventScreen.Settings, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, el, string.Empty, GetGACDParameters("", ""));
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "UpdateGACalloutForSettingsCheckbox", "Error");
            }
        }

        /// <summary>
        /// Loads the settings shown in the privacy settings popup from config in one batch read and
        /// copies them into the dashboard's fields.
        /// </summary>
        private void InitializePrivacySettingPopupDetails()
        {
            try
            {
                Dictionary<string, string> configKeyValue = new Dictionary<string, string>();
                configKeyValue.Add(ConfigKey.GlobalFGChangesNetFilter, "");
                configKeyValue.Add(ConfigKey.MinimizedAtStart, "");
                configKeyValue.Add(ConfigKey.IsFingerprintNotify, "");
                configKeyValue.Add(ConfigKey.IsTrackingNotify, "");
                configKeyValue.Add(ConfigKey.StartEllaLioAtBoot, "");
                configKeyValue.Add(ConfigKey.IsVPNToConnectAtStart, "");
                // Every key must be added before this call, because the lookups below index the
                // dictionary directly.
                configKeyHelper.GetAppConfingItemValues(ref configKeyValue);

                // True only for the text "true" in any letter case; null or any other text gives
                // false without throwing.
                IsTrackingDetectionEnabled = configKeyValue[ConfigKey.GlobalFGChangesNetFilter]?.ToLower() == "true" ? true : false;
                // Convert.ToBoolean throws on text other than true or false, which skips the
                // remaining assignments and leaves those fields unchanged.
                _isMinimizedAtStart = Convert.ToBoolean(configKeyValue[ConfigKey.MinimizedAtStart]);

                _isFingerprintNotify = Convert.ToBoolean(configKeyValue[ConfigKey.IsFingerprintNotify]);
                _isTrackingNotify = Convert.ToBoolean(configKeyValue[ConfigKey.IsTrackingNotify]);

                _isStartAppAtSysteBoot = Convert.ToBoolean(configKeyValue[ConfigKey.StartEllaLioAtBoot]);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => InitializePrivacySettingPopupDetailsAndTotalEncryptedData", "Error");
            }
        }

        /// <summary>
        /// Stores the start-at-boot setting and registers or removes the startup entry on a
        /// background task; the call returns before that work finishes.
        /// </summary>
        private void ExecuteAppStartAtSystemBootSettingFunctionality(bool isTrue)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The setting is saved before registration is attempted, so it changes
                        // even when the registry or scheduler step fails.
                        configKeyHelper.Update(ConfigKey.StartEllaLioAtBoot, Convert.ToString(isTrue));
                        // Turns a null machineConfig into an empty string so the IndexOf checks
                        // below cannot throw.
                        machineConfig = string.IsNullOrWhiteSpace(machineConfig) ? string.Empty : machineConfig;

                        // Windows XP and Vista use a Run value under the local-machine registry;
                        // every other system uses Task Scheduler.
                        if (machineConfig.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1 || machineConfig.IndexOf("Vista", StringComparison.InvariantCultureIgnoreCase) > -1)
                        {
                            // Opens the Wow6432Node Run key for writing first and falls back to
                            // the non-redirected path when it does not exist.
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", true);
                            if (key == null)
                            {
                                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                            }

                            // When enabling, the value is the quoted path of EllaLioStart.lnk in
                            // the current working directory, so it depends on the directory the
                            // process was started in.
                            key.SetValue("EllaLio", "\"" + (isTrue ? Directory.GetCurrentDirectory() + "\\EllaLioStart.lnk\"" : " "));
                        }
                        else
                        {
                            // Enabling imports EllaLioStart.xml from the current directory as a
                            // scheduled task under the Microsoft\Windows\EllaLio folder, with /f
                            // replacing an existing one; disabling deletes that task. /K keeps cmd
                            // open after the command, /C lets it exit.
                            string command = isTrue ? "/K schtasks /create /xml \"" + Directory.GetCurrentDirectory() + "\\EllaLioStart.xml\" /TN \\Microsoft\\Windows\\EllaLio\\EllaLioStart /f" : "/C schtasks /delete /TN \\Microsoft\\Windows\\EllaLio\\EllaLioStart /f";

                            Process proc = new Process();
                            // Runs hidden, and the runas verb asks Windows to start cmd with
                            // elevation.
                            proc.StartInfo = new ProcessStartInfo
                            {
                                WindowStyle = ProcessWindowStyle.Hidden,
                                FileName = "cmd.exe",
                                Verb = "runas",
                                Arguments = command
                            };
                            proc.Start();

                            // The delete command runs under /C, so cmd exits and can be waited
                            // for; the create command runs under /K, where cmd stays open, so it
                            // is given 500 ms and then killed.
                            if (!isTrue)
                            {
                                proc.WaitForExit();
                                proc.Close();
                            }
                            else
                            {
                                Thread.Sleep(500);
                                proc.Kill();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the task are logged as warnings; the outer catch only sees
                        // failures to start the task.
                        ModelHelper.Helper.WriteLogEntries(ex, "ExecuteAppStartAtSystemBootSettingFunctionality - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ExecuteAppStartAtSystemBootSettingFunctionality", "Error");
            }
        }

        /// <summary>
        /// Starts or stops the filter on a background task according to value, with
        /// AllowTrackingUpdate false until the continuation sets it back to true and refreshes
        /// PrivacyScoreValue. The task is not awaited, so the method returns at once.
        /// </summary>
        private void UpdatePrivacyScoreAndTrackingDetectionStatus(bool value)
        {
            try
            {
                Task<bool> t;

                if (value)
                {
                    // Cleared before the task starts so tracking updates are held back for the
                    // whole filter change.
                    AllowTrackingUpdate = false;

                    t = Task.Factory.StartNew<bool>(() =>
                    {
                        try
                        {
                            // Uses the shared bfp field, which the cookie handlers may have
                            // replaced with a new instance.
                            return bfp.RunEllaLioFilter();
                        }
                        catch (Exception ex)
                        {
                            ModelHelper.Helper.WriteLogEntries(ex, "UpdatePrivacyScoreAndTrackingDetectionStatus - Task", "Warning");
                            return false;
                        }
                    }).ContinueWith(prev =>
                    {
                        try
                        {
                            // Re-enabled whether the filter call succeeded or not, since the
                            // continuation runs after either outcome.
                            AllowTrackingUpdate = true;
                            PrivacyScoreValue = ellaLioHelper.GetPrivacyScore();
                        }
                        catch (Exception ex)
                        {
                            ModelHelper.Helper.WriteLogEntries(ex, "UpdatePrivacyScoreAndTrackingDetectionStatus - ContinueWith", "Warning");
                        }
                        // prev.Result does not rethrow here, because the first task catches its
                        // own exceptions and returns false.
                        return prev.Result;
                    });
                }
                else //DISABLE PROTECTION
                {
                    // Same hold on tracking updates as in the enable branch.
                    AllowTrackingUpdate = false;

                    t = Task.Factory.StartNew<bool>(() =>
                    {
                        try
                        {
                            return bfp.StopEllaLioFilter();
                        }
                        catch (Exception ex)
                        {
                            ModelHelper.Helper.WriteLogEntries(ex, "UpdatePrivacyScoreAndTrackingDetectionStatus - Task", "Warning");
                            return false;
                        }
                    }).ContinueWith(prev =>
                    {
                        try
                        {
                            AllowTrackingUpdate = true;
                            // Only the disable path writes GlobalFGChangesNetFilter here; the
                            // enable path leaves that key to other code.
                            configKeyHelper.Update("GlobalFGChangesNetFilter", "false");
                            PrivacyScoreValue = ellaLioHelper.GetPrivacyScore();
                        }
                        catch (Exception ex)
                        {
                            ModelHelper.Helper.WriteLogEntries(ex, "UpdatePrivacyScoreAndTrackingDetectionStatus - ContinueWith", "Warning");
                        }
                        // Returns the filter call's result, or false if that call threw.
                        return prev.Result;
                    });
                }
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "UpdatePrivacyScoreAndTrackingDetectionStatus", "Error");
            }
        }

        /// <summary>
        /// Checks for updates on a background task: disables the check button, opens the update
        /// service with UpdateResultProc as callback, and shows an error or up-to-date notice.
        /// </summary>
        public void UpdateSettingsDetails()
        {
            try
            {
                IsCheckForUpdatesEnabled = false;

                Task.Factory.StartNew(() =>
                {
                    GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

                    try
                    {
                        // The code treats ErrorStatus being false as a failure and shows
                        // res.ErrorMessage.
                        ReturnStatus res = Uc.OpenUpdateSrv(UpdateResultProc);
                        if (!res.ErrorStatus)
                        {
                            ShowCheckForUpdateNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), res.ErrorMessage, NotificationsType.Error);
                            IsCheckForUpdatesEnabled = true;
                        }
                        else
                        {
                            // Waits five seconds for the callback to set IsUptoDate; if it is
                            // still false, this method leaves IsCheckForUpdatesEnabled false.
                            Thread.Sleep(5000);

                            if (IsUptoDate)
                            {
                                ShowCheckForUpdateNotification(Convert.ToString(Dictionary.LanguageDictionary["UpdateStatus"]), Convert.ToString(Dictionary.LanguageDictionary["YourSoftwareIsUpToDate"]), NotificationsType.Info);
                                IsCheckForUpdatesEnabled = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions inside the task are logged without re-enabling the check
                        // button.
                        ModelHelper.Helper.WriteLogEntries(ex, "UpdateSettingsDetails - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                // The button is re-enabled here only when starting the task itself fails.
                IsCheckForUpdatesEnabled = true;
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard =>  UpdateSettingsDetails", "Error");
            }
        }

        /// <summary>
        /// Shows a modal update notification owned by this window from any thread.
        /// Dispatcher.Invoke is synchronous and ShowDialog blocks, so a background caller waits
        /// until the dialog is closed.
        /// </summary>
        private void ShowCheckForUpdateNotification(string title, string message, NotificationsType type)
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    var notification = new EllaLio_Notifications(this, title, message, type, false, Dashboard);
                    notification.Owner = this;
                    notification.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "ShowCheckForUpdateNotification", "Error");
            }
        }

        /// <summary>
        /// Forwards the protection content to UpgradeNow, logging any failure instead of letting it
        /// propagate.
        /// </summary>
        private void GetProtectionAction(ProtectionContent paramUrl)
        {
            try
            {
                UpgradeNow(paramUrl);
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "GetProtectionAction", "Error");
            }
        }

        /// <summary>
        /// Copies BasicActivationKey when the sender name is exactly ButtonCopyLicenseCode, and the
        /// VPN activation code for any other name.
        /// </summary>
        private void ButtonCopyVpnCodeFunctionality(string senderName)
        {
            try
            {
                if (senderName == "ButtonCopyLicenseCode")
                {
                    Clipboard.SetText(BasicActivationKey);
                }
                else
                {
                    // Convert.ToString turns the VPN code into text before it goes to the
                    // clipboard.
                    Clipboard.SetText(Convert.ToString(VpnActivationCode));
                }
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => ButtonCopyVpnCodeFunctionality", "Error");
            }
        }

        /// <summary>
        /// Brings the main window to the front after hiding every other application window; the
        /// work is queued on the dispatcher, so the call returns before the window is shown and may
        /// come from any thread.
        /// </summary>
        public void ExecuteGetAppInFrontAction()
        {
            try
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    foreach (Window w in Application.Current.Windows)
                    {
                        // Every window except the main one is hidden, including open dialogs owned
                        // by it.
                        if (w != null && w != Application.Current.MainWindow)
                            w.Hide();
                    }

                    // Minimizing then restoring, then setting Topmost true and false, raises the
                    // main window above other windows without leaving it always on top.
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
                    Application.Current.MainWindow.Topmost = false;
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Topmost = true;
                    Application.Current.MainWindow.Topmost = false;
                }));
            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteGetAppInFrontAction", "Error");
            }
        }

        /// <summary>
        /// Selects a dashboard tab by a case-insensitive keyword; the three report sub-keywords
        /// also set SelectedTabItemIndex to 0, 1 or 2. Null or whitespace changes nothing.
        /// </summary>
        public void ExecuteDestinationAction(string param)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(param))
                {
                    switch (param.ToLower())
                    {
                        case "browsers":
                            tabItmBrowsers.IsSelected = true;
                            break;
                        case "mytracks":
                            tabItmCookieRemoval.IsSelected = true;
                            break;
                        case "reports":
                            tabItmReport.IsSelected = true;
                            break;
                        // Reports tab with the tracking activity sub-view at index 0.
                        case "reportstrackingactivity":
                            tabItmReport.IsSelected = true;
                            SelectedTabItemIndex = 0;
                            break;
                        // Reports tab with the fingerprint changes sub-view at index 1.
                        case "reportsfingerprintchanges":
                            tabItmReport.IsSelected = true;
                            SelectedTabItemIndex = 1;
                            break;
                        // Reports tab with the privacy score sub-view at index 2.
                        case "reportsprivacyscore":
                            tabItmReport.IsSelected = true;
                            SelectedTabItemIndex = 2;
                            break;
                        case "privatesearch":
                            TabItemPrivateSearch.IsSelected = true;
                            break;
                        case "encryptedbrowsing":
                            tabItmEncryptedBrowsing.IsSelected = true;
                            break;
                        case "settings":
                            TabItemSettings.IsSelected = true;
                            break;
                        // "dashboard" and any unrecognised keyword both select the dashboard tab.
                        case "dashboard":
                        default:
                            tabItmDashboard.IsSelected = true;
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                ModelHelper.Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteDestinationAction", "Error");
            }
        }
    }
}
