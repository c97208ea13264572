/*
 * Part of the dashboard window class. It gathers license and usage figures from the registry and
 * the tab view models into a FreemiumUserData record, and stores that record on a worker task. It
 * opens modal popups on the UI dispatcher and builds purchase URLs from registry values for the
 * upgrade flow. It also brings the main window forward onto the report or settings tab and handles
 * the title-bar buttons. Most handlers first send an analytics event through gaHelper and then
 * act. Each body sits in a try/catch that logs through Helper.WriteLogEntries and swallows the
 * exception, so a failure stops that action without reaching the caller.
 */
using Priroto.ModelHelper;
using Priroto.EllaLio.Helper;
using Priroto.EllaLio.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using GalveVel.Models;
using System.Windows.Controls.Primitives;
using GalveVel.ModelHelper;
using GalveVel.ViewModels;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Win32;
using static GalveVel.ModelHelper.Constants;
using System.Windows.Markup;

namespace GalveVel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class EllaLioDashboard : Window, INotifyPropertyChanged
    {
        #region "1. Screens"
        /// <summary>
        /// Builds the freemium user data from the registry and the current app state
        /// </summary>
        private FreemiumUserData GetFreemiumUserData(int toast)
        {
            // If reading the registry or a view model throws, the exception is logged and an empty
            // FreemiumUserData is returned instead of a half-filled one.
            try
            {
                // The key is opened writable (second argument true). If the subkey does not exist,
                // OpenSubKey returns null, the ?. reads below give null, and Convert.ToString
                // turns each of them into an empty string.
                var appRegistryKey = Registry.CurrentUser.OpenSubKey(ModelHelper.Constants.RegistryPath.UninstallEllaLioTimeVersionPath, true);
                var freeuser = new FreemiumUserData();

                freeuser.app_version = Convert.ToString(appRegistryKey?.GetValue(ModelHelper.Constants.ConfigKey.AppVersion));
                freeuser.GUID = Convert.ToString(appRegistryKey?.GetValue(ModelHelper.Constants.ConfigKey.GUID));
                freeuser.LicenseType = Convert.ToString(AppVersion);
                var userEmail = Convert.ToString(appRegistryKey?.GetValue("UserEmail"));
                freeuser.email = !(string.IsNullOrWhiteSpace(userEmail) || !ellaLioHelper.IsEmailValid(userEmail)) ? userEmail : configKeyHelper.GetAppValue(ModelHelper.Constants.ConfigKey.UserEmail);
                freeuser.email = !(string.IsNullOrWhiteSpace(userEmail) || !ellaLioHelper.IsEmailValid(userEmail)) ? freeuser.email : string.Empty;
                freeuser.cookiesLeftToClear = _trialDaysLeft;
                freeuser.fpChangesLeft = 0;
                freeuser.privacyScore = PrivacyScoreValue;
                freeuser.toast = toast;
                // totalCookies is the sum of the five per-browser cookie counts, for example 10 +
                // 0 + 25 + 3 + 0 = 38. When MyTracksTabViewModel is null, the field keeps its
                // default value.
                if (MyTracksTabViewModel != null)
                    freeuser.totalCookies = MyTracksTabViewModel.IECookieCount +
                                            MyTracksTabViewModel.EdgeCookieCount +
                                            MyTracksTabViewModel.ChromeCookieCount +
                                            MyTracksTabViewModel.FirefoxCookieCount +
                                            MyTracksTabViewModel.OperaCookieCount;
                // When DashboardTabViewModel is null, the ?. yields null and Convert.ToInt32 turns
                // that into 0, so the record reports zero blocked attempts rather than throwing.
                freeuser.trackingAttemptsBlocked = Convert.ToInt32(DashboardTabViewModel?.TotalTrackingAttempt);
                return freeuser;

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetFreemiumUserData", "Error");
            }
            // This line is reached only after an exception, so callers always receive a record and
            // never null.
            return new FreemiumUserData();
        }
        /// <summary>
        /// Returns at once. The snapshot is built and written on a thread-pool task, which means
        /// GetFreemiumUserData reads registry and view-model values off the UI thread.
        /// </summary>
        private void UpdateFreemiumUserData(int toast)
        {

            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        FreemiumUserData freeuser = GetFreemiumUserData(toast);
                        bool isUpdated = ellaLioHelper.UpdateUserRegistryForFreemium(freeuser);
                        // The write is tried at most five times: one first call plus up to four
                        // retries, with no pause between them. For example, if the first two calls
                        // fail and the third succeeds, the loop stops with Retrycount at 2. If all
                        // five fail, the record is dropped without an error.
                        int Retrycount = 4;
                        while (!isUpdated && Retrycount > 0)
                        {
                            Retrycount--;
                            isUpdated = ellaLioHelper.UpdateUserRegistryForFreemium(freeuser);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions inside the task are logged here as warnings. The outer catch
                        // only sees exceptions thrown while the task is being scheduled.
                        Helper.WriteLogEntries(ex, "UpdateFreemiumUserData - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateFreemiumUserData", "Error");
            }
        }
        /// <summary>
        /// Counts how many of the five browser toggles on BrowserTabViewModel are on, giving a
        /// result from 0 to 5. For example, IE and Chrome enabled gives 2. A null view model makes
        /// every check false, so the result is 0.
        /// </summary>
        private int BrowserObfuscationOnCount()
        {
            int count = 0;
            try
            {
                if (BrowserTabViewModel?.IsIEBrowserEnabled ?? false) count++;
                if (BrowserTabViewModel?.IsEdgeBrowserEnabled ?? false) count++;
                if (BrowserTabViewModel?.IsChromeBrowserEnabled ?? false) count++;
                if (BrowserTabViewModel?.IsOperaBrowserEnabled ?? false) count++;
                if (BrowserTabViewModel?.IsFireFoxBrowserEnabled ?? false) count++;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "BrowserObfuscationOnCount", "Error");
            }
            return count;
        }
        #endregion

        #region "2. CalloutActions"
        /// <summary>
        /// Dispatcher.Invoke runs the popup on the UI thread, so any thread can call this. The
        /// caller blocks until the dialog closes. Only a ShowDialog result of true opens the
        /// activation screen with PurchaseActivation; false or null does nothing more.
        /// </summary>
        private void ShowUpgradePopup(string title, string message)
        {
            try
            {

                Dispatcher.Invoke(new Action(() =>
                    {
                        EllaLio_UpgradePopup ap = new EllaLio_UpgradePopup(this, title, message, true)
                    {
                        Owner = this
                    };
                        bool? result = ap.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            OpenActivationScreen(ModelHelper.Constants.PurchaseURLParams.PurchaseActivation);
                        }
                    }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ShowUpgradePopup", "Error");
            }
        }

        private void OpenCookieWhitelistPopup()
        {
            try
            {
                // The whitelist dialog is shown synchronously on the UI thread. Only after it
                // closes is the privacy score recalculated through
                // UpdatePrivacyScoreFromViewModel, so the score takes in any whitelist changes
                // made in the dialog.
                Dispatcher.Invoke(new Action(() =>
                {
                    EllaLio_CookieWhitelistPopup cookieWhitelistWindow = new EllaLio_CookieWhitelistPopup(this, languageDictionary)
                    {
                        Owner = this
                    };
                    cookieWhitelistWindow.ShowDialog();
                    cookieWhitelistWindow = null;
                    UpdatePrivacyScoreFromViewModel();
                }));

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OpenCookieWhitelistPopup", "Error");
            }
        }

        private void ShowNotificationPopup(string title, string message, NotificationsType notificationType = NotificationsType.Info)
        {
            try
            {
                // Shows the notification dialog, which uses the Info type unless the caller passes
                // another one. The caller waits until the user dismisses it, because
                // Dispatcher.Invoke is synchronous and ShowDialog is modal.
                Dispatcher.Invoke(new Action(() =>
             {
                 EllaLio_Notifications ap = new EllaLio_Notifications(this, title, message, notificationType, true)
                 {
                     Owner = this
                 };
                 ap.ShowDialog();
             }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ShowNotificationPopup", "Error");
            }
        }
        private void OpenReportsTrackingHistory()
        {
            try
            {
                // The analytics label is the ipm_notification_1 screen name followed by a fixed
                // click suffix, so this event can be told apart from the settings click on the
                // same screen.
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.EventScreen.ipm_notification_1, ModelHelper.Constants.GAConfig.EventCategory.Screen,
                    ModelHelper.Constants.GAConfig.EventAction.General_Click, ModelHelper.Constants.GAConfig.EventScreen.ipm_notification_1 + "__see who's tracking me", string.Empty, GetGACDParameters("", ""));


                // Creates or opens a system-wide manual-reset event by name and sets it. Any other
                // handle on the same name then sees it as signalled until something resets it.
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_OpenAppSystemTray");
                waitHandle.Set();

                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    // Owned windows, and windows owned by them, are closed first, so no leftover
                    // dialog stays on top when the main window is restored.
                    CloseChildWindows(Application.Current.MainWindow);
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    // Sleeps 500 ms on the thread pool, then runs the continuation on the captured
                    // synchronization context to activate and focus the window. Setting Topmost to
                    // true and then false brings the window to the front without leaving it pinned
                    // above others. FromCurrentSynchronizationContext throws when the calling
                    // thread has no context, so this must be called from the UI thread or the
                    // outer catch logs the failure.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(500);

                    }).ContinueWith(prev =>
                    {
                        try
                        {

                            Application.Current.MainWindow.Activate();
                            Application.Current.MainWindow.Focus();
                            Application.Current.MainWindow.Topmost = true;
                            Application.Current.MainWindow.Topmost = false;

                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "OpenReportsTrackingHistory - ContinueWith", "Warning");
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                // The report tab is selected even when Application.Current or its MainWindow is
                // null. SelectedTabItemIndex 0 is the same sub-view that ViewAllTrackingActivity
                // selects.
                tabItmReport.IsSelected = true;
                SelectedTabItemIndex = 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "OpenReportsTrackingHistory", "Error");
            }
        }
        private void OpenSettingView()
        {
            try
            {
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.EventScreen.ipm_notification_1, ModelHelper.Constants.GAConfig.EventCategory.Screen,
                    ModelHelper.Constants.GAConfig.EventAction.General_Click, ModelHelper.Constants.GAConfig.EventScreen.ipm_notification_1 + "__change how often i see these messages", string.Empty, GetGACDParameters("", ""));

                // The activation key is checked in the registry first, so that ActivationCode is
                // read from config after any registry value has been applied.
                CheckActivationKeyInRegistry();
                ActivationCode = configKeyHelper.GetAppValue(ModelHelper.Constants.ConfigKey.ActivationKey);
                int previousScoreValue = PrivacyScoreValue;

                // Only windows owned directly by the main window are closed here. Unlike
                // CloseChildWindows, their own owned windows are not closed first.
                foreach (var window in Application.Current.MainWindow.OwnedWindows)
                {
                    (window as Window).Close();
                }

                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "AV-GLOBAL_OpenAppSystemTray");
                waitHandle.Set();

                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.ShowInTaskbar = true;
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                    Application.Current.MainWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(500);
                    }).ContinueWith(prev =>
                    {
                        try
                        {
                            Application.Current.MainWindow.Activate();
                            Application.Current.MainWindow.Focus();
                            Application.Current.MainWindow.Topmost = true;
                            Application.Current.MainWindow.Topmost = false;

                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "EllaLioDashboard => OpenSettingView - Task", "Warning");
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                // The settings tab is selected after the window has been brought forward. The
                // activation and focus step runs later, after the 500 ms delay.
                TabItemSettings.IsSelected = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => OpenSettingView", "Error");
            }
        }
        /// <summary>
        /// Builds the purchase URL for the current version and optionally opens it in a browser,
        /// then always shows the activation screen. Each URL needs the GUID and activation key from
        /// the uninstall registry key and a base address from the app registry key.
        /// </summary>
        private void UpgradeNow(ProtectionContent paramUrl)
        {
            try
            {
                var registryKey = RegistryHelper.InitializeRegistry();
                var appDetails = new Dictionary<string, string>
                {
                    { "PurchaseURL3",""}
                };
                //Read activation key from Ellalio Registry
                var uninstallPathKey = Registry.CurrentUser.OpenSubKey(ModelHelper.Constants.RegistryPath.UninstallEllaLioTimeVersionPath);
                // A missing ActivationKey becomes null, which concatenates as an empty query
                // value. GUID is read without ?., so if it is missing a NullReferenceException is
                // thrown and logged, and no browser or activation screen opens.
                string activationKey = uninstallPathKey.GetValue("ActivationKey")?.ToString();
                string guidNumber = uninstallPathKey.GetValue("GUID").ToString();
                uninstallPathKey.Close();

                // ReadRegistryKey fills only the PurchaseURL3 entry of the dictionary.
                // PurchaseURL1 and PurchaseURL2 are read straight from the key below, and they
                // throw if absent.
                ellaLioRegistryHelper.ReadRegistryKey(ref appDetails, registryKey);
                string freeEliteUrl = appDetails["PurchaseURL3"].ToString();
                // The three candidate URLs share one query shape. With base B, GUID G and key K,
                // each becomes B?guid=G&activation_key=K.
                string standardURL = registryKey.GetValue("PurchaseURL2").ToString() + "?guid=" + guidNumber + "&activation_key=" + activationKey;
                string vpnUrl = registryKey.GetValue("PurchaseURL1").ToString() + "?guid=" + guidNumber + "&activation_key=" + activationKey;
                string defaultURL = freeEliteUrl + "?guid=" + guidNumber + "&activation_key=" + activationKey;

                // For FreeStandard or FreeUnlimited, Dashboard.IsToUpgradeVPN picks standardURL
                // when true and vpnUrl when false. Every other version keeps the
                // PurchaseURL3-based URL.
                defaultURL = (Dashboard.AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeStandard || Dashboard.AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeUnlimited) ? Dashboard.IsToUpgradeVPN ? standardURL : vpnUrl : defaultURL;

                string purchaseValue = (Dashboard.AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeStandard || Dashboard.AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeUnlimited) ? Dashboard.IsToUpgradeVPN ? PurchaseURLParams.FreeElite : PurchaseURLParams.FreeStandard : PurchaseURLParams.StandardVPN;
                string upgradePurchaseValue = (Dashboard.AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeStandard || Dashboard.AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeUnlimited) ? Dashboard.IsToUpgradeVPN ? PurchaseURLParams.UpgradeNow : PurchaseURLParams.Unlock : PurchaseURLParams.UpgradeNow;

                gaHelper.EventActionCallout(CurrentScreenName, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.External_Click,
                    ModelHelper.Constants.GAConfig.EventLabel.buy_now_free_elite, string.Empty, GetGACDParameters("", ""));

                // The URL choice above reads Dashboard.IsToUpgradeVPN before this assignment. The
                // tag passed to OpenPurchaseLink uses the value set here: StandardVPN for the two
                // free versions and FreeStandard for any other version.
                IsToUpgradeVPN = AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeStandard || AppVersion == ModelHelper.EnumHelper.EllaLioVersion.FreeUnlimited;
                if (paramUrl.OpenLink)
                {
                    string purchaseUrl = ellaLioHelper.OpenPurchaseLink(defaultURL, paramUrl.ParamUrl, paramUrl.TermUrl, IsToUpgradeVPN ? PurchaseURLParams.StandardVPN : PurchaseURLParams.FreeStandard);
                    // The browser is launched on a pool task so the UI thread does not wait. A
                    // launch failure is logged as a warning and does not stop the activation
                    // screen.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            ellaLioHelper.LaunchBrowserForSearch(purchaseUrl);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "EllaLioDashboard => UpgradeNow - Task", "Warning");
                        }
                    });
                }

                // The activation screen opens with ParamUrl whether or not the purchase link was
                // launched above.
                OpenActivationScreen(paramUrl.ParamUrl);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => UpgradeNow", "Error");
            }
        }
        private void ImprovePrivacyCondition()
        {
            try
            {

                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Dashboard, ModelHelper.Constants.GAConfig.EventCategory.Screen,
                                                      ModelHelper.Constants.GAConfig.EventAction.Destination_Click, ModelHelper.Constants.GAConfig.EventLabel.improve_my_privacy_condition, string.Empty, GetGACDParameters("", ""));

                // The report screenview event is sent only when the report sub-index is already 2
                // before the switch, in addition to the click event above.
                if (ReportTabViewModel != null && SelectedTabItemIndex == 2)
                {
                    gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_privacyscore, GetGACDParameters("", ""));
                }

                // Clears the dashboard tab, selects the report tab, and moves to sub-index 2 only
                // when the report view model exists.
                tabItmDashboard.IsSelected = false;
                tabItmReport.IsSelected = true;
                if (ReportTabViewModel != null) SelectedTabItemIndex = 2;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ImprovePrivacyCondition", "Error");
            }
        }
        private void ExpandTrackingDetailAction(TrackingDetails details)
        {
            try
            {
                // The screenview and click events are recorded before the popup opens, so they are
                // logged even if the popup fails to open.
                gaHelper.ScreenviewCallout("tracker details", GetGACDParameters("", ""));
                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.EventScreen.Dashboard, ModelHelper.Constants.GAConfig.EventCategory.Screen,
                                                      ModelHelper.Constants.GAConfig.EventAction.General_Click, ModelHelper.Constants.GAConfig.EventScreen.Dashboard + "__tracker details", string.Empty, GetGACDParameters("", ""));


                // Created and shown directly, without the dispatcher, so this must run on the UI
                // thread.
                EllaLio_TrackingDetailPopup window = new EllaLio_TrackingDetailPopup(this, details);
                window.Owner = this;
                window.ShowDialog();
                // The exit event is logged only when the popup reports CloseClicked. Any other way
                // of closing the popup records nothing.
                if (window.DlgResult == AlertDialogResult.CloseClicked) gaHelper.EventActionCallout("tracker details", ModelHelper.Constants.GAConfig.EventCategory.Screen,
                                                      ModelHelper.Constants.GAConfig.EventAction.General_Click, "tracker details" + "__screen exit", string.Empty, GetGACDParameters("", ""));

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ExpandTrackingDetailAction", "Error");
            }
        }
        private void UpgradeNowSettingsAction()
        {
            // Opens the activation screen with the Settings parameter. There is no try/catch or
            // analytics event here, so any exception from OpenActivationScreen goes to the caller.
            OpenActivationScreen(PurchaseURLParams.Settings);
        }
        private void ViewAllTrackingActivity()
        {
            try
            {

                gaHelper.EventActionCallout(ModelHelper.Constants.GAConfig.Screenview.Dashboard, ModelHelper.Constants.GAConfig.EventCategory.Screen,
                                                      ModelHelper.Constants.GAConfig.EventAction.Destination_Click, ModelHelper.Constants.GAConfig.EventLabel.view_full_report, string.Empty, GetGACDParameters("", ""));

                // The tracking-activities screenview is sent only when the report sub-index is
                // already 0. The tab switch and index change below happen in every case.
                if (ReportTabViewModel != null && SelectedTabItemIndex == 0)
                {
                    gaHelper.ScreenviewCallout(ModelHelper.Constants.GAConfig.Screenview.Reports_trackingactivities, GetGACDParameters("", ""));
                }

                tabItmDashboard.IsSelected = false;
                tabItmReport.IsSelected = true;
                if (ReportTabViewModel != null) SelectedTabItemIndex = 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ViewAllTrackingActivity", "Error");
            }
        }
        #endregion

        #region "3. TitleBarControl"
        private void lnkSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                gaHelper.EventActionCallout(CurrentScreenName, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Destination_Click_Support,
                                                      ModelHelper.Constants.GAConfig.EventLabel.question_mark, string.Empty, GetGACDParameters("", ""));

                // Reads InstallerLanguage from the app registry key through ReadRegistryKey before
                // the support popup is created.
                var registryKey = RegistryHelper.InitializeRegistry();
                var appDetails = new Dictionary<string, string>
                {
                    { "InstallerLanguage",""}
                };
                ellaLioRegistryHelper.ReadRegistryKey(ref appDetails, registryKey);
                // An empty or non-numeric InstallerLanguage makes Convert.ToInt32 throw a
                // FormatException. That is logged, and the support popup is not shown.
                int language = Convert.ToInt32(appDetails["InstallerLanguage"].ToString());

                EllaLio_SupportPopup window = new EllaLio_SupportPopup(this)
                {
                    Owner = this
                };
                window.ShowDialog();

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => lnkSuuport_Click", "Error");
            }
        }
        private void btnCloseApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string labelName = ModelHelper.Constants.GAConfig.EventLabel.app_exit;
                // While onboarding is not Done, the screen name is recomputed and the label
                // becomes that name plus "__exit". For example, a screen named welcome gives
                // welcome__exit.
                if (OnboardingStep != ModelHelper.OnboardingSteps.Done)
                {
                    CurrentScreenName = SetOnboardingScreenName();
                    labelName = CurrentScreenName + "__exit";
                }
                gaHelper.EventActionCallout(CurrentScreenName, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Exit,
                                                      labelName, string.Empty, GetGACDParameters("", ""));
                // Close runs after the analytics call, so the exit event is queued before the
                // window starts closing.
                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => OnWindowStateChanged", "Error");
            }

        }
        private void btnMinimizeApp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window is minimized before the event is sent. During onboarding, the label
                // also ends in "__exit", the same as for the close button.
                WindowState = WindowState.Minimized;
                ShowInTaskbar = true;
                string labelName = ModelHelper.Constants.GAConfig.EventLabel.app_minimize;
                if (OnboardingStep != ModelHelper.OnboardingSteps.Done)
                {
                    CurrentScreenName = SetOnboardingScreenName();
                    labelName = CurrentScreenName + "__exit";
                }
                gaHelper.EventActionCallout(CurrentScreenName, ModelHelper.Constants.GAConfig.EventCategory.System, ModelHelper.Constants.GAConfig.EventAction.Minimize,
                                                      labelName, string.Empty, GetGACDParameters("", ""));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => OnWindowStateChanged", "Error");
            }
        }
        private void ButtonResize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggles between Normal and Maximized. Any state other than Normal, including
                // Minimized, goes to Normal.
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }
                ShowInTaskbar = true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ButtonResize_Click", "Error");
            }
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // ButtonResize is checked for any state other than Normal and unchecked for
                // Normal.
                if (WindowState == WindowState.Normal)
                {
                    ButtonResize.IsChecked = false;
                }
                else
                {
                    ButtonResize.IsChecked = true;
                }

                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => MainWindow_SizeChanged", "Error");
            }
        }

        /// <summary>
        /// Closes owned windows two levels deep: each child's own owned windows first, then the
        /// child itself. Windows deeper than that are left to their owners' Close. A null mainWnd
        /// does nothing.
        /// </summary>
        private void CloseChildWindows(Window mainWnd)
        {
            try
            {
                if (mainWnd != null)
                {
                    foreach (Window wnd in mainWnd.OwnedWindows)
                    {
                        if (wnd?.OwnedWindows?.Count > 0)
                        {
                            foreach (Window w in wnd.OwnedWindows)
                            {
                                w?.Close();
                            }
                        }
                        wnd?.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => CloseChildWindows", "Error");
            }
        }
        private void btnTestIPM_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Calls ipmHelper.IpmExecute with both arguments null, on demand from this button,
                // and logs any exception.
                ipmHelper.IpmExecute(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnTestIPM_Click", "Error");
            }
        }

        private void ButtonBuyNowOnHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands UpgradeNow the TopNav and UpgradeNow purchase parameters together with
                // true, and UpgradeNow does the URL building and navigation.
                ProtectionContent obj = new ProtectionContent(PurchaseURLParams.TopNav, PurchaseURLParams.UpgradeNow, true);
                UpgradeNow(obj);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ButtonBuyNowOnHeader_Click", "Error");
            }

        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left mouse button is not
                // pressed. That case is caught and logged instead of reaching WPF.
                DragMove();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => Window_MouseLeftButtonDown", "Error");
            }
        }
        #endregion
    }
}
