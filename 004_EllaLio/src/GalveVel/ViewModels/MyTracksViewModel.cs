/*
 * Backs the cookie removal tab. LoadCookieRemovalDetails refreshes the per-browser counts from
 * EllaLioHelper.GetCookieCount and reads the weekly cleared total from config.
 * UpdateFreeLimitedMyTracksSetting sets every browser's clearing schedule to Never, in config and
 * through SetSchedulingTimer, then asks for the privacy score to be recomputed. configKeyHelper is
 * created lazily by whichever of those two methods runs first, and failures are logged, leaving
 * earlier values in place.
 */
using System;
using System.Collections.Generic;
using GalveVel.ModelHelper;
using GalveVel.Models;
using Priroto.ModelHelper;
using ConfigKey = GalveVel.ModelHelper.Constants.ConfigKey;

namespace GalveVel.ViewModels
{
    /// <summary>
    /// The "My Tracks" (cookie removal) tab: cookies each browser holds, cookies cleared this
    /// week and each browser's cookie clearing schedule (CONFIG CookieClearInterval*, stored as
    /// the SchedulerOptions number). The dashboard hands in the popups and timers.
    /// </summary>
    public class MyTracksViewModel : BaseViewModel
    {
        #region Actions
        /// <summary>
        /// Callbacks the dashboard assigns; those invoked here use ?., so an unassigned one is
        /// skipped.
        /// </summary>
        public Action OpenCookieWhitelistPopup;
        public Action<AllowedBrowsers> OpenClearDataPopup;
        public Action UpdatePrivacyScore;
        public Action<string, string, NotificationsType> ShowNotificationPopup;
        public Action<string> ShowCustomBalloon;
        public Action<string, string> ShowUpgradePopup;
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;
        public Action<AllowedBrowsers, int> SetSchedulingTimer;
        #endregion

        private readonly EllaLioHelper ellaLioHelper = new EllaLioHelper();
        /// <summary>
        /// Null until first needed; both public methods create it on demand instead of the
        /// constructor.
        /// </summary>
        private ConfigKeyHelper configKeyHelper;

        /// <summary>
        /// Each browser's schedule key.
        /// </summary>
        private static readonly Dictionary<AllowedBrowsers, string> ScheduleKeys = new Dictionary<AllowedBrowsers, string>
        {
            { AllowedBrowsers.InternetExplorer, ConfigKey.CookieClearIntervalIE },
            { AllowedBrowsers.GoogleChrome, ConfigKey.CookieClearIntervalCH },
            { AllowedBrowsers.MozillaFirefox, ConfigKey.CookieClearIntervalFF },
            { AllowedBrowsers.MicrosoftEdge, ConfigKey.CookieClearIntervalEdge },
            { AllowedBrowsers.Opera, ConfigKey.CookieClearIntervalOpera }
        };

        #region Properties
        private int ieCookieCount;
        public int IECookieCount
        {
            get { return ieCookieCount; }
            set { ieCookieCount = value; OnPropertyChanged("IECookieCount"); }
        }

        private int edgeCookieCount;
        public int EdgeCookieCount
        {
            get { return edgeCookieCount; }
            set { edgeCookieCount = value; OnPropertyChanged("EdgeCookieCount"); }
        }

        private int chromeCookieCount;
        public int ChromeCookieCount
        {
            get { return chromeCookieCount; }
            set { chromeCookieCount = value; OnPropertyChanged("ChromeCookieCount"); }
        }

        private int firefoxCookieCount;
        public int FirefoxCookieCount
        {
            get { return firefoxCookieCount; }
            set { firefoxCookieCount = value; OnPropertyChanged("FirefoxCookieCount"); }
        }

        private int operaCookieCount;
        public int OperaCookieCount
        {
            get { return operaCookieCount; }
            set { operaCookieCount = value; OnPropertyChanged("OperaCookieCount"); }
        }

        private int cookieClearedByWeek;
        public int CookieClearedByWeek
        {
            get { return cookieClearedByWeek; }
            set { cookieClearedByWeek = value; OnPropertyChanged("CookieClearedByWeek"); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads the tab: cookie counts and cookies cleared this week.
        /// </summary>
        public void LoadCookieRemovalDetails()
        {
            try
            {
                // UpdateBrowserCookieCount catches its own errors, so a failed count read still
                // lets the weekly figure load.
                UpdateBrowserCookieCount();
                if (configKeyHelper == null)
                    configKeyHelper = new ConfigKeyHelper();
                int cleared;
                // A missing or non-numeric stored value leaves cleared at 0.
                int.TryParse(configKeyHelper.GetAppValue(ConfigKey.CookieClearedByWeek), out cleared);
                CookieClearedByWeek = cleared;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MyTracksViewModel => LoadCookieRemovalDetails");
            }
        }

        /// <summary>
        /// Reads the cookies each browser holds now.
        /// </summary>
        public void UpdateBrowserCookieCount()
        {
            try
            {
                // All five counts come from one read; if it throws, none of the properties change.
                BrowserCookieCount count = ellaLioHelper.GetCookieCount();
                IECookieCount = count.IE;
                EdgeCookieCount = count.Edge;
                ChromeCookieCount = count.Chrome;
                FirefoxCookieCount = count.Firefox;
                OperaCookieCount = count.Opera;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MyTracksViewModel => UpdateBrowserCookieCount");
            }
        }

        /// <summary>
        /// The free limited edition has no scheduled clearing: every browser's schedule goes to
        /// Never and its timer stops.
        /// </summary>
        public void UpdateFreeLimitedMyTracksSetting()
        {
            try
            {
                if (configKeyHelper == null)
                    configKeyHelper = new ConfigKeyHelper();
                // ScheduleKeys holds five browsers and no Global entry, so exactly five schedules
                // and timers are set.
                foreach (KeyValuePair<AllowedBrowsers, string> browser in ScheduleKeys)
                {
                    // Saved as the enum's number in text form, the same form the schedule keys are
                    // read back in.
                    configKeyHelper.Update(browser.Value, Convert.ToString((int)SchedulerOptions.Never));
                    SetSchedulingTimer?.Invoke(browser.Key, (int)SchedulerOptions.Never);
                }
                // Runs once after all browsers are updated, not once per browser.
                UpdatePrivacyScore?.Invoke();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MyTracksViewModel => UpdateFreeLimitedMyTracksSetting");
            }
        }
        #endregion
    }
}
