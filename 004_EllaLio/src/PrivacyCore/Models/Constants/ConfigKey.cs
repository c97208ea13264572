/*
 * Gives PrivacyCore's callers the CONFIG and registry key names under their own namespace. Each
 * field copies the member of GalveVel.ModelHelper.Constants.ConfigKey with the same name, so the
 * stored strings are exactly GalveVel's; only CookieClearedToday is a literal defined here.
 * Because the fields are static readonly rather than const, they are set once when the class is
 * first used and callers read them at run time instead of having the strings compiled into their
 * own code.
 */
using Keys = GalveVel.ModelHelper.Constants.ConfigKey;

namespace PrivacyCore.Models.Constants
{
    /// <summary>
    /// Names of the CONFIG rows and HKCU TimenVersion values PrivacyCore's callers use. They are
    /// the keys GalveVel.ModelHelper.Constants.ConfigKey already names, so every version of the
    /// program reads and writes the same rows. Not static, so that PrivacyCore.Helper.Constants
    /// can carry the same names as its nested ConfigKey.
    /// </summary>
    public class ConfigKey
    {
        /// <summary>
        /// Protected, so nothing outside a derived class can create an instance; C# still lets the
        /// static fields be reached through a derived type's name.
        /// </summary>
        protected ConfigKey()
        {
        }

