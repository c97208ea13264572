/*
 * View model for the dark web scan screen: it runs a one-off breach scan of an email address, and
 * it manages one monitored address through verification, a countdown and an on/off monitoring
 * switch. Commands from the view start background tasks that call DWSHelper, and their
 * continuations write the outcome back into bindable properties. The same state is persisted
 * through ConfigKeyHelper and recorded through DWSEntriesHelper. Two DispatcherTimers are
 * involved: a one-second countdown shown while a verification email is pending, and a
 * thirty-second poll that re-checks verification status while the user stays on this screen.
 * LastEmailMonitored and LastEmailStatus hold the most recent status result so that typing in the
 * email box can restore or hide the timer and status.
 */
using Priroto.ModelHelper;
using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using GalveVel.ModelHelper;
using GalveVel.Models;
using System.Collections.ObjectModel;
using Task = System.Threading.Tasks.Task;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using Newtonsoft.Json;
using System.Windows.Threading;
using Helper = GalveVel.ModelHelper.Helper;
using ConfigKey = GalveVel.ModelHelper.Constants.ConfigKey;
using GAConfig = GalveVel.ModelHelper.Constants.GAConfig;
using PurchaseURLParams = GalveVel.ModelHelper.Constants.PurchaseURLParams;
using DWSConstants = EllaLio.AppHelper.DWSConstants;
using DarkWebScanResult = EllaLio.Models.DarkWebScanResult;
using DarkWebScanEmailStatusResult = EllaLio.Models.DarkWebScanEmailStatusResult;

namespace GalveVel.ViewModels
{
    /// <summary>
    /// Holds the dashboard it was built with and reads and writes the dashboard's first-load step,
    /// screen name and internet flag. Work that must run on the UI thread, such as replacing the
    /// exposed-category collection and showing dialogs, is sent through Dashboard.Dispatcher.
    /// </summary>
    public class DWSViewModel : BaseViewModel
    {
        #region properties
        /// <summary>
        /// Backing store for TopExposedDomain. Each scan that finds breaches replaces it with a new
        /// collection holding at most DWSConstants.TopBreachCount labels.
        /// </summary>
        ObservableCollection<string> topExposedDomain = new ObservableCollection<string>();
        /// <summary>
        /// Full ordered list of exposed-category labels from the last scan that found breaches,
        /// passed to the breaches dialog. It raises no change notification because it is only read
        /// when the dialog opens.
        /// </summary>
        public List<string> TotalExposedDomain { get; set; }
        /// <summary>
        /// Severity value copied from the last scan result that found breaches. It is passed to the
        /// breaches dialog together with TotalExposedDomain.
        /// </summary>
        public int Severity { get; set; }

        private string animationStarted;
        /// <summary>
        /// Set to "1" when a scan starts and back to "0" when its continuation ends, so the view
        /// can run and stop its scanning animation.
        /// </summary>
        public string AnimationStarted
        {
            get { return animationStarted; }
            set
            {
                animationStarted = value;
                base.OnPropertyChanged("AnimationStarted");
            }
        }

        /// <summary>
        /// Builds a new ProtectionContent on every read, pairing the scan screen with the
        /// upgrade-to-enable-monitoring parameter.
        /// </summary>
        public ProtectionContent EnableMonitorParamUrl
        {
            get
            {
                return new ProtectionContent(
                    PurchaseURLParams.DWSScreen,
                    PurchaseURLParams.UpgradeToEnableMonitoring,
                    true
                    );
            }
        }
        /// <summary>
        /// Same as EnableMonitorParamUrl, but with the upgrade-to-enable-dark-web-scan parameter.
        /// </summary>
        public ProtectionContent EnableDWSParamUrl
        {
            get
            {
                return new ProtectionContent(
                    PurchaseURLParams.DWSScreen,
                    PurchaseURLParams.UpgradeToEnableDarkWebScan,
                    true
                    );
            }
        }

        private string dWSStatus;
        /// <summary>
        /// Holds one of the DWSConstants screen states (illustrate, landing, scan in progress,
        /// breach found, no breach found). ScanEmailBreaches also uses it to choose which analytics
        /// label to send.
        /// </summary>
        public string DWSStatus
        {
            get { return dWSStatus; }
            set
            {
                dWSStatus = value;
                base.OnPropertyChanged("DWSStatus");
            }
        }

        private string userEmailId;
        /// <summary>
        /// The address being verified and monitored. Any edit clears the monitor error message. A
        /// blank value resets the verification status to Empty, and that change is persisted
        /// through the EmailVerificationStatus setter.
        /// </summary>
        public string UserEmailId
        {
            get { return userEmailId; }
            set
            {
                MonitorErrorMessage = string.Empty;
                if (string.IsNullOrWhiteSpace(value))
                    EmailVerificationStatus = EmailVerificatonStatus.Empty;
                userEmailId = value;
                base.OnPropertyChanged("UserEmailId");
            }
        }

        private string scanEmailId;
        /// <summary>
        /// The address typed in the scan box. Every change clears the scan error. ScanEmailBreaches
        /// clears it after copying it, so the box empties as the scan starts.
        /// </summary>
        public string ScanEmailId
        {
            get { return scanEmailId; }
            set
            {
                ErrorMessage = string.Empty;
                scanEmailId = value;
                base.OnPropertyChanged("ScanEmailId");
            }
        }

        private bool isEnableScanButton;
        public bool IsEnableScanButton
        {
            get { return isEnableScanButton; }
            set
            {
                isEnableScanButton = value;
                base.OnPropertyChanged("IsEnableScanButton");
            }
        }

