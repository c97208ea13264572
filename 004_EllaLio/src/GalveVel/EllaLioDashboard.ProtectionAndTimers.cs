namespace GalveVel
{
    using Ekc;
    using Hardcodet.Wpf.TaskbarNotification;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using Priroto.ModelHelper;
    using Priroto.EllaLio;
    using Priroto.EllaLio.Helper;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Resources;
    using System.Windows.Threading;
    using GalveVel.Models;
    using RestoreBackupData = EllaLio.Models.RestoreBackupData;
    using GalveVel.ModelHelper;
    using GalveVel.ViewModels;
    using static GalveVel.ModelHelper.EnumHelper;

    /// <summary>
    /// Interaction logic for EllaLioDashboard.xaml
    /// </summary>
    public partial class EllaLioDashboard : Window
    {
        #region Private Functions

        /// <summary>
        /// Replays a JSON backup saved under the RestoreBackupData config key, at most once. A
        /// blank value, or the marker "Done" in any case with surrounding spaces, means nothing is
        /// pending. Once the backup is applied the marker is written back, so later calls do
        /// nothing.
        /// </summary>
        public void RestoreDataOnLicenseUpgrade()
        {
            try
            {
                string backupData = Convert.ToString(configKeyHelper.GetAppValue(Constants.ConfigKey.RestoreBackupData));
                if (!string.IsNullOrWhiteSpace(backupData) && backupData.ToLower().Trim() != "done")
                {
                    // A malformed backup throws here and lands in the catch, which still writes
                    // "Done", so a bad backup is not retried on every later call.
                    RestoreBackupData data = JsonConvert.DeserializeObject<RestoreBackupData>(backupData);
                    // Mini builds skip cookie intervals and dark-web monitoring entirely, but
                    // still reach the VPN check and the "Done" marker below.
                    if (AppVersion != EllaLioVersion.Mini)
                    {
                        // Each browser gets the same two steps in the same order: store the
                        // restored interval in config, then reschedule that browser's live timer
                        // with the same value, so the saved setting and the running timer agree.
                        configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalCH, Convert.ToString(data.CookieClearIntervalCH));
                        SetBrowsersSchedulingTimer(AllowedBrowsers.GoogleChrome, data.CookieClearIntervalCH);

                        configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalFF, Convert.ToString(data.CookieClearIntervalFF));
                        SetBrowsersSchedulingTimer(AllowedBrowsers.MozillaFirefox, data.CookieClearIntervalFF);

                        configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalEdge, Convert.ToString(data.CookieClearIntervalEdge));
                        SetBrowsersSchedulingTimer(AllowedBrowsers.MicrosoftEdge, data.CookieClearIntervalEdge);

                        configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalIE, Convert.ToString(data.CookieClearIntervalIE));
                        SetBrowsersSchedulingTimer(AllowedBrowsers.InternetExplorer, data.CookieClearIntervalIE);

                        configKeyHelper.Update(Constants.ConfigKey.CookieClearIntervalOpera, Convert.ToString(data.CookieClearIntervalOpera));
                        SetBrowsersSchedulingTimer(AllowedBrowsers.Opera, data.CookieClearIntervalOpera);

                        // The cookie removal details are reloaded only when that tab is showing,
                        // so a visible tab reflects the restored intervals at once.
                        if (tabItmCookieRemoval.IsSelected)
                            MyTracksTabViewModel.LoadCookieRemovalDetails();

                        // Only an enabled flag in the backup triggers the remote update. A
                        // disabled flag leaves the current DWSEmailMonitoringEnabled setting
                        // unchanged.
                        if (data.DWSEmailMonitoringEnabled)
                        {
                            //save DWS email monitor status
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    // Runs off the UI thread. The email comes from config and the
                                    // GUID from the registry key, and the helper's boolean result
                                    // becomes the task's result.
                                    DWSHelper dwsHelper = new DWSHelper();
                                    string email = configKeyHelper.GetAppValue(Constants.ConfigKey.DWSEmailMonitor);
                                    string guid = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(Constants.ConfigKey.GUID));
                                    return dwsHelper.DarkWebScanUpdateEmailMonitor(email, guid, data.DWSEmailMonitoringEnabled);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "RestoreDataOnLicenseUpgrade - Task", "Warning");
                                    // On failure the task yields false, so the continuation stores
                                    // "False" as the monitoring state.
                                    return false;
                                }
                            }).ContinueWith(prev =>
                            {
                                try
                                {
                                    // prev.Result is the boolean from the task above, saved as
                                    // "True" or "False".
                                    configKeyHelper.Update(Constants.ConfigKey.DWSEmailMonitoringEnabled, prev.Result.ToString());
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "RestoreDataOnLicenseUpgrade - ContinueWith", "Warning");
                                }
                            });

                        }
                    }

                    // VPN settings are restored only on Elite builds, and only when the backed-up
                    // network state equals the latched enum value cast to int.
                    if (AppVersion == EllaLioVersion.Elite && data.VpnNetworkState == (int)VpnState.latched)
                    {
                        configKeyHelper.Update(Constants.ConfigKey.VPNEndpointSelected, data.VPNEndpointSelected);
                        configKeyHelper.Update(Constants.ConfigKey.VpnNetworkState, Convert.ToString(data.VpnNetworkState));
                        // The null-conditional call skips the reload when the VPN tab's view model
                        // has not been created, but the config values are already saved.
                        VPNTabViewModel?.LoadVpnTabDetails(true);
                    }
                    // Written only after every restore step above has run, whether or not the
                    // background DWS task has finished yet.
                    configKeyHelper.Update(Constants.ConfigKey.RestoreBackupData, "Done");
                }
            }
            catch (Exception ex)
            {
                // Marks the backup as done even when restoring failed partway, so any settings
                // applied before the exception stay applied and the rest are not tried again.
                configKeyHelper.Update(Constants.ConfigKey.RestoreBackupData, "Done");
                Helper.WriteLogEntries(ex, "EllaLioDashboard => RestoreDataOnLicenseUpgrade", "Error");
            }
        }

        /// <summary>
        /// Method to ask user to install browser chrome. Will also check for If Fingerprint is off
        /// </summary>
        private void BrowserExtensionEnableFunctionality(bool isHowToSeenShownToTheUser)
        {
            try
            {
                BrowserStatus status = new BrowserStatus();
                bfp = new BrowserFingerprinting();

                // The helper's result replaces the freshly built status, which reports the
                // browsers where the extension is installed.
                status = ellaLioHelper.GetExtensionBrowserInstallationStatus();

                Dictionary<AllowedBrowsers?, string> dict = new Dictionary<AllowedBrowsers?, string>();
                // Each flag is narrowed to "installed but extension not enabled": Chrome stays
                // true only if its extension check against the configured ID returns false. The
                // Edge and IE flags are left as the helper set them.
                status.Chrome = status.Chrome && !bfp.IsChromeExtensionEnabled(Constants.ConfigKey.ChromeExtensionID);
                status.Opera = status.Opera && !bfp.IsOperaExtensionEnabled(Constants.ConfigKey.OperaExtensionID);
                status.Firefox = status.Firefox && !bfp.IsFirefoxExtensionEnabled(Constants.ConfigKey.FirefoxExtensionID);
                // When isHowToSeenShownToTheUser is false the dictionary stays empty, so no popup
                // and no fingerprint follow-up happen at all.
                if (status.Chrome && isHowToSeenShownToTheUser)
                {
                    dict.Add(AllowedBrowsers.GoogleChrome, Constants.ConfigKey.ChromeExtensionID);
                }
                if (status.Firefox && isHowToSeenShownToTheUser)
                {
                    dict.Add(AllowedBrowsers.MozillaFirefox, Constants.ConfigKey.FirefoxExtensionID);
                }
                if (status.Opera && isHowToSeenShownToTheUser)
                {
                    dict.Add(AllowedBrowsers.Opera, Constants.ConfigKey.OperaExtensionID);
                }

                // The instruction popup is shown once, for all listed browsers, and is modal, so
                // the per-browser follow-ups below start only after the user closes it.
                if (dict.Any())
                {
                    OpenExtensionInstructionPopup(status);
                    foreach (var browserToBeUpdated in dict)
                    {
                        // Each call starts its own background check and returns without waiting
                        // for it, so the browsers are checked independently.
                        ObfuscateBrowserFingerprint(browserToBeUpdated);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => BrowserExtensionEnableFunctionality", "Error");
            }
        }

        /// <summary>
        /// Marshals to the dashboard's dispatcher with Invoke, so a caller on any thread is blocked
        /// until the instruction dialog closes.
        /// </summary>
        public void OpenExtensionInstructionPopup(BrowserStatus status)
        {
            try
            {
                Dashboard.Dispatcher.Invoke(new Action(() =>
                {
                    // The dashboard is passed in as well as set as Owner, so the dialog can call
                    // back into this window.
                    EllaLio_ExtensionInstruction ellaLio_ExtensionInstruction = new EllaLio_ExtensionInstruction(status, this) { Owner = Dashboard };
                    ellaLio_ExtensionInstruction.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => OpenExtensionInstructionPopup", "Error");
            }
        }

        /// <summary>
        /// Method to check If Browser Fingerprint is turned off
        /// </summary>
        /// <param name="browser">Browser Name</param>
        public bool ObfuscateBrowserFingerprint(KeyValuePair<AllowedBrowsers?, string> browser, bool isToOpenBrowsersTab = false)
        {
            // Checks in the background whether the extension for one browser is now enabled. If it
            // is, the method tells the user to restart that browser and, for Chrome, Edge and
            // Opera, updates the browser's preference file.
            try
            {
                bool response = false;
                // Set inside the background task and read by the continuation to choose which
                // preference file, if any, to update.
                string browserToBeUpdated = string.Empty;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The extension ID in browser.Value is checked with the check that
                        // matches the browser key.
                        bool browserToBeRefreshed = ellaLioHelper.IsBrowserExtensionEnabled(browser.Key, browser.Value);

                        if (browserToBeRefreshed)
                        {
                            browserToBeUpdated = browser.Key.ToString();
                        }

                        return browserToBeRefreshed;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "EllaLioDashboard => ObfuscateBrowserFingerprint", "Error");
                        return false;
                    }
                }).ContinueWith(prev =>
                {
                    try
                    {
                        response = prev.Result;
                        // Nothing is shown or written when the extension is still off or the check
                        // threw, because both cases produce false.
                        if (prev.Result)
                        {
                            Dashboard.Dispatcher.Invoke(new Action(() =>
                            {
                                // Switching to the browsers tab is optional, and is done before
                                // the notification so the dialog opens over that tab.
                                if (isToOpenBrowsersTab) OpenBrowsersTab();

                                string title = string.Empty;
                                // The title is looked up in the language dictionary per browser. A
                                // key not listed here, such as a null key, leaves the title empty.
                                switch (browser.Key)
                                {
                                    case AllowedBrowsers.GoogleChrome:
                                        title = Convert.ToString(languageDictionary[Constants.ApplicationConst.GoogleChromeMessage]);
                                        break;
                                    case AllowedBrowsers.MozillaFirefox:
                                        title = Convert.ToString(languageDictionary[Constants.ApplicationConst.MozillaFirefoxMessage]);
                                        break;
                                    case AllowedBrowsers.Opera:
                                        title = Convert.ToString(languageDictionary[Constants.ApplicationConst.OperaMessage]);
                                        break;
                                    case AllowedBrowsers.InternetExplorer:
                                        title = Convert.ToString(languageDictionary[Constants.ApplicationConst.InternetExplorerMessage]);
                                        break;
                                    case AllowedBrowsers.MicrosoftEdge:
                                        title = Convert.ToString(languageDictionary[Constants.ApplicationConst.MicrosoftEdgeMessage]);
                                        break;
                                }
                                // The browser key is passed to the notification as its integer
                                // enum value, alongside the localized restart message.
                                EllaLio_Notifications settingsWindow = new EllaLio_Notifications(Dashboard, title, Convert.ToString(languageDictionary[Constants.ApplicationConst.PleaseRestartBrowserMessage]), NotificationsType.Info, (int)browser.Key) { Owner = Dashboard };
                                settingsWindow.ShowDialog();
                            }));
                            // Only Chrome, Edge and Opera get a preference update, and only when
                            // their preference file exists. The three checks compare against the
                            // enum name saved by the background task, so at most one of them
                            // matches.
                            if (browserToBeUpdated == AllowedBrowsers.GoogleChrome.ToString() && File.Exists(Constants.GoogleChromePreferenceFilePath)) BrowserJSONHelper.UpdateChromePreferences("activeBrowserMongoose", browserToBeUpdated, Constants.GoogleChromePreferenceFilePath);
                            if (browserToBeUpdated == AllowedBrowsers.MicrosoftEdge.ToString() && File.Exists(Constants.MicrosoftEdgePreferenceFilePath)) BrowserJSONHelper.UpdateChromePreferences("activeBrowserMongoose", browserToBeUpdated, Constants.MicrosoftEdgePreferenceFilePath);
                            if (browserToBeUpdated == AllowedBrowsers.Opera.ToString() && File.Exists(Constants.OperaPreferenceFilePath)) BrowserJSONHelper.UpdateChromePreferences("activeBrowserMongoose", browserToBeUpdated, Constants.OperaPreferenceFilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "EllaLioDashboard => ObfuscateBrowserFingerprint", "Error");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
                return response;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ObfuscateBrowserFingerprint", "Error");
                return false;
            }
        }

        /// <summary>
        /// Dictionary for setting the language at the startup based on the installer language details
        /// </summary>
        public void SetLanguageDictionary()
        {
            try
            {
                // Prefills the InstallerLanguage key with an empty default, and the registry
                // helper fills in whatever value the installer stored.
                RegistryKey registryKey = RegistryHelper.InitializeRegistry();

                Dictionary<string, string> dicRegistry = new Dictionary<string, string>();

                dicRegistry.Add("InstallerLanguage", "");

                ellaLioRegistryHelper.ReadRegistryKey(ref dicRegistry, registryKey);
                AppLanguage = EllaLioLanguages.English;
                // Windows locale ID 1033 is used when the registry value is blank. A non-numeric
                // value throws in Convert.ToInt32, and the catch then leaves AppLanguage English
                // with no dictionary merged.
                int language = 1033;
                if (!string.IsNullOrWhiteSpace(dicRegistry["InstallerLanguage"]))
                    language = Convert.ToInt32(dicRegistry["InstallerLanguage"].ToString());
                #region assignLanguageDictionary

                languageDictionary = new ResourceDictionary();
                // Example: a stored "1031" selects StringResource.de.xaml, hides the browser info
                // and phone number sections, and sets German. An unlisted ID such as 1046 falls to
                // the default branch and loads English.
                switch (language)
                {
                    case 1033:
                        //English
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.xaml", UriKind.Relative);
                        // The English branches set only browser-info visibility and leave
                        // IsPhoneNumberDetailSectionVisible at whatever value it already had.
                        IsBrowserInfoSectionVisible = true;
                        AppLanguage = EllaLioLanguages.English;
                        break;
                    case 1031:
                        //German
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.de.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.German;
                        break;
                    case 1036:
                        //French
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.fr.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.French;
                        break;
                    case 1041:
                        //Japenese
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.ja.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Japanese;
                        break;
                    case 1049:
                        //Russian
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.ru.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Russian;
                        break;
                    case 2052:
                        //Chinese
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.zh.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Chinese;
                        break;
                    case 1034:
                        //Spanish
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.es.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Spanish;
                        break;
                    case 1040:
                        //Italian
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.it.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Italian;
                        break;
                    case 1043:
                        //Dutch
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.nl.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Dutch;
                        break;
                    case 1045:
                        //Polish
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.pl.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = false;
                        IsPhoneNumberDetailSectionVisible = false;
                        AppLanguage = EllaLioLanguages.Polish;
                        break;
                    // Any locale ID not matched above is treated exactly like 1033.
                    default:
                        //English
                        languageDictionary.Source = new Uri("..\\Resources\\StringResource.xaml", UriKind.Relative);
                        IsBrowserInfoSectionVisible = true;
                        AppLanguage = EllaLioLanguages.English;
                        break;
                }

                //Application window width and height according to each language XAML controls
                this.Resources.MergedDictionaries.Add(languageDictionary);
                // Window size and left panel width are looked up per language, so this must follow
                // the switch that sets AppLanguage.
                AppDimension appDimension = ellaLioHelper.GetApplicationDimensionByLanguage(AppLanguage, out double leftPanelWidth);
                AppWindowWidth = appDimension.Width;
                AppWindowHeight = appDimension.Height;
                LeftPanelWidth = leftPanelWidth;

                #endregion
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SetLanguageDictionary", "Error");
            }
        }

        /// <summary>
        /// Writes the application directory path into the Chrome extension messaging host file
        /// </summary>
        public void SetChromeExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                // The file path is built by plain concatenation, so appDirectoryPath is expected
                // to have no trailing backslash.
                string jsonFilePath = appDirectoryPath + "\\Support\\ChromeExtension\\com.google.chrome.example.echo-win.json";
                if (File.Exists(jsonFilePath))
                {
                    string jsonContent = File.ReadAllText(jsonFilePath);
                    // The rewrite happens only while the placeholder is still in the file, so
                    // after one successful write, later calls leave the file unchanged.
                    if (jsonContent.Contains("#ellaliochrome"))
                    {
                        // Backslashes are doubled because JSON escapes them inside strings:
                        // C:\App\EllaLio becomes C:\\App\\EllaLio in the file.
                        jsonContent = jsonContent.Replace("#ellaliochrome", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(jsonFilePath, jsonContent);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SetChromeExtensionJsonFile", "Error");
            }
        }

        /// <summary>
        /// Writes the application directory path into the Firefox extension messaging host file
        /// </summary>
        public void SetMozillaExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                // Same placeholder rewrite as the Chrome host file, using the Firefox messaging
                // file and its own token.
                string jsonFilePath = appDirectoryPath + "\\Support\\MozillaExtension\\messanger.json";
                if (File.Exists(jsonFilePath))
                {
                    string jsonContent = File.ReadAllText(jsonFilePath);
                    if (jsonContent.Contains("#ellaliomozilla"))
                    {
                        // The path is escaped the same way as for Chrome, so the rewritten file
                        // stays valid JSON.
                        jsonContent = jsonContent.Replace("#ellaliomozilla", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(jsonFilePath, jsonContent);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SetMozillaExtensionJsonFile", "Error");
            }
        }

        /// <summary>
        /// Writes the application directory path into the Opera extension messaging host file
        /// </summary>
        public void SetOperaExtensionJsonFile(string appDirectoryPath)
        {
            try
            {
                // Opera uses its own host file name and its own placeholder token, but the same
                // one-time rewrite.
                string jsonFilePath = appDirectoryPath + "\\Support\\OperaExtension\\com.google.chrome.example.echo-win1.json";
                if (File.Exists(jsonFilePath))
                {
                    string jsonContent = File.ReadAllText(jsonFilePath);
                    if (jsonContent.Contains("#ellalioopera"))
                    {
                        // Each of the three host files is patched independently, so a missing file
                        // for one browser does not affect the others.
                        jsonContent = jsonContent.Replace("#ellalioopera", appDirectoryPath.Replace("\\", "\\\\"));
                        File.WriteAllText(jsonFilePath, jsonContent);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "SetOperaExtensionJsonFile", "Error");
            }
        }

        /// <summary>
        /// Does nothing until onboarding has reached Done. After that, the privacy score is
        /// recalculated every time, while the balloon appears only when fingerprint notifications
        /// are turned on.
        /// </summary>
        public void ShowNotifyBallonAndUpdatePrivacyScore(string message, string type)
        {
            try
            {
                if (OnboardingStep == OnboardingSteps.Done)
                {
                    if (IsFingerprintNotify)
                    {
                        // The balloon is raised on the dashboard's dispatcher, so this method can
                        // be called from a background thread.
                        Dashboard.Dispatcher.Invoke(new Action(() =>
                        {
                            EllaLioNotifyMe(message, type);
                        }));
                    }
                    PrivacyScoreValue = ellaLioHelper.GetPrivacyScore();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ShowNotifyBallonAndUpdatePrivacyScore", "Error");
            }
        }

        /// <summary>
        /// Show Notify BubbleTip
        /// </summary>
        /// <param name="message"></param>

        public void EllaLioNotifyMe(string message, string type)
        {
            try
            {
                // The taskbar icon is looked up from resources on every call. If the resource is
                // missing, FindResource throws and the balloon is only logged as an error.
                notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                notifyIcon.ShowBalloonTip("EllaLio", message, type, BalloonIcon.Info);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioNotifyMe", "Error");
            }
        }

        /// <summary>
        /// To Show Prompt Popup
        /// </summary>
        /// <param name="functionality"></param>
        private bool? ShowEllaLioPromptPopup(string functionality, string header1Text, string header2Text, string header3Text, string inputGhostText, string buttonContentText)
        {
            // Starts as false, so a dispatcher failure returns false just like a cancelled dialog,
            // while null is possible only as a ShowDialog result.
            bool? popupResult = false;
            try
            {
                // Invoke blocks until the dialog closes, so popupResult holds the dialog's
                // result when it is returned.
                Dashboard.Dispatcher.Invoke(new Action(() =>
                {

                    EllaLio_PromptPopup ellaLio_PromptPopup = new EllaLio_PromptPopup(functionality, Dashboard, languageDictionary, header1Text, header2Text, header3Text, inputGhostText, buttonContentText) { Owner = Dashboard };
                    popupResult = ellaLio_PromptPopup.ShowDialog();
                }));
                return popupResult;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ShowEllaLioPromptPopup", "Error");
                return popupResult;
            }
        }

        /// <summary>
        /// Update Application Version based on version
        /// </summary>
        /// <param name="ellaLioVersion"></param>
        private void UpdateApplicationVersion(EllaLioVersion ellaLioVersion)
        {
            try
            {
                // Only stores the version. Code that reads AppVersion elsewhere picks up the
                // change the next time it runs.
                AppVersion = ellaLioVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => UpdateApplicationVersion", "Error");
            }
        }

        public void ShowEllaLioNotification(string _title, string _message, NotificationsType _notification = NotificationsType.Info)
        {
            try
            {
                // Uses BeginInvoke, so unlike the other dialogs here the caller does not wait for
                // the notification to close.
                Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                {

                    EllaLio_Notifications ellaLio_Notifications = new EllaLio_Notifications(Dashboard, _title, _message, _notification) { Owner = Dashboard };
                    ellaLio_Notifications.ShowDialog();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => ShowEllaLioNotification", "Error");
            }
        }


        #endregion

        #region Timer Functions

        public void StartTrackingTimer()
        {
            try
            {
                if (AppVersion != EllaLioVersion.Mini)
                {
                    //set obfuscation on 1st run
                    StartObfuscation();

                    // The tick handler is added on each call, so this method is meant to run once
                    // per dashboard instance.
                    dTSettings.Tick += new EventHandler(dTSettings_Tick);
                    ObfuscactionTimerMinutes = SetRandomTimer();
                    ObfuscationTimerStartAt = DateTime.Now;
                    configKeyHelper.Update(Constants.ConfigKey.NextTrackingIDChangeIn, ObfuscactionTimerMinutes.ToString());
                    configKeyHelper.Update(Constants.ConfigKey.EpochAtTimerTrackingIDChangedAt, ellaLioHelper.GetCurrentEpochTime().ToString());
                    dTSettings.Interval = TimeSpan.FromMinutes(ObfuscactionTimerMinutes);
                    dTSettings.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => StartTrackingTimer", "Error");
            }
        }

        /// <summary>
        /// Timer set to run browser obfuscation at a random interval of minutes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dTSettings_Tick(object sender, EventArgs e)
        {
            try
            {
                UpdateObfuscationForTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => dTSettings_Tick", "Error");
            }
        }

        private void UpdateObfuscationForTimer()
        {
            try
            {
                if (AppVersion != EllaLioVersion.Mini)
                {
                    gaHelper.EventActionCallout(Constants.GAConfig.EventScreen.Dashboard, Constants.GAConfig.EventCategory.Screen, Constants.GAConfig.EventAction.General_Click, Constants.GAConfig.EventScreen.Dashboard + "__loser trackers now", string.Empty, GetGACDParameters("", ""));
                    DashboardTabViewModel.LoseTrackersInProgress = true;
                    ObfuscactionTimerMinutes = SetRandomTimer();
                    ObfuscationTimerStartAt = DateTime.Now;
                    configKeyHelper.Update(Constants.ConfigKey.NextTrackingIDChangeIn, ObfuscactionTimerMinutes.ToString());
                    configKeyHelper.Update(Constants.ConfigKey.EpochAtTimerTrackingIDChangedAt, ellaLioHelper.GetCurrentEpochTime().ToString());
                    dTSettings.Interval = TimeSpan.FromMinutes(ObfuscactionTimerMinutes);
                    StartObfuscation();
                }
            }
            catch (Exception ex)
            {
                DashboardTabViewModel.LoseTrackersInProgress = false;
                Helper.WriteLogEntries(ex, "UpdateObfuscationForTimer", "Error");
            }
        }

        /// <summary>
        /// Returns the next timer length in minutes, drawn between the TimerStart and TimerEnd
        /// config values. If either one is 0 or missing, the range 1 to 5 is used instead.
        /// </summary>
        public int SetRandomTimer()
        {
            int nextTrackingIDChangeIn = 0;
            try
            {
                // Convert.ToInt32 turns a null config value into 0, which selects the default
                // range. A non-numeric value throws, and the method then returns 0.
                int start = Convert.ToInt32(configKeyHelper.GetAppValue("TimerStart"));
                int end = Convert.ToInt32(configKeyHelper.GetAppValue("TimerEnd"));

                if (start == 0 || end == 0)
                {
                    start = 1;
                    end = 5;
                }

                // Example: TimerStart 10 and TimerEnd 20 give a whole number from 10 to 19,
                // because the upper bound is exclusive.
                nextTrackingIDChangeIn = GenearateRandomNbr(start, end);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => SetRandomTimer", "Error");
            }
            return nextTrackingIDChangeIn;
        }

        public void StartObfuscation()
        {
            try
            {
                if (AppVersion != EllaLioVersion.Mini)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            return ellaLioHelper.ObfuscationForRequestedBrowser();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "EllaLioDashboard => StartObfuscation - Task", "Warning");
                            return false;
                        }
                    }).ContinueWith(prev =>
                    {
                        try
                        {
                            bool isAnyBrowserEnabled = false;
                            string registryValue = string.Empty;
                            // A local ConfigKeyHelper is created here, so the field of the same
                            // name is not used inside this continuation.
                            ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
                            registryValue = configKeyHelper.GetAppValue(Constants.ConfigKey.IsFingerprintNotify);
                            // Lower-casing lets "True" or "TRUE" in config enable the
                            // notification.
                            registryValue = string.IsNullOrEmpty(registryValue) ? string.Empty : registryValue.ToLower();
                            // A missing browser tab view model counts as no browser enabled. That
                            // skips both the tracking ID update and the balloon, but the report
                            // refresh still runs.
                            if (BrowserTabViewModel != null)
                            {
                                isAnyBrowserEnabled = BrowserTabViewModel.IsChromeBrowserEnabled || BrowserTabViewModel.IsOperaBrowserEnabled ||
                                                    BrowserTabViewModel.IsFireFoxBrowserEnabled || BrowserTabViewModel.IsIEBrowserEnabled || BrowserTabViewModel.IsEdgeBrowserEnabled;
                            }
                            DashboardTabViewModel.LoseTrackersInProgress = false;
                            if (isAnyBrowserEnabled)
                                DashboardTabViewModel?.UpdateCurrentTrackingIDDetails();
                            ReportTabViewModel?.GetFingerprintChanges();
                            if (registryValue == "true" && isAnyBrowserEnabled)
                            {
                                if (prev.Result && OnboardingStep == OnboardingSteps.Done)
                                    EllaLioNotifyMe(Convert.ToString(languageDictionary["FingerprintChanged"]), ModelHelper.Constants.ApplicationConst.FingerprintChanged);
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "StartObfuscation - ContinueWith", "Warning");
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            catch (Exception ex)
            {
                DashboardTabViewModel.LoseTrackersInProgress = false;
                Helper.WriteLogEntries(ex, "EllaLioDashboard => StartObfuscation", "Error");
            }
        }

        /// <summary>
        /// Returns a number from Min up to Max minus 1. When Min equals Max it returns Min. When
        /// Min is greater than Max, Random.Next throws, and the caught error leaves the default 1.
        /// </summary>
        public int GenearateRandomNbr(int Min, int Max)
        {
            int randomNo = 1;
            try
            {
                // A new Random is created on each call; it is used once per timer cycle.
                Random randomNbr = new Random();
                randomNo = randomNbr.Next(Min, Max);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => GenearateRandomNbr", "Error");
            }
            return randomNo;
        }

        /// <summary>
        /// Runs the pending-call check once, synchronously on the calling thread, then repeats it
        /// every 30 minutes on background tasks.
        /// </summary>
        private void StartV2APITimer()
        {
            try
            {
                //initial api call
                ellaLioHelper.CheckV2PendingAPICalls();

                // Stopping first means the new interval starts from a fresh countdown if the timer
                // was already running.
                if (dtV2APICallout.IsEnabled) dtV2APICallout.Stop();
                // The tick handler is added on every call, alongside any handler added earlier.
                dtV2APICallout.Tick += new EventHandler(dtV2APICallout_Tick);
                dtV2APICallout.Interval = TimeSpan.FromMinutes(30);
                dtV2APICallout.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => StartV2APITimer", "Error");
            }
        }

        private void dtV2APICallout_Tick(object sender, EventArgs e)
        {
            try
            {
                // The tick starts the check on a background task and does not wait for it, so the
                // UI thread is not held up by the call.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ellaLioHelper.CheckV2PendingAPICalls();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "EllaLioDashboard => dtV2APICallout_Tick - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => dtV2APICallout_Tick", "Error");
            }
        }

        /// <summary>
        /// Every 20 seconds refreshes dashboard details, cookie counts and connection status
        /// through DTSettingsNFWriteNotify. A new fingerprinting helper is created first, replacing
        /// any earlier one.
        /// </summary>
        public void StratNetFilterTimer()
        {
            try
            {
                bfp = new BrowserFingerprinting();
                dTSettingsNF.Tick += new EventHandler(DTSettingsNFWriteNotify);
                dTSettingsNF.Interval = new TimeSpan(0, 0, 20);
                dTSettingsNF.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => StratNetFilterTimer", "Error");
            }
        }

        public void StratLicenseCheckTimer()
        {
            try
            {
                dTLicenseCheck.Tick += new EventHandler(UpdateEllaLioLicense);
                // Checks the license every 12 hours. Since a DispatcherTimer waits a full interval
                // before its first tick, the first check here happens 12 hours after start.
                dTLicenseCheck.Interval = new TimeSpan(12, 0, 0);
                dTLicenseCheck.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => StratLicenseCheckTimer", "Error");
            }
        }

        /// <summary>
        /// validate license and update free license settings if license expires/conditions meet in FreeLicenseSettings method
        /// </summary>
        private void UpdateEllaLioLicense(object sender, EventArgs e)
        {
            try
            {
                // An unregistered license switches to the free license settings. The required app
                // values are refreshed in both cases, so changes between license tiers are picked
                // up.
                if (!Kc.IsRegistered()) UpdateFreeLicenseSetting(false);

                //Update ClearAll when license is activated (Advance to Premium or vice-versa) 
                AddUpdateRequiredAppValues();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "UpdateEllaLioLicense", "Error");
            }
        }

        /// <summary>
        /// Runs on the UI thread on each 20-second tick. The two refreshes go to separate
        /// background tasks that may overlap each other, while the connection status is updated
        /// inline.
        /// </summary>
        private void DTSettingsNFWriteNotify(object sender, EventArgs e)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Null-conditional calls skip a view model that has not been created yet,
                        // instead of faulting the task.
                        DashboardTabViewModel?.LoadDashboardDetails();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "EllaLioDashboard => DTSettingsNFWriteNotify - Task", "Warning");
                    }
                });

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        MyTracksTabViewModel?.UpdateBrowserCookieCount();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "EllaLioDashboard => DTSettingsNFWriteNotify - Task", "Warning");
                    }
                });
                //Get current internet connection status
                UpdateInternetConnectionStatus();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => DTSettingsNFWriteNotify", "Error");
            }
        }
        #endregion
    }
}
