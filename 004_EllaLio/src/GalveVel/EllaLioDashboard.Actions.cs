using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalveVel.Models;
using System.Windows.Markup;
using System.Windows.Documents;
using GalveVel.ModelHelper;
using System.Windows.Media.Animation;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;
using GalveVel.ViewModels;
using GalveVel.Views;
using Xceed.Wpf.Toolkit;
using System.Windows.Interop;
using static GalveVel.ModelHelper.Constants;
using System.Resources;
using System.Windows.Controls.Primitives;
using System.IO;
using MessageBox = System.Windows.MessageBox;

namespace GalveVel
{
    public partial class EllaLioDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Static counters shared by every dashboard instance; each starts at zero and nothing here
        /// changes them.
        /// </summary>
        private static int ResellerCalloutTry = 0;
        private static int FreemiumCalloutTry = 0;
        /// <summary>
        /// Read once when the type is initialized, so a later change to the setting is not seen.
        /// </summary>
        private static int MaxVPNReConnectTry = AppSettingsConfig.MaximumVPNReconnectTry;
        public static IPMHelper ipmHelper = new IPMHelper();
        public static int ObfuscactionTimerMinutes = 0;
        /// <summary>
        /// Holds the time the type was first initialized until some other code assigns it.
        /// </summary>
        public static DateTime ObfuscationTimerStartAt = DateTime.Now;