        private bool darkWebMonitoringEnabled;
        /// <summary>
        /// Writes to config only when the value actually changes, so assigning the same value again
        /// causes no config write. The status caption is refreshed on every assignment.
        /// </summary>
        public bool DarkWebMonitoringEnabled
        {
            get { return darkWebMonitoringEnabled; }
            set
            {
                if (darkWebMonitoringEnabled != value)
                    configKeyHelper.Update(ConfigKey.DWSEmailMonitoringEnabled, Convert.ToString(value));
                darkWebMonitoringEnabled = value;
                DarkWebMonitorStatus = value ? Convert.ToString(Constants.Dictionary.LanguageDictionary["DarkWebMonitoringEnabled"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["DarkWebMonitoringNotEnabled"]);
                base.OnPropertyChanged("DarkWebMonitoringEnabled");
            }
        }


        private string breachCountFound;
        /// <summary>
        /// Localised "N breach(es) found" text. ScanEmailBreaches picks the singular or plural
        /// template and fills in the count.
        /// </summary>
        public string BreachCountFound
        {
            get { return breachCountFound; }
            set
            {
                breachCountFound = value;
                base.OnPropertyChanged("BreachCountFound");
            }
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                base.OnPropertyChanged("ErrorMessage");
            }
        }

        private string monitorErrorMessage;
        public string MonitorErrorMessage
        {
            get { return monitorErrorMessage; }
            set
            {
                monitorErrorMessage = value;
                base.OnPropertyChanged("MonitorErrorMessage");
            }
        }

        private string plusCount;
        /// <summary>
        /// Shows "+ n" for the breaches beyond the first. For example, a count of 3 shows "+ 2" and
        /// a count of 1 shows nothing.
        /// </summary>
        public string PlusCount
        {
            get { return plusCount; }
            set
            {
                plusCount = value;
                base.OnPropertyChanged("PlusCount");
            }
        }

        private string emailIdScanned;
        public string EmailIdScanned
        {
            get { return emailIdScanned; }
            set
            {
                emailIdScanned = value;
                base.OnPropertyChanged("EmailIdScanned");
            }
        }

        private string breachType;
        public string BreachType
        {
            get { return breachType; }
            set
            {
                breachType = value;
                base.OnPropertyChanged("BreachType");
            }
        }

        private string company;
        public string Company
        {
            get { return company; }
            set
            {
                company = value;
                base.OnPropertyChanged("Company");
            }
        }

        private string breachedAt;
        public string BreachedAt
        {
            get { return breachedAt; }
            set
            {
                breachedAt = value;
                base.OnPropertyChanged("BreachedAt");
            }
        }

        private EmailVerificatonStatus emailVerificationStatus;
        /// <summary>
        /// Every assignment is also persisted under DWSEmailVerificationStatus, including the
        /// short-lived Awaiting value set at the start of each background call.
        /// </summary>
        public EmailVerificatonStatus EmailVerificationStatus
        {
            get { return emailVerificationStatus; }
            set
            {
                emailVerificationStatus = value;
                base.OnPropertyChanged("EmailVerificationStatus");
                configKeyHelper.Update(ConfigKey.DWSEmailVerificationStatus, EmailVerificationStatus.ToString());
            }
        }

        private string darkWebMonitorStatus;
        public string DarkWebMonitorStatus
        {
            get { return darkWebMonitorStatus; }
            set
            {
                darkWebMonitorStatus = value;
                base.OnPropertyChanged("DarkWebMonitorStatus");
            }
        }


        private int remainingSeconds;
        /// <summary>
        /// Drives the mm:ss countdown text. For example, 185 becomes "03:05". A value of zero
        /// clears the text and hides the timer. This setter raises no change notification of its
        /// own; the view sees the change through TimeLeft and ShowTimer.
        /// </summary>
        public int RemainingSeconds
        {
            get { return remainingSeconds; }
            set
            {
                remainingSeconds = value;
                // Integer division gives the minutes and the remainder gives the seconds. A
                // negative value such as -1 produces "00:-01", which the TimeLeft getter then
                // hides.
                TimeLeft = (value / 60).ToString("00") + ":" + (value % 60).ToString("00");
                if (value == 0)
                {
                    TimeLeft = string.Empty;
                    ShowTimer = false;
                }
            }
        }

        private string timeLeft;
        public string TimeLeft
        {
            // A stored value containing a minus sign, which comes from a countdown below zero, is
            // shown as empty rather than as a negative time.
            get { return (timeLeft?.Contains("-") ?? false) ? string.Empty : timeLeft; }
            set
            {
                timeLeft = value;
                base.OnPropertyChanged("TimeLeft");
            }
        }

        private bool isWithScanAndMonitor;
        /// <summary>
        /// Chooses the landing layout: false right after the introduction pages, true from
        /// first-load step 3 when nothing has been scanned yet in this instance.
        /// </summary>
        public bool IsWithScanAndMonitor
        {
            get { return isWithScanAndMonitor; }
            set
            {
                isWithScanAndMonitor = value;
                base.OnPropertyChanged("IsWithScanAndMonitor");
            }
        }

        private int selectedTabIndex;
        /// <summary>
        /// Index of the page shown in the introduction walkthrough. It is set by both the Next and
        /// the bubble navigation commands.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                base.OnPropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// Epoch seconds at which the last verification email was sent. It is set when sending
        /// succeeds and reloaded from config when the server reports that verification is still
        /// pending.
        /// </summary>
        public int EpochTime { get; set; }
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// One-second countdown timer for the pending-verification window. Each tick goes to
        /// dtPerSecondTimer_Tick.
        /// </summary>
        DispatcherTimer dtPerSecondTimer = new DispatcherTimer();
        /// <summary>
        /// Thirty-second poll that keeps asking the server for verification status while an email
        /// is awaiting verification.
        /// </summary>
        DispatcherTimer dtThirtySecTimer = new DispatcherTimer();
        int sleepTime = 0;
        EllaLioHelper ellaLioHelper = new EllaLioHelper();
        Priroto.EllaLio.Helper.DWSEntriesHelper dwsEntriesHelper = new DWSEntriesHelper();
        public ObservableCollection<string> TopExposedDomain
        {
            get { return topExposedDomain; }
            set
            {
                topExposedDomain = value;
                base.OnPropertyChanged("TopExposedDomain");
            }
        }

        private string _currentScreenName;
        public string CurrentScreenName
        {
            get { return _currentScreenName; }
            set
            {
                _currentScreenName = value;
                base.OnPropertyChanged("CurrentScreenName");
            }
        }

