using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Priroto.EllaLio;
using Priroto.EllaLio.Helper;
using Priroto.ModelHelper;
using GalveVel.ModelHelper;
using GalveVel.ViewModels;
using LicenseHelper = PrivacySDK.Lic.LicenseHelper;
using static GalveVel.ModelHelper.Constants;
using static GalveVel.ModelHelper.EnumHelper;

namespace GalveVel
{
    /// <summary>
    /// The dashboard's constructor and the state its other pieces use but none declares: the
    /// startup checks, the timers, the licence flags and the values its screens show.
    /// </summary>
    public partial class EllaLioDashboard
    {
        #region Startup checks

        /// <summary>
        /// The program's EllaLio folder beside TEMP was found.
        /// </summary>
        private bool isTempEllaLioPathGet;

        /// <summary>
        /// The program's install registry key (HKCU ...\Uninstall\TimenVersion) exists.
        /// </summary>
        public bool IsRegistryKeyExists { get; set; }

        /// <summary>
        /// The licence server was opened.
        /// </summary>
        public bool IsOpenKeySrvSuccess { get; set; }

        /// <summary>
        /// The licence key was read.
        /// </summary>
        public bool IsLicInitSuccess { get; set; }

        /// <summary>
        /// The licence passed the start checks; cleared when a check fails.
        /// </summary>
        public bool IsElecKeySuccess { get; set; } = true;

        /// <summary>
        /// The update service's answer when it was opened.
        /// </summary>
        private Upd.ReturnStatus rstatus;

        /// <summary>
        /// The operating system's name (WMI caption).
        /// </summary>
        private string machineConfig;

        /// <summary>
        /// The dark web scan's stored e-mail records.
        /// </summary>
        private DWSEntriesHelper dwsEntriesHelper;

        #endregion

        #region Licence flags

        /// <summary>
        /// The dark web scan is part of the licence.
        /// </summary>
        public bool IsDWSAvailable
        {
            get { return LicenseHelper.DWSAvailable; }
        }

        /// <summary>
        /// The Elite edition is offered.
        /// </summary>
        public bool IsEliteAvailable
        {
            get { return LicenseHelper.EliteAvailable; }
        }

        /// <summary>
        /// The free edition is offered.
        /// </summary>
        public bool IsFreemiumAvailable
        {
            get { return LicenseHelper.TrialAvailable; }
        }

        /// <summary>
        /// The user's e-mail address is known.
        /// </summary>
        public bool IsUserEmailAvailable
        {
            get
            {
                string email = configKeyHelper?.GetAppValue(ConfigKey.UserEmail);
                return !string.IsNullOrWhiteSpace(email) && email != "null";
            }
        }

        /// <summary>
        /// The stored main activation key.
        /// </summary>
        public string ActivationCode { get; set; }

        /// <summary>
        /// The stored Basic activation key.
        /// </summary>
        public string BasicActivationKey { get; set; }

        /// <summary>
        /// The activation key the VPN endpoints were loaded with.
        /// </summary>
        public string VpnActivationCode { get; set; }

        /// <summary>
        /// The purchase link offers the VPN upgrade (free editions).
        /// </summary>
        public bool IsToUpgradeVPN { get; set; }

        /// <summary>
        /// Days left of the free trial.
        /// </summary>
        private int _trialDaysLeft;

        /// <summary>
        /// The trial's days left as the screen shows them.
        /// </summary>
        public string TrialDaysLeft { get; set; }

        #endregion

        #region Timers

        /// <summary>
        /// The dashboard's dispatcher, for helpers that post work to the window.
        /// </summary>
        public static Dispatcher CustDispatcher { get; private set; }

        private DispatcherTimer dTSettings = new DispatcherTimer();
        private DispatcherTimer dTSettingsNF = new DispatcherTimer();
        private DispatcherTimer dTLicenseCheck = new DispatcherTimer();
        private DispatcherTimer dTExpiredBalloonPop = new DispatcherTimer();
        private DispatcherTimer dTResellerCallout = new DispatcherTimer();
        private DispatcherTimer dTFreemiumCallout = new DispatcherTimer();
        private DispatcherTimer dtV2APICallout = new DispatcherTimer();
        private DispatcherTimer dTTrackingAttempt = new DispatcherTimer();
        private DispatcherTimer dtClearCookieSchedulerCH;
        private DispatcherTimer dtClearCookieSchedulerFF;
        private DispatcherTimer dtClearCookieSchedulerIE;
        private DispatcherTimer dtClearCookieSchedulerEdge;
        private DispatcherTimer dtClearCookieSchedulerOpera;

        #endregion

        #region Screen state

        /// <summary>
        /// The onboarding's view model while onboarding runs.
        /// </summary>
        public OnboardingViewModel OnboardingScreenViewModel { get; set; }

        /// <summary>
        /// Onboarding has been completed.
        /// </summary>
        public bool HasSeenOnboarding { get; set; }

        /// <summary>
        /// The loading overlay is shown.
        /// </summary>
        public bool ShowLoadingOverlay { get; set; } = true;

        /// <summary>
        /// The value the privacy score's animation starts from.
        /// </summary>
        public int PrivacyScoreStartValue { get; set; }

        /// <summary>
        /// The sub-tab selected on the Reports tab.
        /// </summary>
        public int SelectedTabItemIndex { get; set; }

        /// <summary>
        /// The last tab change came from a mouse click.
        /// </summary>
        private bool IsTabClicked;

        /// <summary>
        /// The program's language.
        /// </summary>
        public EllaLioLanguages AppLanguage { get; set; }