        /// <summary>
        /// Each initializer reads the Keys member with the same name, so a new key has to exist in
        /// Keys before a field here can copy it.
        /// </summary>
        public static readonly string ActivationKey = Keys.ActivationKey;
        public static readonly string AllowHttpsTracking = Keys.AllowHttpsTracking;
        public static readonly string AppVersion = Keys.AppVersion;
        public static readonly string BasicActivationKey = Keys.BasicActivationKey;
        /// <summary>
        /// Holds CookieClearingSettings as JSON; BrowserCookieHelper.ClearSelectedContent writes it
        /// only when the choice is to be remembered and settings is not null.
        /// </summary>
        public static readonly string ClearDataSelectionSetting = Keys.ClearDataSelectionSetting;
        public static readonly string CommandArgs = Keys.CommandArgs;
        /// <summary>
        /// One clearing-interval key per browser, suffixed with the short names CH, Edge, FF, IE
        /// and Opera that the Browsers enum also carries.
        /// </summary>
        public static readonly string CookieClearIntervalCH = Keys.CookieClearIntervalCH;
        public static readonly string CookieClearIntervalEdge = Keys.CookieClearIntervalEdge;
        public static readonly string CookieClearIntervalFF = Keys.CookieClearIntervalFF;
        public static readonly string CookieClearIntervalIE = Keys.CookieClearIntervalIE;
        public static readonly string CookieClearIntervalOpera = Keys.CookieClearIntervalOpera;
        /// <summary>
        /// Holds the epoch of the last clear; BrowserCookieHelper compares its local date with
        /// today to decide whether CookieClearedToday carries on or restarts from 0.
        /// </summary>
        public static readonly string CookiesLastCleared = Keys.CookiesLastCleared;
        public static readonly string DWSEmailMonitor = Keys.DWSEmailMonitor;
        public static readonly string DWSEmailMonitoringEnabled = Keys.DWSEmailMonitoringEnabled;
        public static readonly string DWSEmailVerificationStatus = Keys.DWSEmailVerificationStatus;
        public static readonly string DWSFirstLoad = Keys.DWSFirstLoad;
        public static readonly string DWSLastEmailVerified = Keys.DWSLastEmailVerified;
        public static readonly string DWSNewIntalled = Keys.DWSNewIntalled;
        public static readonly string EpochAtActivation = Keys.EpochAtActivation;
        public static readonly string EpochAtTimerTrackingIDChangedAt = Keys.EpochAtTimerTrackingIDChangedAt;
        public static readonly string EpochInstalledDate = Keys.EpochInstalledDate;
        public static readonly string GUID = Keys.GUID;
        public static readonly string GlobalFGChangesCH = Keys.GlobalFGChangesCH;
        public static readonly string GlobalFGChangesEDGE = Keys.GlobalFGChangesEDGE;
        public static readonly string GlobalFGChangesFF = Keys.GlobalFGChangesFF;
        public static readonly string GlobalFGChangesIE = Keys.GlobalFGChangesIE;
        public static readonly string GlobalFGChangesNetFilter = Keys.GlobalFGChangesNetFilter;
        public static readonly string GlobalFGChangesOPERA = Keys.GlobalFGChangesOPERA;
        public static readonly string HasSuccessfulExit = Keys.HasSuccessfulExit;
        public static readonly string IsEliteAvailable = Keys.IsEliteAvailable;
        public static readonly string IsFingerprintNotify = Keys.IsFingerprintNotify;
        /// <summary>
        /// Written with Convert.ToString of a bool, so it reads back as "True" or "False".
        /// </summary>
        public static readonly string IsSaveMySetting = Keys.IsSaveMySetting;
        public static readonly string IsVPNToConnectAtStart = Keys.IsVPNToConnectAtStart;
        public static readonly string LastShownTrackingActivityID = Keys.LastShownTrackingActivityID;
        public static readonly string LicenseType = Keys.LicenseType;
        public static readonly string MinimizedAtStart = Keys.MinimizedAtStart;
        public static readonly string NextTrackingIDChangeIn = Keys.NextTrackingIDChangeIn;
        public static readonly string OnBoardingSteps = Keys.OnBoardingSteps;
        public static readonly string ResellerCalloutSuccess = Keys.ResellerCalloutSuccess;
        public static readonly string RestoreBackupData = Keys.RestoreBackupData;
        public static readonly string StartEllaLioAtBoot = Keys.StartEllaLioAtBoot;
        /// <summary>
        /// A running total kept as a decimal string; UpdateCookieDataAfterClearing adds each clear
        /// to it and treats a value that doesn't parse as 0.
        /// </summary>
        public static readonly string TotalCookiesCleared = Keys.TotalCookiesCleared;
        public static readonly string TrackignDetailsAutomatic = Keys.TrackignDetailsAutomatic;
        public static readonly string TrackignDetailsChrome = Keys.TrackignDetailsChrome;
        public static readonly string TrackignDetailsFirefox = Keys.TrackignDetailsFirefox;
        public static readonly string TrackignDetailsOpera = Keys.TrackignDetailsOpera;
        public static readonly string TrackingAttemptInterval = Keys.TrackingAttemptInterval;
        /// <summary>
        /// The blocked-attempt counters come in six keys: CurrentID, Today, Month and Total here,
        /// with Week and Year further down.
        /// </summary>
        public static readonly string TrackingAttemptsBlocked_CurrentID = Keys.TrackingAttemptsBlocked_CurrentID;
        public static readonly string TrackingAttemptsBlocked_Month = Keys.TrackingAttemptsBlocked_Month;
        public static readonly string TrackingAttemptsBlocked_Today = Keys.TrackingAttemptsBlocked_Today;
        public static readonly string TrackingAttemptsBlocked_Total = Keys.TrackingAttemptsBlocked_Total;
        public static readonly string UserEmail = Keys.UserEmail;
        public static readonly string VPNEndpointSelected = Keys.VPNEndpointSelected;
        public static readonly string VpnNetworkState = Keys.VpnNetworkState;
        public static readonly string TrackingAttemptsBlocked_Week = Keys.TrackingAttemptsBlocked_Week;
        public static readonly string TrackingAttemptsBlocked_Year = Keys.TrackingAttemptsBlocked_Year;
        public static readonly string EdgeExtensionID = Keys.EdgeExtensionID;
        public static readonly string ChromeExtensionID = Keys.ChromeExtensionID;
        public static readonly string OperaExtensionID = Keys.OperaExtensionID;
        public static readonly string FirefoxExtensionID = Keys.FirefoxExtensionID;

        /// <summary>
        /// The clearing result the My Tracks tab shows for today (not among GalveVel's keys).
        /// </summary>
        public static readonly string CookieClearedToday = "CookieClearedToday";
    }
}
