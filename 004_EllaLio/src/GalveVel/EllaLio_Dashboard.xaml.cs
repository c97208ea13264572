/*
 * Drives the dashboard window: reacts to tab changes, hides the window instead of closing it, runs
 * the startup sequence on load, and acts on command-line arguments. When a tab is selected, the
 * handler sends screenview and event callouts through gaHelper, sets CurrentScreenName and asks
 * that tab's view model to load its data. EllaLio_Loaded checks the temp path flag, the registry
 * key, IsOpenKeySrvSuccess and IsLicInitSuccess in that order; on a failure it shows a modal alert
 * with an error code and calls CloseEllaLio. When the checks pass, it starts the timers, builds
 * the tab view models, sets DataContext, and then handles App.Args through
 * ExecuteCommandArguments. The tab handler needs the same two flags that gate the view-model setup
 * in EllaLio_Loaded.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using GalveVel.ModelHelper;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using GalveVel.Models;
using Priroto.EllaLio.Helper;
using Hardcodet.Wpf.TaskbarNotification;
using static GalveVel.ModelHelper.Constants;
using GalveVel.ViewModels;
using EllaLio;
namespace GalveVel
{
    /// <summary>
    /// Interaction logic for EllaLio_Dashboard.xaml
    /// </summary>
    public partial class EllaLioDashboard : Window, INotifyPropertyChanged

    {
        #region EllaLio-TabControl

        /// <summary>
        /// Each branch picks an event screen, action and label, sends a screenview, records
        /// CurrentScreenName and loads the selected tab's view model. One event callout at the end
        /// then uses the chosen triple. The report branch sends no screenview here and leaves
        /// CurrentScreenName unchanged.
        /// </summary>
        private void EllaLio_TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled keeps this tab control's SelectionChanged from reaching
            // handlers on ancestor elements.
            e.Handled = true;
            try
            {
                // SelectionChanged bubbles up from selectors nested inside the tab content, such
                // as combo boxes and list boxes. Comparing OriginalSource to EllaLio_TabControl
                // keeps those from re-running analytics and reloads. The two flags are the ones
                // EllaLio_Loaded checks before it creates any view model.
                if (IsRegistryKeyExists && isTempEllaLioPathGet && e.OriginalSource == EllaLio_TabControl)
                {
                    // The three values stay empty when no branch matches, and also in the dark web
                    // branch, which never assigns them. In those cases the final callout sends
                    // empty strings.
                    var eventScreen = string.Empty;
                    var eventAction = string.Empty;
                    var eventLabel = string.Empty;
                    if (tabItmDashboard.IsSelected)
                    {
                        eventScreen = GAConfig.EventScreen.Dashboard;
                        eventAction = GAConfig.EventAction.DestinationClick_Dashboard;
                        eventLabel = GAConfig.EventLabel.dashboard;
                        // PrivacyScoreStartValue is set to 0 before LoadDashboardDetails runs, so
                        // anything that reads it during that load sees 0.
                        PrivacyScoreStartValue = 0;

                        CurrentScreenName = GAConfig.Screenview.Dashboard;
                        gaHelper?.ScreenviewCallout(GAConfig.Screenview.Dashboard, GetGACDParameters(string.Empty, string.Empty));
                        DashboardTabViewModel?.LoadDashboardDetails();
                    }
                    else if (tabItmBrowsers.IsSelected)
                    {
                        eventScreen = GAConfig.EventScreen.BrowserProtection;
                        eventAction = GAConfig.EventAction.Destination_Click_BrowserProtection;
                        eventLabel = GAConfig.EventLabel.browser_protection;

                        gaHelper?.ScreenviewCallout(GAConfig.Screenview.BrowserProtection, GetGACDParameters(string.Empty, string.Empty));
                        CurrentScreenName = GAConfig.Screenview.BrowserProtection;
                        BrowserTabViewModel?.LoadBrowsersTabDetails();
                    }
                    else if (tabItmCookieRemoval.IsSelected)
                    {
                        eventScreen = GAConfig.EventScreen.MyTracks;
                        eventAction = GAConfig.EventAction.Destination_Click_My_Tracks;
                        eventLabel = GAConfig.EventLabel.my_tracks;

                        gaHelper?.ScreenviewCallout(GAConfig.Screenview.MyTracks, GetGACDParameters(string.Empty, string.Empty));
                        CurrentScreenName = GAConfig.Screenview.MyTracks;
                        MyTracksTabViewModel?.LoadCookieRemovalDetails();
                    }
                    else if (tabItmReport.IsSelected)
                    {
                        eventScreen = GAConfig.EventScreen.Reports_privacyscore;
                        eventAction = GAConfig.EventAction.Destination_Click_Reports;
                        eventLabel = GAConfig.EventLabel.reports_privacyscore;

                        // A click on the taskbar fingerprint balloon leads here with the flag set:
                        // SelectedTabItemIndex becomes 1. The flag is then cleared, so later
                        // visits to the report tab do not change the index again.
                        if (TaskbarIcon.IsFingerprintBalloonClicked)
                        {
                            SelectedTabItemIndex = 1;
                            TaskbarIcon.IsFingerprintBalloonClicked = false;
                        }
                        ReportTabViewModel?.LoadReportDetails(true);
                    }
                    else if (tabItmEncryptedBrowsing.IsSelected)
                    {
                        // The connection check runs asynchronously, so LoadVpnTabDetails below may
                        // run before InternetConnectionAvailable has been updated.
                        UpdateInternetConnectionStatus();
                        eventScreen = GAConfig.EventScreen.EncryptedBrowsing;
                        eventAction = GAConfig.EventAction.Destination_Click_Encrypted_Browsing;
                        eventLabel = GAConfig.EventLabel.encrypted_browsing;

                        gaHelper?.ScreenviewCallout(GAConfig.Screenview.EncryptedBrowsing, GetGACDParameters(string.Empty, string.Empty));
                        CurrentScreenName = GAConfig.Screenview.EncryptedBrowsing;
                        // This call has no null check, unlike the other view-model calls. The view
                        // model is only created late in EllaLio_Loaded.
                        VPNTabViewModel.LoadVpnTabDetails(false);
                    }
                    else if (TabItemSettings.IsSelected)
                    {
                        eventScreen = GAConfig.EventScreen.Settings;
                        eventAction = GAConfig.EventAction.Destination_Click_Settings;
                        eventLabel = GAConfig.EventLabel.settings;

                        CurrentScreenName = GAConfig.Screenview.Settings;
                        gaHelper?.ScreenviewCallout(GAConfig.Screenview.Settings, GetGACDParameters(string.Empty, string.Empty));
                    }
                    else if (TabItemPrivateSearch.IsSelected)
                    {
                        eventScreen = GAConfig.EventScreen.PrivateSearch;
                        eventAction = GAConfig.EventAction.Destination_Click_Private_Search;
                        eventLabel = GAConfig.EventLabel.private_search;

                        CurrentScreenName = GAConfig.Screenview.PrivateSearch;
                        gaHelper?.ScreenviewCallout(GAConfig.Screenview.PrivateSearch, GetGACDParameters(string.Empty, string.Empty));
                    }
                    else if (TabItemDarkWebSearch.IsSelected)
                    {
                        // The dark web tab does nothing unless IsDWSAvailable is true, which
                        // matches the condition under which EllaLio_Loaded creates
                        // DWSTabViewModel.
                        if (IsDWSAvailable)
                        {
                            // The dark web event callout is sent only when IsTabClicked was set by
                            // a left mouse button down on the tab control. A selection made in
                            // code skips it.
                            if (IsTabClicked)
                            {
                                gaHelper.EventActionCallout(GAConfig.EventScreen.DarkWebScan, GAConfig.EventCategory.Tab, GAConfig.EventAction.Destination_Click_DWS, GAConfig.EventLabel.dark_web_scan, string.Empty, GetGACDParameters(string.Empty, string.Empty));
                            }
                            gaHelper?.ScreenviewCallout(GAConfig.Screenview.DarkWebScan, GetGACDParameters(string.Empty, string.Empty));
                            UpdateInternetConnectionStatus();
                            CurrentScreenName = GAConfig.Screenview.DarkWebScan;
                            DWSTabViewModel?.LoadDarkWebDetails(DWSFirstLoadSteps);
                        }
                    }
                    // This sends one tab event for every selection change that passed the outer
                    // check, using the values chosen above.
                    gaHelper.EventActionCallout(eventScreen, GAConfig.EventCategory.Tab, eventAction, eventLabel, string.Empty, GetGACDParameters(string.Empty, string.Empty));
                }
                // The flag is cleared after every selection change, accepted or not, so one
                // mouse-down counts for at most one selection change.
                IsTabClicked = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => EllaLio_TabControl_SelectionChanged", "Error");
            }
        }

        /// <summary>
        /// Sets IsTabClicked, which the selection handler reads for the dark web callout and then
        /// clears.
        /// </summary>
        private void EllaLio_TabControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IsTabClicked = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard  => TabItemDarkWebSearch_MouseLeftButtonDown", "Error");
            }
        }

        /// <summary>
        /// Helper.CheckForInternetConnection runs on a thread-pool task, and the method returns at
        /// once, so callers still see the old InternetConnectionAvailable value. The continuation
        /// stores the result and, when there is no connection, calls
        /// VPNTabViewModel.ListenInternetLostEvent.
        /// </summary>
        public void UpdateInternetConnectionStatus()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        return Helper.CheckForInternetConnection();
                    }
                    catch (Exception ex)
                    {
                        // A failed check is logged and treated as no connection, so the
                        // continuation still runs and reports the connection as lost.
                        Helper.WriteLogEntries(ex, "UpdateInternetConnectionStatus - Task", "Warning");
                        return false;
                    }
                }).ContinueWith((p) =>
                {
                    try
                    {
                        // By the time the continuation runs, the antecedent has completed, so
                        // p.Result does not block. Because the inner catch returns false, reading
                        // Result does not throw the check's exception.
                        if (p != null)
                            InternetConnectionAvailable = p.Result;
                        // This also fires after a check that threw, because that path returns
                        // false.
                        if (!InternetConnectionAvailable)
                            VPNTabViewModel?.ListenInternetLostEvent();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "UpdateInternetConnectionStatus - ContinueWith", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateInternetConnectionStatus", "Error");
            }
        }
        #endregion EllaLio-TabControl

        #region Window-Events

        /// <summary>
        /// Cancelling the close keeps the window alive: it is minimized and hidden, and the process
        /// keeps running. Closing the window therefore never ends the app from this handler.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                this.WindowState = System.Windows.WindowState.Minimized;
                this.Hide();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => MainWindow_Closing", "Error");
            }
        }

        /// <summary>
        /// The startup checks run in a fixed order, and only the first failing one shows its alert.
        /// isNotificationTimerStarted records whether the timer block ran; it later decides whether
        /// StartTrackingTimer is called.
        /// </summary>
        private void EllaLio_Loaded(object sender, RoutedEventArgs e)
        {
            bool showWelcomeScreen = false;
            bool isNotificationTimerStarted = false;
            try
            {
                // The temp path flag and the registry key flag are checked first. They are the
                // same flags the tab handler requires before it touches any view model.
                if (!isTempEllaLioPathGet)
                {
                    var ellaLioStartupErrorDialogViewModel = new AlertDialogRequest
                    {
                        Title = Title = Convert.ToString(languageDictionary["Error"]),
                        Description = Convert.ToString(languageDictionary["NotAbleToDetectLocalFilePath"]),
                        ErrorCode = "TO000101",
                        CloseVisible = true,
                        SecondaryBtnContent = Convert.ToString(languageDictionary["CopyErrorCodeToClipboardCapital"]),
                        PrimaryBtnContent = Convert.ToString(languageDictionary["OK"]),
                        Operation = AlertDialogOperationType.CopyErrorCode
                    };
                    // ShowDialog blocks until the user closes the alert. Only after that does
                    // CloseEllaLio run.
                    var dialog = new EllaLio_NewAlertDialog(this, Dashboard, ellaLioStartupErrorDialogViewModel)
                    {
                        Owner = this
                    };
                    dialog.ShowDialog();
                    CloseEllaLio(false);
                }
                else if (!IsRegistryKeyExists)
                {
                    var ellaLioStartupErrorDialogViewModel = new AlertDialogRequest
                    {
                        Title = Title = Convert.ToString(languageDictionary["Error"]),
                        Description = Convert.ToString(languageDictionary["NotAbleToDetectRegistry"]),
                        ErrorCode = "TO000102",
                        CloseVisible = true,
                        SecondaryBtnContent = Convert.ToString(languageDictionary["CopyErrorCodeToClipboardCapital"]),
                        PrimaryBtnContent = Convert.ToString(languageDictionary["OK"]),
                        Operation = AlertDialogOperationType.CopyErrorCode
                    };
                    var dialog = new EllaLio_NewAlertDialog(this, Dashboard, ellaLioStartupErrorDialogViewModel)
                    {
                        Owner = this
                    };
                    dialog.ShowDialog();
                    CloseEllaLio(false);
                }
                else
                {
                    // LocalAppDataPath is set here, before every later step in this branch.
                    LocalAppDataFolder.LocalAppDataPath = ellaLioHelper.GetLocalAppDataPath();

                    if (!IsOpenKeySrvSuccess)
                    {
                        var ellaLioStartupErrorDialogViewModel = new AlertDialogRequest
                        {
                            Title = Title = Convert.ToString(languageDictionary["Error"]),
                            Description =  Convert.ToString(languageDictionary["EllaLioNeedsToRestart"]),
                            ErrorCode = "TO000100-a",
                            CloseVisible = true,
                            SecondaryBtnContent = Convert.ToString(languageDictionary["CopyErrorCodeToClipboardCapital"]),
                            PrimaryBtnContent = Convert.ToString(languageDictionary["OK"]),
                            Operation = AlertDialogOperationType.CopyErrorCode
                        };
                        var dialog = new EllaLio_NewAlertDialog(this, Dashboard, ellaLioStartupErrorDialogViewModel)
                        {
                            Owner = this
                        };
                        dialog.ShowDialog();
                        CloseEllaLio(false);
                    }
                    else
                    {
                        // UpdateResultProc is handed over as a delegate and the return value is
                        // kept in rstatus. This runs before the license check, so it happens even
                        // when that check then closes the app.
                        rstatus = Uc.OpenUpdateSrv(new Upd.UpdateCheck.evResultProcUpd(UpdateResultProc));
                        if (!IsLicInitSuccess)
                        {
                            // When Kc.ErrType is tErrUserAbort, the app closes without any dialog.
                            // Every other license failure shows the alert below first.
                            if (Kc.ErrType == Ekc.KeyCheck.TErrType.tErrUserAbort)
                            {
                                CloseEllaLio(false);
                                IsElecKeySuccess = false;
                                return;
                            }
                            var ellaLioStartupErrorDialogViewModel = new AlertDialogRequest
                            {
                                Title = Title = Convert.ToString(languageDictionary["Alert"]),
                                Description = Convert.ToString(languageDictionary["EllaLioNeedsToRestart"]),
                                ErrorCode = "TO000100-b",
                                CloseVisible = true,
                                SecondaryBtnContent = Convert.ToString(languageDictionary["CopyErrorCodeToClipboardCapital"]),
                                PrimaryBtnContent = Convert.ToString(languageDictionary["OK"]),
                                Operation = AlertDialogOperationType.CopyErrorCode
                            };
                            var dialog = new EllaLio_NewAlertDialog(this, Dashboard, ellaLioStartupErrorDialogViewModel)
                            {
                                Owner = this
                            };
                            dialog.ShowDialog();
                            IsElecKeySuccess = false;
                            CloseEllaLio(false);
                            return;
                        }
                        else
                        {
                            // Welcome screen rules: for an unregistered copy with freemium
                            // available and no user email, IsFreemium is set and the welcome
                            // screen is always shown. In every other case it is shown only when
                            // HasSeenHowTo is false.
                            if (!Kc.IsRegistered())
                            {
                                if (IsFreemiumAvailable)
                                {
                                    if (!IsUserEmailAvailable)
                                    {
                                        IsFreemium = true;
                                        showWelcomeScreen = true;
                                        ShowWelcomeScreen();
                                    }
                                    else if (!HasSeenHowTo)
                                    {
                                        showWelcomeScreen = true;
                                        ShowWelcomeScreen();
                                    }
                                }
                                else
                                {
                                    if (!HasSeenHowTo)
                                    {
                                        showWelcomeScreen = true;
                                        ShowWelcomeScreen();
                                    }
                                }
                            }
                            else
                            {
                                if (!HasSeenHowTo)
                                {
                                    showWelcomeScreen = true;
                                    ShowWelcomeScreen();
                                }
                            }
                        }
                        // The comparison is with the literal text "null" returned by the config
                        // helper, not with a null reference.
                        if (configKeyHelper.GetAppValue("ActivationKey") == "null")
                        {
                            CheckActivationKeyInRegistry();
                        }
                        Kc.GetKeyProperties();

                        // The argument is "#" followed by Kc.UserID, for example "#42" for a
                        // UserID of 42. An ErrCode of 121 leads to the disabled-account path
                        // below.
                        Aa.GetStatus("#" + Kc.UserID.ToString());
                        if (Aa.ErrCode == 121)
                        {
                            // The TimenVersion key is opened writable only if it is not already
                            // open. LicenseType is written only if the key could be opened.
                            if (EllaLioRegistryKey.TimenVersion == null)
                                EllaLioRegistryKey.TimenVersion = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallEllaLioTimeVersionPath, true);
                            if (EllaLioRegistryKey.TimenVersion != null)
                                EllaLioRegistryKey.TimenVersion.SetValue("LicenseType", "Disabled");
                            var dlg = new ActivationDisabledAlert(this, Convert.ToString(languageDictionary["Error"]), Convert.ToString(languageDictionary["YourAccountIsDisabled"]), "TO000111");
                            dlg.Owner = this;
                            bool? resultD = dlg.ShowDialog();

                            // Only an explicit false closes the app. True, or a null result,
                            // continues into reactivation.
                            if (resultD == false)
                            {
                                IsElecKeySuccess = false;
                                CloseEllaLio(false);
                                return;
                            }
                            try
                            {
                                gaHelper.ScreenviewCallout(GAConfig.Screenview.ReActivatePopup, GetGACDParameters(string.Empty, string.Empty));
                                var dlg1 = new EllaLioReActivate(this);
                                bool? result1 = dlg1.ShowDialog();
                                // A closed WPF window cannot be shown again, so each retry creates
                                // a new EllaLioReActivate. The loop ends only when ShowDialog
                                // returns true or null.
                                while (result1 == false)
                                {
                                    dlg1 = new EllaLioReActivate(this);
                                    result1 = dlg1.ShowDialog();
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while showing the reactivation dialog is logged and
                                // closes the app instead of continuing startup.
                                Helper.WriteLogEntries(ex, "EllaLioDashboard => EllaLio_Loaded => EllaLioReActivate Pop-up-ShowDialog.", "Error");
                                CloseEllaLio(false);
                                return;

                            }
                        }
                        // UpdateLimitKey is called only when Kc.DayLeft is nonzero.
                        if (Kc.DayLeft != 0)
                        {
                            Kc.UpdateLimitKey();
                        }

                        MSIInfoCheck();
                        if (IsElecKeySuccess)
                        {
                            try
                            {
                                // The flag is set before anything else in the try block. If a
                                // timer start or the registry work below throws,
                                // StartTrackingTimer still runs later.
                                isNotificationTimerStarted = true;
                                StratNetFilterTimer();
                                StratLicenseCheckTimer();
                                ellaLioHelper.ClearOldEllaLioEntires();
                                // The key is opened read-only only to test whether it exists. When
                                // it is missing, it is created and its default value is set to the
                                // manifest path under
                                // LocalAppDataEllaLioPath\Support\ChromeExtension. An existing key
                                // is left untouched, whatever path it holds.
                                var regKeyNative = Registry.CurrentUser.OpenSubKey(@"Software\Google\Chrome\NativeMessagingHosts\com.google.chrome.example.echo");
                                string path1 = LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Support\\ChromeExtension";
                                string exePath = System.IO.Path.Combine(path1, "com.google.chrome.example.echo-win.json");
                                if (regKeyNative == null)
                                {
                                    using (var nativeHostKey = Registry.CurrentUser.CreateSubKey(@"Software\Google\Chrome\NativeMessagingHosts\com.google.chrome.example.echo"))
                                    {
                                        nativeHostKey?.SetValue(string.Empty, exePath, RegistryValueKind.String);
                                    }
                                }
                            }
                            catch(Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "Window_Loaded", "Error");
                            }
                        }
                        else
                        {
                            // CloseEllaLio is called here but there is no return, so the rest of
                            // the setup below still runs.
                            CloseEllaLio(false);
                        }

                        // Both timers are initialized before DashboardTabViewModel exists.
                        // StartTrackingTimer is called only after that view model has been
                        // created.
                        InitializeCookieScheduleTimer();
                        InitializaTrackingAttemptTimer();
                        // The view model gets window methods as delegates, so its actions call
                        // back into this window for notifications, privacy score updates and
                        // report refreshes.
                        DashboardTabViewModel = new DashboardViewModel
                        {
                            TrackingAttemptFrequencyChangedOnSetting = TrackingAttemptFrequencyChanged,
                            ExecuteAutomaticObfuscation = UpdateObfuscationForTimer,
                            ImprovePrivacyCondition = ImprovePrivacyCondition,
                            ViewAllTrackingActivity = ViewAllTrackingActivity,
                            UpdatePrivacyScore = UpdatePrivacyScoreFromViewModel,
                            ShowEllaLioNotification = EllaLioNotifyMe,
                            UpdateReportTabTrackingActivity = UpdateReportTabTrackingActivity,
                            UpdateCommonDashboardProperties = LoadCommonDashboardProperties,
                            UpdateBrowserObufuscationStatus = UpdateBrowserObufuscationStatus,
                            ShowCustomTrackingAttemptNotification = ShowCustomTrackingAttemptNotification,
                            GetGACDParameters = GetGACDParameters
                        };

                        if (isNotificationTimerStarted)
                            StartTrackingTimer();
                        // TryParse leaves 0 when the config value is missing or not a number. Zero
                        // or a negative value keeps the view model's own default.
                        int lastAcitivityId = 0;
                        int.TryParse(configKeyHelper.GetAppValue(ConfigKey.LastShownTrackingActivityID), out lastAcitivityId);
                        if (lastAcitivityId > 0)
                            DashboardTabViewModel.LastShownTrackingActivityID = lastAcitivityId;

                        // LoadCommonDashboardProperties runs directly here and is also passed to
                        // DashboardTabViewModel above as a callback.
                        LoadCommonDashboardProperties();
                        BrowserTabViewModel = new BrowsersViewModel(OpenExtensionInstructionPopup, ShowNotifyBallonAndUpdatePrivacyScore, UpdateBrowserObufuscationStatus, UpdatePrivacyScoreFromViewModel)
                        {
                            GetGACDParameters = GetGACDParameters
                        };
                        ReportTabViewModel = new ReportsViewModel
                        {
                            ClearFingerprintChanges = ClearFingerprintChanges,
                            ClearTrackingActivity = ClearTrackingActivity,
                            UpdateBrowserStatus = UpdateBrowserObufuscationStatus,
                            UpdatePrivacyScore = UpdatePrivacyScoreFromViewModel,
                            ReportsTabItemSelectionChanged = ReportsTabItemSelectionChanged,
                            GetGACDParameters = GetGACDParameters
                        };
                        // The VPN view model is always created. At startup it loads with true only
                        // for the Elite version; the tab handler later calls LoadVpnTabDetails
                        // with false.
                        VPNTabViewModel = new VPNViewModel(this);
                        if (AppVersion == EnumHelper.EllaLioVersion.Elite)
                            VPNTabViewModel.LoadVpnTabDetails(true);

                        MyTracksTabViewModel = new MyTracksViewModel
                        {
                            OpenCookieWhitelistPopup = OpenCookieWhitelistPopup,
                            OpenClearDataPopup = OpenClearDataPopup,
                            UpdatePrivacyScore = UpdatePrivacyScoreFromViewModel,
                            ShowNotificationPopup = ShowNotificationPopup,
                            ShowCustomBalloon = ShowCustomBalloon,
                            ShowUpgradePopup = ShowUpgradePopup,
                            GetGACDParameters = GetGACDParameters,
                            SetSchedulingTimer = SetBrowsersSchedulingTimer
                        };
                        // DWSTabViewModel stays unset unless IsDWSAvailable is true; the tab
                        // handler and DWSRegistryUpdate use the same condition.
                        if (IsDWSAvailable)
                        {
                            DWSTabViewModel = new DWSViewModel(this);
                            ClearDWSDataMonthsBefore();
                        }
                        // The tabs' views bind their DataContext to the view models above, read
                        // from the window once they exist.
                        DataContext = this;
                        // LoadInitialSettings runs after DataContext is set and after all tab view
                        // models exist.
                        LoadInitialSettings();
                        // The continuation is scheduled on the UI synchronization context captured
                        // here. So the PrivacySocreAnimation message is sent on the UI thread, no
                        // earlier than 100 ms from now and no earlier than the end of this Loaded
                        // handler.
                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(100);
                        }).ContinueWith((prev) =>
                        {
                            try
                            {
                                Messenger.Default.Send(string.Empty, ApplicationConst.PrivacySocreAnimation);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "EllaLioDashboard => EllaLio_Loaded - Task", "Warning");
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                        // The tray icon is shown only once setup has reached this point. The catch
                        // block below also shows it, so a failure during setup still leaves the
                        // icon visible.
                        notifyIcon.Visibility = System.Windows.Visibility.Visible;
                        ApplicationConst.IsApplicationLaunch = false;

                        // Command-line actions run only after every view model exists, because
                        // they may switch tabs or change protection and whitelist state.
                        ExecuteCommandArguments(App.Args);

                        // An onboarding view model is created only when onboarding is unfinished
                        // and the version is not Basic. Otherwise onboarding is marked done and
                        // Done is saved to config, even for a Basic install that never went
                        // through it.
                        if (OnboardingStep != OnboardingSteps.Done && AppVersion != EnumHelper.EllaLioVersion.Basic)
                        {
                            HasSeenOnboarding = false;
                            OnboardingScreenViewModel = new OnboardingViewModel(this)
                            {
                                OnboardingStep = OnboardingStep,
                                SetSchedulingTimer = SetBrowsersSchedulingTimer,
                                TrackingAttemptFrequencyChangedOnboarding = TrackingAttemptFrequencyChanged,
                                UpdatePrivacyScore = UpdatePrivacyScoreFromViewModel,
                                GetGACDParameters = GetGACDParameters
                            };
                        }
                        else
                        {
                            HasSeenOnboarding = true;
                            configKeyHelper.Update(ConfigKey.OnBoardingSteps, Convert.ToString(OnboardingSteps.Done));
                        }

                        // DWSRegistryUpdate runs only once onboarding is Done and the dark web
                        // feature is available.
                        if (OnboardingStep == OnboardingSteps.Done && IsDWSAvailable)
                            DWSRegistryUpdate();
                        // The loading overlay is cleared only on this successful path. After an
                        // exception it keeps its current value.
                        ShowLoadingOverlay = false;
                    }
                }
            }
            catch (Exception ex)
            {
                notifyIcon.Visibility = System.Windows.Visibility.Visible;
                Helper.WriteLogEntries(ex, "EllaLioDashboard => EllaLio_Loaded", "Error");
            }
        }
        /// <summary>
        /// Each "-action=name" argument is handled in order, and the value comes from the first
        /// argument starting with "-name". For example, ["-action=destination",
        /// "-destination=reports"] gives the action name "destination" and the parameter
        /// ["-destination", "reports"]. ExecuteDestinationAction("reports") then runs, and the app
        /// is brought to the front.
        /// </summary>
        private void ExecuteCommandArguments(string[] input)
        {
            try
            {
                if (input != null && input.Length > 0)
                {
                    // The prefix match ignores case, and null entries are skipped through the ?.
                    // and ?? false. An argument such as "-actions=x" also matches the prefix.
                    var actionArgument = input.Where(a => a?.ToLower().StartsWith("-action") ?? false).ToArray();
                    foreach (var action in actionArgument)
                    {
                        // An argument with no '=' or an empty value becomes "invalidaction",
                        // which, like getappinfront, only brings the app to the front.
                        var params1 = action.Split('=');
                        string actionName = string.Empty;
                        if (params1.Length > 1)
                            actionName = params1[1];
                        actionName = string.IsNullOrWhiteSpace(actionName) ? "invalidaction" : actionName.ToLower().Trim();
                        // This lookup also ignores case and returns null when no argument matches;
                        // the action-specific checks below then skip the action.
                        var actionParameter = input.FirstOrDefault(f => f.ToLower().StartsWith("-" + actionName));
                        string[] parameter = null;
                        switch (actionName)
                        {
                            case "invalidaction":
                            case "getappinfront":
                                ExecuteGetAppInFrontAction();
                                break;
                            case "destination":
                                if (!string.IsNullOrWhiteSpace(actionParameter))
                                    parameter = actionParameter.Split('=');
                                // LastOrDefault takes the text after the last '=', so
                                // "-destination=a=b" passes "b".
                                if (parameter != null && parameter.Length > 1)
                                    ExecuteDestinationAction(parameter.LastOrDefault());
                                ExecuteGetAppInFrontAction();
                                break;
                            case "openlinkinbrowser":
                            case "openpurchaseurlinbrowser":
                                if (!string.IsNullOrWhiteSpace(actionParameter))
                                    parameter = actionParameter.Split('=');
                                if (parameter != null && parameter.Length > 1)
                                {
                                    // Unlike the other actions, the link keeps everything after
                                    // the first '=', so "-openlinkinbrowser=p=1&q=2" yields
                                    // "p=1&q=2".
                                    string linkParam = actionParameter.Substring(parameter[0].Length + 1);
                                    if (actionName == "openpurchaseurlinbrowser")
                                    {
                                        // For a purchase URL, the text is used as a value name in
                                        // the key returned by RegistryHelper.InitializeRegistry. A
                                        // missing key or value gives an empty string, which then
                                        // falls back to IPMConfig.FallbackProductUrl.
                                        var rg = RegistryHelper.InitializeRegistry();
                                        linkParam = rg != null ? Convert.ToString(rg.GetValue(linkParam)) : string.Empty;
                                        rg?.Close();
                                    }

                                    linkParam = string.IsNullOrWhiteSpace(linkParam) ? IPMConfig.FallbackProductUrl : linkParam;
                                    // The browser launch runs on a thread-pool task, so handling
                                    // the remaining arguments does not wait for it; its failures
                                    // are only logged.
                                    Task.Factory.StartNew(() => {
                                        try
                                        {
                                            ellaLioHelper.LaunchBrowserForSearch(linkParam);
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteCommandArguments - Task", "Warning");
                                        }
                                    });
                                }
                                break;
                            // Each switch action turns protection on for one browser through
                            // ExecuteProtectionOnAction and needs no parameter argument.
                            case "switchchromeon":
                                ExecuteProtectionOnAction(AllowedBrowsers.GoogleChrome);
                                break;
                            case "switchfirefoxon":
                                ExecuteProtectionOnAction(AllowedBrowsers.MozillaFirefox);
                                break;
                            case "switchoperaon":
                                ExecuteProtectionOnAction(AllowedBrowsers.Opera);
                                break;
                            case "addcookiewhitelist":
                                if (!string.IsNullOrWhiteSpace(actionParameter))
                                    parameter = actionParameter.Split('=');
                                if (parameter != null && parameter.Length > 1)
                                    ExecuteAddCookieWhitelistAction(parameter.LastOrDefault());
                                break;
                            case "removecookiewhitelist":
                                if (!string.IsNullOrWhiteSpace(actionParameter))
                                    parameter = actionParameter.Split('=');
                                if (parameter != null && parameter.Length > 1)
                                    ExecuteRemoveCookieWhitelistAction(parameter.LastOrDefault());
                                break;
                            // An unknown non-empty action name is ignored without bringing the app
                            // to the front, unlike an empty name.
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteCommandArguments", "Error");
            }
        }

        #endregion Window-Events
    }
}