        /// <summary>
        /// The browser information section is shown (English only).
        /// </summary>
        public bool IsBrowserInfoSectionVisible { get; set; }

        /// <summary>
        /// The support phone numbers are shown.
        /// </summary>
        public bool IsPhoneNumberDetailSectionVisible { get; set; } = true;

        /// <summary>
        /// The window's size and its left panel's width for the language.
        /// </summary>
        public double AppWindowWidth { get; set; }
        public double AppWindowHeight { get; set; }
        public double LeftPanelWidth { get; set; }

        /// <summary>
        /// The internet could be reached at the last check.
        /// </summary>
        public bool InternetConnectionAvailable { get; set; } = true;

        /// <summary>
        /// The dark web scan's first-load step.
        /// </summary>
        public int DWSFirstLoadSteps { get; set; }

        /// <summary>
        /// The dark web scan tab carries the "new" label.
        /// </summary>
        public bool ToShowDWSNewLabel { get; set; }

        /// <summary>
        /// Tracking detection (the network filter) is on.
        /// </summary>
        public bool IsTrackingDetectionEnabled { get; set; }

        /// <summary>
        /// The tracking switch may be changed (no filter start or stop is running).
        /// </summary>
        public bool AllowTrackingUpdate { get; set; } = true;

        /// <summary>
        /// Fingerprint change notifications are on.
        /// </summary>
        public bool IsFingerprintNotify
        {
            get { return _isFingerprintNotify; }
            set { _isFingerprintNotify = value; }
        }

        private bool _isFingerprintNotify;
        private bool _isTrackingNotify;
        private bool _isMinimizedAtStart;
        private bool _isStartAppAtSysteBoot;

        /// <summary>
        /// Tracking attempts blocked today, as the dashboard tab counts them.
        /// </summary>
        public string TrackingAttemptsBlockedToday
        {
            get { return DashboardTabViewModel?.TrackingAttemptsBlockedToday; }
        }

        /// <summary>
        /// The installed version, its date and the newest version offered.
        /// </summary>
        private string thisVersion;
        private string lastUpdated;
        public string LastUpdated { get; set; }
        public string LatestVersion { get; set; }
        public string LatestVersionReleaseOn { get; set; }

        #endregion

        /// <summary>
        /// Builds the dashboard: its helpers, the licence objects (PrivacySDK's LicenseHelper)
        /// and the start checks EllaLio_Loaded acts on, then the language and the stored
        /// settings it starts from.
        /// </summary>
        public EllaLioDashboard()
        {
            try
            {
                Dashboard = this;
                CustDispatcher = Dispatcher;
                configKeyHelper = new ConfigKeyHelper();
                ellaLioHelper = new EllaLioHelper();
                ellaLioEntriesHelper = new EllaLioEntriesHelper();
                ellaLioRegistryHelper = new RegistryHelper();
                dwsEntriesHelper = new DWSEntriesHelper();
                gaHelper = new GoogleAnalyticsHelper();
                bfp = new BrowserFingerprinting();

                string temp = Environment.GetEnvironmentVariable("TEMP");
                if (!string.IsNullOrWhiteSpace(temp) && Directory.GetParent(temp) != null)
                {
                    LocalAppDataFolder.LocalAppDataEllaLioPath = Path.Combine(Directory.GetParent(temp).FullName, "EllaLio");
                    isTempEllaLioPathGet = true;
                }

                EllaLioRegistryKey.TimenVersion = Registry.CurrentUser.OpenSubKey(RegistryPath.UninstallEllaLioTimeVersionPath, true);
                IsRegistryKeyExists = EllaLioRegistryKey.TimenVersion != null;

                Kc = LicenseHelper.Kc;
                Uc = LicenseHelper.Uc;
                Aa = new Ekc.AutoActivation();
                LicenseHelper.GetLicense();
                IsOpenKeySrvSuccess = LicenseHelper.OpenKeySrvInitialized;
                IsLicInitSuccess = LicenseHelper.LicenseInitialized;

                machineConfig = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().Select(o => Convert.ToString(o["Caption"])).FirstOrDefault();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => EllaLioDashboard", "Error");
            }

            InitializeComponent();
            SetLanguageDictionary();
            Dictionary.LanguageDictionary = languageDictionary;
            try
            {
                UserEmail = configKeyHelper.GetAppValue(ConfigKey.UserEmail);
                HasSeenHowTo = configKeyHelper.GetAppValue(ConfigKey.HasSeenHowTo)?.ToLower() == "true";
                Enum.TryParse(configKeyHelper.GetAppValue(ConfigKey.OnBoardingSteps), out OnboardingSteps step);
                OnboardingStep = step;
                ActivationCode = LicenseHelper.ActivationKey;
                BasicActivationKey = LicenseHelper.BasicActivationKey;
                AppVersion = Kc.IsRegistered()
                    ? (string.IsNullOrWhiteSpace(ActivationCode) && !string.IsNullOrWhiteSpace(BasicActivationKey) ? EllaLioVersion.Basic : EllaLioVersion.Elite)
                    : EllaLioVersion.FreeLimited;
                if (AppVersion == EllaLioVersion.FreeLimited)
                    UpdateFreeLicenseSetting(true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioDashboard => EllaLioDashboard - settings", "Error");
            }
        }

        /// <summary>
        /// Opens the Browsers tab.
        /// </summary>
        public void OpenBrowsersTab()
        {
            tabItmBrowsers.IsSelected = true;
        }
    }
}