        /// <summary>
        /// Reads prev.Result to fill the version and update-date properties, then returns that same
        /// result, so the settings pass through unchanged. Any exception is logged as a warning,
        /// leaving the properties as far as they were set.
        /// </summary>
        private EllaLioSettingsModel LoadInitialSettingsContinuation(Task<EllaLioSettingsModel> prev)
        {
            try
            {
                if (prev != null && prev.Result != null)
                {
                    // "..." is the placeholder for a missing Uc value, and the check below skips
                    // the comparison whenever either version is still "...".
                    LatestVersionReleaseOn = String.IsNullOrEmpty(Uc?.ReleaseDateStr) ? "..." : Uc?.ReleaseDateStr;
                    LastUpdated = prev.Result.AppLastUpdate;
                    CurrentVersion = prev.Result.CurrentVersion;
                    LatestVersion = String.IsNullOrEmpty(Uc?.VersionStr) ? "..." : Uc?.VersionStr;
                    if (LatestVersion != "..." && CurrentVersion != "..." && !String.IsNullOrWhiteSpace(CurrentVersion) && !String.IsNullOrWhiteSpace(LatestVersion))
                    {
                        // Compares dotted segments left to right and keeps whichever version is
                        // higher. For example, current 1.2.3 and latest 1.3 stop at the second
                        // segment, where 3 > 2, and 1.3 stays. Current 1.2.3 and latest 1.2 run
                        // out of latest segments while equal, so 1.2.3 is shown. Current 1.2 and
                        // latest 1.2.1 run out of current segments first, so 1.2.1 stays.
                        var LatestVersionList = LatestVersion?.Split('.')?.ToList();
                        var CurrentVersionList = CurrentVersion?.Split('.')?.ToList();
                        // maxCount is the shorter list's length. The end-of-list checks below
                        // break out by the last shared index.
                        int? maxCount = LatestVersionList?.Count > CurrentVersionList?.Count ? CurrentVersionList?.Count : LatestVersionList?.Count;
                        if (LatestVersionList == null) {
                            LatestVersion = CurrentVersion;
                        }
                        else {
                            for (int i = 0; i <= maxCount; i++) {
                                // Segments are compared as integers, so 10 ranks above 9. A
                                // non-numeric segment throws and ends up in the catch.
                                if (Convert.ToInt32(CurrentVersionList[i]) > Convert.ToInt32(LatestVersionList[i]))
                                {
                                    LatestVersion = CurrentVersion;
                                    break;
                                }
                                if (Convert.ToInt32(LatestVersionList[i]) > Convert.ToInt32(CurrentVersionList[i])) {
                                    break;
                                }
                                // Reaching the end of the latest list with all segments equal
                                // means the latest is not newer, so the current version is shown.
                                if (LatestVersionList != null && LatestVersionList.Count - 1 <= i)
                                {
                                    LatestVersion = CurrentVersion;
                                    break;
                                }
                                if (CurrentVersionList != null && CurrentVersionList.Count - 1 <= i)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, $"LoadInitialSettings - ContinueWith", LogLevel.Warning); }

            return prev.Result;
        }
        #region Public Methods

        /// <summary>
        /// Only Chrome, Firefox and Opera have an extension ID key. Any other value leaves browser
        /// null, and nothing is called.
        /// </summary>
        public void ExecuteProtectionOnAction(AllowedBrowsers b)
        {
            try
            {
                KeyValuePair<AllowedBrowsers?, string>? browser = null;
                switch (b)
                {
                    case AllowedBrowsers.GoogleChrome:
                        browser = new KeyValuePair<AllowedBrowsers?, string>(AllowedBrowsers.GoogleChrome, ConfigKey.ChromeExtensionID);
                        break;
                    case AllowedBrowsers.MozillaFirefox:
                        browser = new KeyValuePair<AllowedBrowsers?, string>(AllowedBrowsers.MozillaFirefox, ConfigKey.FirefoxExtensionID);
                        break;
                    case AllowedBrowsers.Opera:
                        browser = new KeyValuePair<AllowedBrowsers?, string>(AllowedBrowsers.Opera, ConfigKey.OperaExtensionID);
                        break;
                }

                if (browser.HasValue)
                    ObfuscateBrowserFingerprint(browser.Value, true);
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteProtectionOnAction", LogLevel.Error); }
        }
        public void ExecuteAddCookieWhitelistAction(string param)
        {
            try
            {
                bool isValidUrl = false;
                if (!String.IsNullOrWhiteSpace(param))
                {
                    string rawUrl = param.ToLower();
                    string cookieWhitelistPath = LocalAppDataFolder.LocalAppDataEllaLioPath + LocalAppDataFolder.CookieWhitelistPath;
                    rawUrl = String.IsNullOrEmpty(rawUrl) ? string.Empty : rawUrl.Trim().ToLower();
                    rawUrl = rawUrl.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                    rawUrl = (rawUrl.IndexOf("/") > 0) ? rawUrl.Substring(0, rawUrl.IndexOf("/")) : rawUrl;
                    rawUrl = (rawUrl.IndexOf("?") > 0) ? rawUrl.Substring(0, rawUrl.IndexOf("?")) : rawUrl;
                    if (String.IsNullOrEmpty(rawUrl))
                    {
                        isValidUrl = true;
                    }
                    else
                    {
                        rawUrl = String.IsNullOrEmpty(rawUrl) ? string.Empty : rawUrl.Trim().ToLower();
                        rawUrl = rawUrl.Replace("https://", "").Replace("http://", "").Replace("www.", "");
                        rawUrl = (rawUrl.IndexOf("/") > 0) ? rawUrl.Substring(0, rawUrl.IndexOf("/")) : rawUrl;
                        rawUrl = (rawUrl.IndexOf("?") > 0) ? rawUrl.Substring(0, rawUrl.IndexOf("?")) : rawUrl;
                        var cookieWhitelistLines = File.ReadAllLines(cookieWhitelistPath).ToArray();
                        // The duplicate check trims and ignores case, so a host already listed is
                        // not written again.
                        if (cookieWhitelistLines.Any(x => x.Trim().ToLower() == rawUrl.Trim().ToLower()))
                        {
                            isValidUrl = true;
                        }
                        else if (rawUrl.Contains(".") && !rawUrl.Contains(" ") && rawUrl != Convert.ToString(this.languageDictionary["EnterAWebsiteToWhitelist"]) && rawUrl.Length > 3)
                        {
                            // Reached only for a host with a dot, no spaces, more than three
                            // characters, and not equal to the localized placeholder text.
                            isValidUrl = false;
                            File.AppendAllLines(cookieWhitelistPath, new string[] { rawUrl });
                            param = string.Empty;
                        }
                        else
                        {
                            isValidUrl = true;
                        }
                    }

                    if (!isValidUrl)
                    {
                        this.tabItmCookieRemoval.IsSelected = true;
                        this.ExecuteGetAppInFrontAction();
                        MyTracksTabViewModel?.OpenCookieWhitelistPopup();
                    }
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteAddCookieWhitelistAction", LogLevel.Error); }
            finally
            {
                // Runs whether or not the append or the UI calls threw, so the window is left
                // enabled.
                this.IsEnabled = true;
            }
        }
        /// <summary>
        /// Removes the first line that exactly matches param, case-sensitive and untrimmed, then
        /// rewrites the whole file. If no line matches, the file is rewritten with the same lines.
        /// The tab is selected and the popup opened either way.
        /// </summary>
        public void ExecuteRemoveCookieWhitelistAction(string param)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(param))
                {
                    string cookieWhitelistPath = LocalAppDataFolder.LocalAppDataEllaLioPath + LocalAppDataFolder.CookieWhitelistPath;
                    List<String> tempLst = File.ReadAllLines(cookieWhitelistPath).ToList();
                    if (!string.IsNullOrWhiteSpace(param))
                        tempLst.Remove(param);
                    File.WriteAllLines(cookieWhitelistPath, tempLst);
                    this.tabItmCookieRemoval.IsSelected = true;
                    this.ExecuteGetAppInFrontAction();

                    MyTracksTabViewModel?.OpenCookieWhitelistPopup();
                }

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "EllaLioDashboard => ExecuteRemoveCookieWhitelistAction", LogLevel.Error); }
        }
        #endregion Public Methods

    }
}