        /// <summary>
        /// Address passed to the most recent completed status check. OnKeyUp compares the box
        /// contents against it.
        /// </summary>
        public string LastEmailMonitored { get; set; }
        /// <summary>
        /// Status produced by that check. OnKeyUp restores it when the user types back the same
        /// address. After an offline check during load, it is restored as the status.
        /// </summary>
        public EmailVerificatonStatus LastEmailStatus { get; set; }

        private EllaLioDashboard dashboard;
        public EllaLioDashboard Dashboard
        {
            get { return dashboard; }
            set
            {
                dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }

        public GoogleAnalyticsHelper gaHelper = new GoogleAnalyticsHelper();

        private bool showCheckEmailStatusbtn;
        /// <summary>
        /// True when the typed address differs from the last checked one. VerifyEmail then only
        /// runs a status check instead of sending a verification email.
        /// </summary>
        public bool ShowCheckEmailStatusbtn
        {
            get { return showCheckEmailStatusbtn; }
            set
            {
                showCheckEmailStatusbtn = value;
                base.OnPropertyChanged("ShowCheckEmailStatusbtn");
            }
        }

        private bool showTimer;
        /// <summary>
        /// Controls whether the countdown is visible. RemainingSeconds reaching zero and StopTimer
        /// both turn it off.
        /// </summary>
        public bool ShowTimer
        {
            get { return showTimer; }
            set
            {
                showTimer = value;
                base.OnPropertyChanged("ShowTimer");
            }
        }

        #endregion

        #region commands
        /// <summary>
        /// Each command getter returns a new RelayCommand bound to the matching handler. The view
        /// receives a fresh instance every time it reads the property.
        /// </summary>
        public RelayCommand<string> ScanEmailCommand
        {
            get
            {
                return new RelayCommand<string>(ScanEmailBreaches);
            }
        }

        public RelayCommand<bool> DarkWebMonitorCommand
        {
            get
            {
                return new RelayCommand<bool>(EnableDarkWebScan);
            }
        }

        /// <summary>
        /// Parameter 0 to 2 selects a walkthrough page; -1 ends the walkthrough (see
        /// TabNavigation).
        /// </summary>
        public RelayCommand<int> NextCommand
        {
            get
            {
                return new RelayCommand<int>(TabNavigation);
            }
        }

        public RelayCommand<int> BubbleNextCommand
        {
            get
            {
                return new RelayCommand<int>(BubbleTabNavigation);
            }
        }

        /// <summary>
        /// The command parameter is the address to verify. VerifyEmail checks it and decides
        /// whether to send a verification email or only check status.
        /// </summary>
        public RelayCommand<string> VerficationEmailCommand
        {
            get
            {
                return new RelayCommand<string>(VerifyEmail);
            }
        }

        /// <summary>
        /// Called with the current box text on key up, so the timer, check button and status follow
        /// what is typed.
        /// </summary>
        public RelayCommand<string> KeyUpChangedCommand
        {
            get
            {
                return new RelayCommand<string>(OnKeyUp);
            }
        }
        public RelayCommand ExposedCommand
        {
            get
            {
                return new RelayCommand(ShowExposedList);
            }
        }
        #endregion

        DWSHelper dwsHelper;

        /// <summary>
        /// Dashboard is assigned before LoadDarkWebDetails because that method reads
        /// DWSFirstLoadSteps and AppVersion from it. Both timer handlers are attached before
        /// loading, because the status check started during load can start the timers. Any failure
        /// is logged, and the view model is left partly initialised.
        /// </summary>
        public DWSViewModel(EllaLioDashboard _dashboard)
        {
            try
            {
                Dashboard = _dashboard;
                dwsHelper = new DWSHelper();

                dtPerSecondTimer.Tick += dtPerSecondTimer_Tick;
                dtThirtySecTimer.Tick += dtThirtySecTimer_Tick;
                // Runs the load with the dashboard's persisted first-load step, which decides
                // between the illustration page and the landing page.
                LoadDarkWebDetails(Dashboard.DWSFirstLoadSteps);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel", "Error");
            }
        }

        /// <summary>
        /// Sets the screen state from the first-load step: 1 shows the illustration, 2 shows the
        /// landing page without the scan-and-monitor layout, and 3 shows it with that layout but
        /// only while no scan result is held. Any other step leaves DWSStatus unchanged. Messages
        /// and the scan box are then cleared. When the app version is nonzero and the app is not in
        /// its launch phase, the monitored address and monitoring flag are restored from config.
        /// </summary>
        public void LoadDarkWebDetails(int _dwsFirstLoadSteps)
        {
            try
            {
                //First Time Pop up Flow
                if (_dwsFirstLoadSteps == 1)
                {
                    DWSStatus = DWSConstants.IllustratePage;
                }
                else if (_dwsFirstLoadSteps == 2)
                {
                    DWSStatus = DWSConstants.Landing;
                    IsWithScanAndMonitor = false;
                }
                else if (_dwsFirstLoadSteps == 3)
                {
                    if (string.IsNullOrWhiteSpace(EmailIdScanned))
                    {
                        DWSStatus = DWSConstants.Landing;
                        IsWithScanAndMonitor = true;
                    }
                }
                ErrorMessage = string.Empty;
                MonitorErrorMessage = string.Empty;
                // The backing field is cleared directly, so no change notification is raised for
                // the scan box here.
                scanEmailId = string.Empty;

                if ((int)Dashboard.AppVersion != 0 && !Constants.ApplicationConst.IsApplicationLaunch)
                {
                    string emailMonitor = configKeyHelper.GetAppValue(ConfigKey.DWSEmailMonitor);
                    // A missing value and the literal text "null" (in any case) are both treated
                    // as having no monitored address.
                    UserEmailId = string.IsNullOrWhiteSpace(emailMonitor) || emailMonitor.ToLower() == "null" ? string.Empty : emailMonitor;
                    if (!string.IsNullOrWhiteSpace(UserEmailId))
                        CheckEmailVerificationStatus(UserEmailId, true);

                    // Backing fields are assigned directly so the value read from config is not
                    // written back and no notifications fire. Convert.ToBoolean throws on text
                    // that is not a boolean; that exception is logged by the catch below.
                    darkWebMonitoringEnabled = Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.DWSEmailMonitoringEnabled));
                    darkWebMonitorStatus = darkWebMonitoringEnabled ? Convert.ToString(Constants.Dictionary.LanguageDictionary["DarkWebMonitoringEnabled"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["DarkWebMonitoringNotEnabled"]);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => LoadDarkWebDetails", "Error");
            }
        }

        /// <summary>
        /// Turns monitoring on or off for UserEmailId on the server. An invalid address with a
        /// request to enable shows an error and turns the request into a disable, which is still
        /// sent. The analytics label follows the final value. The status shows Awaiting during the
        /// call and is set to Verified once the continuation runs, whatever the outcome.
        /// </summary>
        private void EnableDarkWebScan(bool isEnabled)
        {
            try
            {
                string GACategory = string.Empty;
                if (!Helper.IsEmailValid(UserEmailId) & isEnabled)
                {
                    MonitorErrorMessage = Convert.ToString(Constants.Dictionary.LanguageDictionary["PleaseEnterAValidEmailAddress"]);
                    isEnabled = false;
                }

                GACategory = isEnabled ? GAConfig.EventLabel.toggle_on_dark_web_monitoring : GAConfig.EventLabel.toggle_off_dark_web_monitoring;
                gaHelper.EventActionCallout(GAConfig.Screenview.DarkWebScan, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GACategory, string.Empty, Dashboard.GetGACDParameters("", ""));

                // The update call runs on a background task. Any exception there is logged and
                // treated as a failed update, which returns false.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        EmailVerificationStatus = EmailVerificatonStatus.Awaiting;
                        string guid = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.GUID));
                        return dwsHelper.DarkWebScanUpdateEmailMonitor(UserEmailId, guid, isEnabled);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "DWSViewModel => EnableDarkWebScan - Task", "Warning");
                        return false;
                    }
                }).ContinueWith(prev =>
                {
                    try
                    {
                        // On success, monitoring becomes the requested value; for example, a
                        // request to disable that succeeds yields false. On failure, monitoring is
                        // set to false and, if there is no connection, the dashboard is marked
                        // offline.
                        if (prev.Result)
                        {
                            DarkWebMonitoringEnabled = prev.Result & isEnabled;
                        }
                        else
                        {
                            if (!Helper.CheckForInternetConnection())
                                Dashboard.InternetConnectionAvailable = false;
                            DarkWebMonitoringEnabled = prev.Result;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "DWSViewModel => EnableDarkWebScan - ContinueWith", "Warning");
                    }
                    // This line is outside the try, so it runs after both success and failure.
                    EmailVerificationStatus = EmailVerificatonStatus.Verified;
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => EnableDarkWebScan", "Error");
            }
        }

        /// <summary>
        /// Counts the pending-verification window down by one second. Once it reaches zero or
        /// below, StopTimer stops the timer and resets the display.
        /// </summary>
        private void dtPerSecondTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                RemainingSeconds -= 1;
                if (RemainingSeconds <= 0)
                    StopTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => dtPerSecondTimer_Tick", "Error");
            }
        }

        /// <summary>
        /// Polls verification status every thirty seconds, but only while the address is awaiting
        /// verification and the dashboard shows the dark web scan screen. In any other case the
        /// poll stops itself. It is restarted by the next status check that reports the email as
        /// awaiting verification.
        /// </summary>
        private void dtThirtySecTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (EmailVerificationStatus == EmailVerificatonStatus.VerificationEmailSent && Dashboard.CurrentScreenName == GAConfig.Screenview.DarkWebScan)
                    CheckEmailVerificationStatus(UserEmailId, false);
                else
                    StopVerificationTimer();


            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => dtThirtySecTimer_Tick", "Error");
            }
        }

        /// <summary>
        /// Validates the address passed by the command, sends the analytics event for the current
        /// screen state, and advances first-load step 2 to 3 with the new step persisted. It then
        /// shows the scanning state and runs the scan on a background task. The continuation fills
        /// the breach summary, orders the exposed categories, records the scan, and adopts the
        /// scanned address for monitoring when none is set.
        /// </summary>
        private void ScanEmailBreaches(string emailId)
        {
            try
            {
                // An invalid address only sets the error message. No state changes and no call is
                // made.
                if (!Helper.IsEmailValid(emailId))
                {
                    ErrorMessage = Convert.ToString(Constants.Dictionary.LanguageDictionary["PleaseEnterAValidEmailAddress"]);
                    return;
                }

                if (DWSStatus == DWSConstants.Landing)
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.DarkWebScan, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventLabel.scan_dark_web, string.Empty, Dashboard.GetGACDParameters("", ""));
                }
                else if (DWSStatus == DWSConstants.BreachFound || DWSStatus == DWSConstants.NoBreachFound)
                {
                    gaHelper.EventActionCallout(GAConfig.Screenview.DarkWebScan, GAConfig.EventCategory.Screen, GAConfig.EventAction.General_Click, GAConfig.EventLabel.scan_another_email, string.Empty, Dashboard.GetGACDParameters("", ""));
                }

                if (Dashboard.DWSFirstLoadSteps == 2)
                {
                    Dashboard.DWSFirstLoadSteps = 3;
                    configKeyHelper.Update(ConfigKey.DWSFirstLoad, Convert.ToString(Dashboard.DWSFirstLoadSteps));
                }


                ErrorMessage = string.Empty;
                AnimationStarted = "1";
                DWSStatus = DWSConstants.ScanInProgress;
                // The typed text is kept before the box is cleared. It is shown as the scanned
                // address when the scan returns no usable result.
                string tEmail = ScanEmailId;
                ScanEmailId = string.Empty;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The activation key and GUID are read from the registry key held in
                        // Constants and passed to the scan call. Any exception is logged and
                        // replaced by an empty result, which the continuation treats as no
                        // breaches.
                        string ActivationKey = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.ActivationKey));
                        string guid = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.GUID));
                        return dwsHelper.DarkWebScanCallout(emailId, ActivationKey, guid);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "DWSViewModel => ScanEmailBreaches - Task", "Warning");
                        return new DarkWebScanResult();
                    }
                }).ContinueWith(prev =>
                {
                    try
                    {
                        int totalBreaches = 0;
                        DarkWebScanResult darkWebScanResult = new DarkWebScanResult();

                        // A result counts as a finding only when latestBreach has at least one
                        // entry. A null result and an empty list both go to the no-breach branch
                        // below, together with the internet check.
                        if (prev != null && prev.Result != null && prev.Result.latestBreach?.Count > 0)
                        {
                            darkWebScanResult = prev.Result;
                            EmailIdScanned = darkWebScanResult.email;

                            totalBreaches = darkWebScanResult.count;
                            // Picks the plural template when the count is above one, then fills
                            // its "#original_value" placeholder. For example, a count of 4 gives
                            // the plural text with "4" in it.
                            BreachCountFound = totalBreaches > 1 ? Convert.ToString(Constants.Dictionary.LanguageDictionary["XBreachesFound"]) : Convert.ToString(Constants.Dictionary.LanguageDictionary["XBreachFound"]);
                            BreachCountFound = BreachCountFound.Replace("#original_value", totalBreaches.ToString());

                            PlusCount = totalBreaches > 1 ? string.Format("+ {0}", totalBreaches - 1) : string.Empty;
                            BreachType = darkWebScanResult.breachType;
                            Company = darkWebScanResult.company;
                            // The breach date arrives as epoch time and is shown as a short date
                            // string.
                            BreachedAt = Priroto.EllaLio.Helper.EpochHelper.ConvertEpochToDateTime(darkWebScanResult.date).ToShortDateString();
                            Severity = darkWebScanResult.severity;
                            if (darkWebScanResult.latestBreach != null)
                            {
                                // Category names are collected with blanks and anything in
                                // DWSExcludeCategory removed. Each priority category that is
                                // present is moved to the front in priority order, and the
                                // remaining names follow in their original order. Remove takes
                                // only the first occurrence, so duplicates stay in the remainder.
                                // For example, [a, p2, p1, a] with priority [p1, p2] becomes [p1,
                                // p2, a, a].
                                List<string> domainNames = darkWebScanResult.latestBreach
                               .Where(x => !string.IsNullOrWhiteSpace(x.category) && !DWSConstants.DWSExcludeCategory.Contains(x.category))
                               .Select(c => c.category).ToList();
                                List<string> finalCategories = new List<string>();
                                foreach(string cat in DWSConstants.DWSPriorityCategory)
                                {
                                    if (domainNames.Contains(cat))
                                    {
                                        finalCategories.Add(cat);
                                        domainNames.Remove(cat);
                                    }
                                }
                                finalCategories.AddRange(domainNames);
                                // Caps the visible list at DWSConstants.TopBreachCount. For
                                // example, 7 categories with a cap of 3 show the first 3, and 2
                                // categories show both.
                                int topCount = finalCategories.Count > DWSConstants.TopBreachCount ? DWSConstants.TopBreachCount : finalCategories.Count;
                               
                                // The collections are rebuilt on the UI thread through the
                                // dispatcher, because TopExposedDomain is an ObservableCollection
                                // bound to the view.
                                Dashboard.Dispatcher.Invoke((Action)(() =>
                                {
                                    TopExposedDomain = new ObservableCollection<string>();
                                    for (int i = 0; i < topCount; i++)
                                    {
                                        // Each label is looked up under "dws_<category>_capital".
                                        // When the lookup gives blank text, the category name is
                                        // used with underscores turned into spaces and
                                        // upper-cased; for example, "social_media" becomes "SOCIAL
                                        // MEDIA".
                                        string value = Convert.ToString(Constants.Dictionary.LanguageDictionary["dws_" + finalCategories[i] + "_capital"]);
                                        value = string.IsNullOrWhiteSpace(value) ? finalCategories[i].Replace("_", " ").ToUpper() : value;
                                        TopExposedDomain.Add(value);
                                    }
                                    // The full list goes through the same label lookup but is not
                                    // capped. It feeds the dialog opened by ExposedCommand.
                                    TotalExposedDomain = new List<string>();
                                    foreach (string dName in finalCategories)
                                    {
                                        string value = Convert.ToString(Constants.Dictionary.LanguageDictionary["dws_" + dName + "_capital"]);
                                        value = string.IsNullOrWhiteSpace(value) ? dName.Replace("_", " ").ToUpper() : value;
                                        TotalExposedDomain.Add(value);
                                    }
                                }));

                                DWSStatus = DWSConstants.BreachFound;
                            }
                            else
                            {
                                DWSStatus = DWSConstants.NoBreachFound;
                            }
                        }
                        else
                        {
                            if (!Helper.CheckForInternetConnection())
                                Dashboard.InternetConnectionAvailable = false;
                            EmailIdScanned = tEmail;
                            DWSStatus = DWSConstants.NoBreachFound;
                        }
                        // Every scan is recorded, including failed ones. A failed scan stores its
                        // count as 0 together with an empty serialized result.
                        dwsEntriesHelper.InsertScannedEmail(EmailIdScanned, totalBreaches, ellaLioHelper.GetCurrentEpochTime(), JsonConvert.SerializeObject(darkWebScanResult));

                        // With no monitored address yet, the scanned one is checked and then
                        // adopted. The check starts its own task, so its result arrives after
                        // UserEmailId has been set.
                        if(string.IsNullOrWhiteSpace(UserEmailId))
                        {
                            CheckEmailVerificationStatus(EmailIdScanned, false);
                            UserEmailId = EmailIdScanned;
                        }

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "DWSViewModel => ScanEmailBreaches - ContinueWith", "Warning");
                    }
                    // This line is outside the try, so the scanning animation flag is reset even
                    // when the continuation fails.
                    AnimationStarted = "0";
                });
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => EditEmailText", "Error");
            }
        }

        /// <summary>
        /// Moves through the introduction pages and sends the analytics event for the page being
        /// left. Index 0 only selects the first page and sends the event with empty names. Index -1
        /// is the final "got it": it persists first-load step 2 and switches to the landing page
        /// without the scan-and-monitor layout. Indices outside these cases only send an event with
        /// empty names.
        /// </summary>
        private void TabNavigation(int index)
        {
            try
            {
                string gaScreenName = string.Empty;
                string gaEventAction = string.Empty;
                string gaEventLabel = string.Empty;
                switch (index)
                {
                    case 0:
                        SelectedTabIndex = 0;
                        break;
                    case 1:
                        SelectedTabIndex = 1;
                        gaScreenName = GAConfig.EventScreen.dws_welcome_1_welcometodws;
                        gaEventAction = GAConfig.EventAction.General_Click;
                        gaEventLabel = GAConfig.EventLabel.next;
                        break;
                    case 2:
                        SelectedTabIndex = 2;
                        gaScreenName = GAConfig.EventScreen.dws_welcome_2_scanemail;
                        gaEventAction = GAConfig.EventAction.General_Click;
                        gaEventLabel = GAConfig.EventLabel.next;
                        break;
                    case -1:
                        gaScreenName = GAConfig.EventScreen.dws_welcome_3_realtimealerts;
                        gaEventAction = GAConfig.EventAction.General_Click;
                        gaEventLabel = GAConfig.EventLabel.got_it;
                        Dashboard.DWSFirstLoadSteps = 2;
                        configKeyHelper.Update(ConfigKey.DWSFirstLoad, Convert.ToString(Dashboard.DWSFirstLoadSteps));
                        DWSStatus = DWSConstants.Landing;
                        IsWithScanAndMonitor = false;
                        break;
                }
                gaHelper.EventActionCallout(gaScreenName, GAConfig.EventCategory.Screen, gaEventAction, gaEventLabel, string.Empty, Dashboard.GetGACDParameters("", ""));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => TabNavigation", "Error");
            }
        }

        /// <summary>
        /// Same as TabNavigation, but for the bubble indicators: each index selects its page
        /// directly and records a bubble-specific analytics label. There is no finishing case.
        /// </summary>
        private void BubbleTabNavigation(int index)
        {
            try
            {
                string gaScreenName = string.Empty;
                string gaEventAction = string.Empty;
                string gaEventLabel = string.Empty;
                switch (index)
                {
                    case 0:
                        SelectedTabIndex = 0;
                        gaScreenName = GAConfig.EventScreen.dws_welcome_1_welcometodws;
                        gaEventAction = GAConfig.EventAction.General_Click;
                        gaEventLabel = GAConfig.EventLabel.bubble_dws_welcome_1;
                        break;
                    case 1:
                        SelectedTabIndex = 1;
                        gaScreenName = GAConfig.EventScreen.dws_welcome_2_scanemail;
                        gaEventAction = GAConfig.EventAction.General_Click;
                        gaEventLabel = GAConfig.EventLabel.bubble_dws_welcome_2;
                        break;
                    case 2:
                        SelectedTabIndex = 2;
                        gaScreenName = GAConfig.EventScreen.dws_welcome_3_realtimealerts;
                        gaEventAction = GAConfig.EventAction.General_Click;
                        gaEventLabel = GAConfig.EventLabel.bubble_dws_welcome_3;
                        break;
                }
                gaHelper.EventActionCallout(gaScreenName, GAConfig.EventCategory.Screen, gaEventAction, gaEventLabel, string.Empty, Dashboard.GetGACDParameters("", ""));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => Bubble TabNavigation", "Error");
            }
        }

        /// <summary>
        /// An invalid address only shows the monitor error. When the check-status button is shown,
        /// meaning the address differs from the last one checked, only a status check is run.
        /// Otherwise the method either asks before replacing a previously verified address or sends
        /// a verification email.
        /// </summary>
        private void VerifyEmail(string email)
        {
            try
            {
                if (Helper.IsEmailValid(email))
                {
                    if (!ShowCheckEmailStatusbtn)
                    {
                        string latestEmailId = configKeyHelper.GetAppValue(ConfigKey.DWSLastEmailVerified);
                        // A confirmation popup appears only when a different address was verified
                        // before. Addresses are compared trimmed and case-insensitively, and a
                        // blank or "null" stored value counts as no previous address.
                        if (!string.IsNullOrWhiteSpace(latestEmailId) && latestEmailId != "null" && latestEmailId.ToLower().Trim() != email?.ToLower().Trim())
                        {
                            EllaLio_DWSVerificationPopup dwsVerficationAlert = new EllaLio_DWSVerificationPopup(Dashboard, Dashboard);
                            dwsVerficationAlert.Owner = Dashboard;
                            bool? resultView = dwsVerficationAlert.ShowDialog();
                            // On confirmation, the stored verified address is cleared before the
                            // recursive call. That call then finds no previous address and goes on
                            // to send the email. If the user declines, the box reverts to the
                            // previously verified address and its status is checked again.
                            if (resultView == true)
                            {
                                configKeyHelper.Update(ConfigKey.DWSLastEmailVerified, "");
                                VerifyEmail(email);
                            }
                            else
                            {
                                UserEmailId = latestEmailId;
                                CheckEmailVerificationStatus(UserEmailId, false);
                            }
                        }
                        else
                        {
                            // The send call runs on a background task, with the status set to
                            // Awaiting. An exception is logged and treated as a failed send.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    EmailVerificationStatus = EmailVerificatonStatus.Awaiting;
                                    string guid = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.GUID));
                                    return dwsHelper.DarkWebScanVerifyEmail(email, guid);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "DWSViewModel => VerifyEmail - Task", "Warning");
                                    return false;
                                }
                            }).ContinueWith(prev =>
                            {
                                try
                                {
                                    bool result = Convert.ToBoolean(prev.Result);
                                    if (result)
                                    {
                                        // The send time is persisted so that a later status check,
                                        // including one after a restart, can work out how much of
                                        // the wait remains.
                                        EpochTime = ellaLioHelper.GetCurrentEpochTime();
                                        configKeyHelper.Update(ConfigKey.DWSEpochAtVerificationEmailSent, EpochTime.ToString());
                                        EmailVerificationStatus = EmailVerificatonStatus.VerificationEmailSent;
                                        dwsEntriesHelper.InsertEmailMonitoring(email, Convert.ToString(EmailVerificationStatus), ellaLioHelper.GetCurrentEpochTime());
                                        configKeyHelper.Update(ConfigKey.DWSEmailMonitor, email);
                                        configKeyHelper.Update(ConfigKey.DWSLastEmailVerified, "");
                                        sleepTime = DWSConstants.DWSVerficationWaitTime;
                                        // Starts the visible countdown for the configured wait
                                        // time. StartTimer ignores the call if the countdown is
                                        // already running.
                                        StartTimer(DWSConstants.DWSVerficationWaitTime);
                                        Dashboard.Dispatcher.Invoke((Action)(() =>
                                        {
                                            AlertDialogRequest alertProperty = new AlertDialogRequest();
                                            alertProperty.Title = Convert.ToString(Constants.Dictionary.LanguageDictionary["Info"]);
                                            alertProperty.Description = Convert.ToString(Constants.Dictionary.LanguageDictionary["VerificationEmailSentToInbox"]);
                                            alertProperty.CloseVisible = true;

                                            EllaLio_NewAlertDialog _alert = new EllaLio_NewAlertDialog(Dashboard, Dashboard, alertProperty);
                                            _alert.Owner = Dashboard;
                                            _alert.ShowDialog();

                                            // Checking status after the dialog closes is what
                                            // starts the thirty-second poll, when the server
                                            // reports the email as awaiting verification.
                                            CheckEmailVerificationStatus(email, false);
                                        }));
                                    }
                                    else
                                    {
                                        // A failed send marks the address not verified. Without a
                                        // connection, the dashboard is only flagged offline;
                                        // otherwise an error dialog is shown on the UI thread.
                                        EmailVerificationStatus = EmailVerificatonStatus.NotVerified;
                                        if (!Helper.CheckForInternetConnection())
                                            Dashboard.InternetConnectionAvailable = false;
                                        else
                                        {
                                            AlertDialogRequest alertProperty = new AlertDialogRequest();
                                            alertProperty.Title = Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]);
                                            alertProperty.Description = Convert.ToString(Constants.Dictionary.LanguageDictionary["ThereWasErrorSendingVerificationEmail"]);
                                            alertProperty.CloseVisible = true;

                                            Dashboard.Dispatcher.Invoke((Action)(() =>
                                            {
                                                EllaLio_NewAlertDialog _alert = new EllaLio_NewAlertDialog(Dashboard, Dashboard, alertProperty);
                                                _alert.Owner = Dashboard;
                                                _alert.ShowDialog();
                                            }));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "DWSViewModel => VerifyEmail - ContinueWith", "Warning");
                                }
                            });
                        }
                    }
                    else
                    {
                        CheckEmailVerificationStatus(email, false);
                    }
                }
                else
                    MonitorErrorMessage = Convert.ToString(Constants.Dictionary.LanguageDictionary["PleaseEnterAValidEmailAddress"]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => VerifyEmail", "Error");
            }
        }

        /// <summary>
        /// Starts the one-second countdown only if it is not already running, so a second call
        /// while it runs does not reset the remaining time. The elapsed interval between two clock
        /// reads is converted to whole seconds, which gives about the requested count.
        /// </summary>
        private void StartTimer(int seconds)
        {
            try
            {
                if (!dtPerSecondTimer.IsEnabled)
                {
                    dtPerSecondTimer.Interval = TimeSpan.FromSeconds(1);
                    dtPerSecondTimer.Start();
                    // A zero count hides the timer through the RemainingSeconds setter, and the
                    // next line shows it again. The first tick then goes below zero and StopTimer
                    // ends it.
                    RemainingSeconds = (int)(DateTime.Now.AddSeconds(seconds) - DateTime.Now).TotalSeconds;
                    ShowTimer = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => StartTimer", "Error");
            }
        }

        /// <summary>
        /// Does nothing when the countdown is not running. Otherwise it stops the timer and clears
        /// the text, the visibility flag and the count.
        /// </summary>
        private void StopTimer()
        {
            try
            {
                if (dtPerSecondTimer.IsEnabled)
                {
                    dtPerSecondTimer.Stop();
                    TimeLeft = string.Empty;
                    ShowTimer = false;
                    RemainingSeconds = 0;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => StopTimer", "Error");
            }
        }

        /// <summary>
        /// Starts the thirty-second verification poll only if it is not already running, so
        /// repeated status checks do not stack intervals.
        /// </summary>
        private void StartVerificationTimer()
        {
            try
            {
                if (!dtThirtySecTimer.IsEnabled)
                {
                    dtThirtySecTimer.Interval = TimeSpan.FromSeconds(30);
                    dtThirtySecTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => StartVerificationTimer", "Error");
            }
        }

        /// <summary>
        /// Stops the thirty-second poll if it is running. It is called from the poll's own tick
        /// when polling is no longer needed.
        /// </summary>
        private void StopVerificationTimer()
        {
            try
            {
                if (dtThirtySecTimer.IsEnabled)
                {
                    dtThirtySecTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => StopVerificationTimer", "Error");
            }
        }


        /// <summary>
        /// Typing any change first sets the status to Empty. If the text differs from the last
        /// checked address, the check-status button is shown and a pending countdown is hidden. If
        /// the text matches again, the button is hidden and the last status is restored, together
        /// with the countdown if that status was pending.
        /// </summary>
        private void OnKeyUp(string email)
        {
            try
            {
                EmailVerificationStatus = EmailVerificatonStatus.Empty;
                if (LastEmailMonitored != email)
                {
                    if (LastEmailStatus == EmailVerificatonStatus.VerificationEmailSent)
                        ShowTimer = false;
                    ShowCheckEmailStatusbtn = true;
                }
                else if (LastEmailMonitored == email)
                {
                    if (LastEmailStatus == EmailVerificatonStatus.VerificationEmailSent)
                        ShowTimer = true;
                    ShowCheckEmailStatusbtn = false;
                    EmailVerificationStatus = LastEmailStatus;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => OnLostFocus", "Error");
            }
        }

        /// <summary>
        /// Opens a modal dialog with the full category list and severity from the last scan that
        /// found breaches.
        /// </summary>
        private void ShowExposedList()
        {
            try
            {
                EllaLio_BreachesExposed dws = new EllaLio_BreachesExposed(Dashboard, TotalExposedDomain, Severity);
                dws.Owner = Dashboard;
                dws.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DWSViewModel => ShowExposedList", "Error");
            }
        }

        /// <summary>
        /// Asks the server for the verification status of an address on a background task and
        /// applies the answer. Pending verification resumes the countdown and the poll, a verified
        /// address takes its monitoring flag from the server, and anything else stops the countdown
        /// and turns monitoring off. isFromConstructor is true only for the check run during load.
        /// It skips the monitoring entry and keeps the last status when the result is null.
        /// </summary>
        public void CheckEmailVerificationStatus(string email, bool isFromConstructor = false)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        EmailVerificationStatus = EmailVerificatonStatus.Awaiting;
                        string guid = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.GUID));
                        return dwsHelper.DarkWebScanEmailStatus(email, guid);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "DWSViewModel => CheckEmailVerificationStatus - Task", "Warning");
                        // An exception yields an empty result rather than null. With its status
                        // blank, the result falls to the default case and is treated as not
                        // verified.
                        return new DarkWebScanEmailStatusResult();
                    }
                }).ContinueWith(prev =>
                {
                    try
                    {
                        DarkWebScanEmailStatusResult result = prev.Result;
                        if (result != null)
                        {
                            // The status text is matched case-insensitively after trimming, and a
                            // blank status selects the default case.
                            switch (string.IsNullOrWhiteSpace(result.status) ? string.Empty : result.status?.ToLower().Trim())
                            {
                                case "awaitingverification":
                                    EmailVerificationStatus = EmailVerificatonStatus.VerificationEmailSent;
                                    configKeyHelper.Update(ConfigKey.DWSEmailMonitor, email);


                                    // The countdown resumes from the persisted send time. For
                                    // example, sent at epoch 1000 and checked at 1120, 120 seconds
                                    // have passed and 180 remain, shown as "03:00". After more
                                    // than 300 seconds the remaining time is 0. Convert.ToInt32 of
                                    // a missing value gives 0, so the whole window counts as
                                    // passed.
                                    EpochTime = Convert.ToInt32(configKeyHelper.GetAppValue(ConfigKey.DWSEpochAtVerificationEmailSent));
                                    int timePassed = ellaLioHelper.GetCurrentEpochTime() - EpochTime;
                                    int remainingTime = timePassed <= 300 ? 300 - timePassed : 0;
                                    StartTimer(remainingTime);
                                    StartVerificationTimer();
                                    // Monitoring is off while the address is still unverified.
                                    DarkWebMonitoringEnabled = false;

                                    break;
                                case "verified":
                                    EmailVerificationStatus = EmailVerificatonStatus.Verified;
                                    configKeyHelper.Update(ConfigKey.DWSLastEmailVerified, email);
                                    configKeyHelper.Update(ConfigKey.DWSEmailMonitor, email);

                                    StopTimer();
                                    // Once verified, the address is remembered as the last
                                    // verified one, which VerifyEmail compares against. Monitoring
                                    // follows the monitor flag from the server.
                                    DarkWebMonitoringEnabled = result.monitor;
                                    break;
                                case "emailnotfound":
                                    EmailVerificationStatus = EmailVerificatonStatus.NotVerified;
                                    // An address unknown to the server is still stored as the
                                    // monitored address, but it is marked not verified.
                                    configKeyHelper.Update(ConfigKey.DWSEmailMonitor, email);

                                    DarkWebMonitoringEnabled = false;
                                    StopTimer();
                                    break;
                                // Any other status, including a blank one, marks the address not
                                // verified without storing it.
                                default:
                                    EmailVerificationStatus = EmailVerificatonStatus.NotVerified;
                                    DarkWebMonitoringEnabled = false;
                                    StopTimer();
                                    break;
                            }
                        }
                        else
                        {
                            // A null result does not change the monitoring flag. During load it
                            // restores the last known status; otherwise it marks the address not
                            // verified.
                            if (!Helper.CheckForInternetConnection())
                                Dashboard.InternetConnectionAvailable = false;
                            EmailVerificationStatus = isFromConstructor ? LastEmailStatus : EmailVerificatonStatus.NotVerified;
                            StopTimer();
                        }
                        // Checks started during load do not add a monitoring entry. Every other
                        // check records the address with its resulting status.
                        if (!isFromConstructor)
                            dwsEntriesHelper.InsertEmailMonitoring(email, Convert.ToString(EmailVerificationStatus), ellaLioHelper.GetCurrentEpochTime());
                        configKeyHelper.Update(ConfigKey.DWSEmailVerificationStatus, Convert.ToString(EmailVerificationStatus));

                        // These values are what OnKeyUp compares against. They are also why the
                        // check-status button is hidden after every completed check.
                        LastEmailMonitored = email;
                        LastEmailStatus = EmailVerificationStatus;
                        ShowCheckEmailStatusbtn = false;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "DWSViewModel => CheckEmailVerificationStatus - ContinueWith", "Warning");
                    }

                });
            }
            catch (Exception ex)
            {
                // Runs only if starting the task itself throws. It resets the status to Empty, and
                // that value is persisted through the setter.
                EmailVerificationStatus = EmailVerificatonStatus.Empty;
                Helper.WriteLogEntries(ex, "DWSViewModel => CheckEmailVerificationStatus", "Error");
            }
        }
    }
}
