using CefSharp;
using Newtonsoft.Json;
using PrivacyCore;
using PrivacyCore.Models;
using PrivacyCore.Models.Constants;
using PrivacyCore.Models.Enum;
using PrivacySDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrivacyCore.Helper;

namespace EllaLio.CefHelper.Tabs
{
    #region Helper Class to call function asynchronous way
    /// <summary>
    /// Class to call all the browsers functions async way from the javascript
    /// </summary>
    public class CefAsyncBrowsersObject
    {
        /// <summary>
        /// Gives access to RootBrowser, which receives the scripts, and to cefCommon, which
        /// supplies the score and card data.
        /// </summary>
        Index MainForm;
        /// <summary>
        /// Destination name for profile popup inline message
        /// </summary>
        private readonly string destination = "TrackingID";
        public CefAsyncBrowsersObject(Index _mainForm)
        {
            this.MainForm = _mainForm;
        }
        /// <summary>
        /// Call browser in the settings tab to show all the information
        /// </summary>
        public void UpdateBrowsersTab()
        {
            List<BrowserDetails> browserDetails = null;
            List<BrowserDetails> browsers = null;
            Dictionary<string, string> keyValues = null;
            try
            {
                BrowserDetails currentBrowser;
                // Only browsers that GetBrowsers reports can appear in the tab; a browser it does
                // not return is left out of the list entirely.
                browsers = PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowsers(out currentBrowser);
                // Filled in the fixed order IE, Chrome, Firefox, Edge, Opera below, whatever order
                // GetBrowsers returns.
                browserDetails = new List<BrowserDetails>();
                string[] keys = { ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesOPERA };
                // If ConfigHelper is missing, keyValues is null, the ?. calls below skip
                // TryGetValue, and every browser ends up with protection off.
                keyValues = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValues(keys);
                string outResult = string.Empty;
                bool isEnable = false;
                BrowserDetails ieBrowser = browsers?.FirstOrDefault(br => br.Browser == Browsers.IE);
                if (ieBrowser != null)
                {
                    keyValues?.TryGetValue(ConfigKey.GlobalFGChangesIE, out outResult);
                    // A missing key makes TryGetValue set outResult to null, which the ?. chain
                    // passes through so TryParse yields false. Text such as " True " trims to
                    // "true" and parses to true; any other text, such as "yes", gives false.
                    bool.TryParse(outResult?.Trim()?.ToLower(), out isEnable);
                    ieBrowser.IsProtectionEnabled = isEnable;
                    // The extension flag is set to true for every listed browser; only the
                    // protection flag depends on the stored config.
                    ieBrowser.IsExtensionEnabled = true;
                    browserDetails.Add(ieBrowser);
                }

                // One set of variables is reused for all five browsers, so it is reset before each
                // block.
                ieBrowser = null; isEnable = false; outResult = string.Empty;
                ieBrowser = browsers?.FirstOrDefault(br => br.Browser == Browsers.Chrome);
                if (ieBrowser != null)
                {
                    keyValues?.TryGetValue(ConfigKey.GlobalFGChangesCH, out outResult);
                    bool.TryParse(outResult?.Trim()?.ToLower(), out isEnable);
                    ieBrowser.IsProtectionEnabled = isEnable;
                    ieBrowser.IsExtensionEnabled = true;
                    browserDetails.Add(ieBrowser);
                }

                ieBrowser = null; isEnable = false; outResult = string.Empty;
                ieBrowser = browsers?.FirstOrDefault(br => br.Browser == Browsers.Firefox);
                if (ieBrowser != null)
                {

                    keyValues?.TryGetValue(ConfigKey.GlobalFGChangesFF, out outResult);
                    bool.TryParse(outResult?.Trim()?.ToLower(), out isEnable);
                    ieBrowser.IsProtectionEnabled = isEnable;
                    ieBrowser.IsExtensionEnabled = true;
                    browserDetails.Add(ieBrowser);
                }

                ieBrowser = null; isEnable = false; outResult = string.Empty;
                ieBrowser = browsers?.FirstOrDefault(br => br.Browser == Browsers.Edge);
                if (ieBrowser != null)
                {

                    keyValues?.TryGetValue(ConfigKey.GlobalFGChangesEDGE, out outResult);
                    bool.TryParse(outResult?.Trim()?.ToLower(), out isEnable);
                    ieBrowser.IsProtectionEnabled = isEnable;
                    ieBrowser.IsExtensionEnabled = true;
                    browserDetails.Add(ieBrowser);
                }

                ieBrowser = null; isEnable = false; outResult = string.Empty;
                ieBrowser = browsers?.FirstOrDefault(br => br.Browser == Browsers.Opera);
                if (ieBrowser != null)
                {

                    keyValues?.TryGetValue(ConfigKey.GlobalFGChangesOPERA, out outResult);
                    bool.TryParse(outResult?.Trim()?.ToLower(), out isEnable);
                    ieBrowser.IsProtectionEnabled = isEnable;
                    ieBrowser.IsExtensionEnabled = true;
                    browserDetails.Add(ieBrowser);
                }

                // If the total is not an integer, TryParse leaves totalTrackersFound at 0.
                int.TryParse(PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_Total).String(), out int totalTrackersFound);
                // True when at least one listed browser has protection on; with no browsers
                // detected this is false.
                bool autoProtectionOn = browserDetails.Any(a => a.IsProtectionEnabled);

                // The object is serialized first, so the JS function receives a single JSON text
                // argument holding TotalTrackersFound, AutoProtection and Browsers.
                this.MainForm.RootBrowser.ExecuteScriptAsync("BrowsersDataUpdate", JsonConvert.SerializeObject(new
                {
                    TotalTrackersFound = totalTrackersFound,
                    AutoProtection = autoProtectionOn,
                    Browsers = browserDetails
                }));
            }
            catch (Exception ex)
            {
                // On any failure nothing is sent, and the page keeps whatever it showed before.
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
        /// <summary>
        /// Function to obfuscate the tracking ID, enable=true or disable=false individual entity
        /// </summary>
        /// <param name="_browser">Name of the entity</param>
        /// <param name="enable">true or false </param>
        /// <returns>true or false based on success call</returns>
        public bool ObfuscateTrackingID(string _browser, bool enable)
        {
            string outResult = string.Empty;
            string trackingID = string.Empty;
            // A missing or unparsable notify flag leaves notify false, so no inline message is
            // shown.
            bool.TryParse(PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.IsFingerprintNotify), out bool notify);
            try
            {
                // The cases match the page's names. outResult here holds the config key name for
                // that browser, not a value. Chrome, Firefox and Opera pass their extension ID to
                // the SDK. IE and Edge read the tracking ID from the automatic key, while the
                // other three have their own keys.
                switch (_browser)
                {

                    case "InternetExplorer": outResult = ConfigKey.GlobalFGChangesIE; if (!enable) { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.IERestoreToDefault(); } else { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateIEFingerprint(); } trackingID = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackignDetailsAutomatic); break;
                    case "GoogleChrome": outResult = ConfigKey.GlobalFGChangesCH; if (enable) { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateChromeFingerprint(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Chrome)); } else { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ChromeRestoreToDefault(); } trackingID = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackignDetailsChrome); break;
                    case "MozillaFirefox": outResult = ConfigKey.GlobalFGChangesFF; if (enable) { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateFirefoxFingerprint(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Firefox)); } else { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.FirefoxRestoreToDefault(); } trackingID = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackignDetailsFirefox); break;
                    case "MicrosoftEdge": outResult = ConfigKey.GlobalFGChangesEDGE; if (enable) { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateEdgeFingerprint(); } else { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.EdgeRestoreToDefault(); } trackingID = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackignDetailsAutomatic); break;
                    case "Opera": outResult = ConfigKey.GlobalFGChangesOPERA; if (enable) { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateOperaFingerprint(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Opera)); } else { PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.OperaRestoreToDefault(); } trackingID = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackignDetailsOpera); break;
                    // An unknown name returns false before any SDK call or config write.
                    default: return false;
                }

                // The message is shown only when protection is being turned on and notifications
                // are enabled.
                if (enable && notify)
                {
                    this.MainForm.RootBrowser.ExecuteScriptAsync("ShowInlineIPM", JsonConvert.SerializeObject(new { Destination = destination, Message = trackingID }));
                }

                // The bool is written as "True" or "False". The check below lowercases before
                // comparing, so "True" still counts.
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(outResult, $"{enable}");
                string[] keys = { ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesOPERA };
                var keyValues = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValues(keys);
                // All five flags are read back, including the one just written, to decide whether
                // any browser is still protected.
                bool isAnyTrue = keyValues?.Any(a => a.Value?.ToLower()?.Trim() == "true") ?? false;
                // An unparsable or missing counter gives currentTrackerID 0.
                int.TryParse(PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.TrackingAttemptsBlocked_CurrentID), out int currentTrackerID);
                // Runs when the last protected browser is turned off. For example, with only
                // Chrome on and a counter of 12, disabling Chrome calls UpdateLastTrackerCount(12)
                // and sets the counter to "0".
                if (!isAnyTrue)
                {
                    PrivacyCore.PrivacyCore.Instance.TrackingHelper.UpdateLastTrackerCount(currentTrackerID);
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackingAttemptsBlocked_CurrentID, "0");
                }

                // Runs on a background task, so the method returns before the score and cards are
                // refreshed. Exceptions inside the task do not reach the catch below.
                Task.Factory.StartNew(() =>
                {
                    this.MainForm.RootBrowser.ExecuteScriptAsync("UpdatePrivacyScore", this.MainForm.cefCommon.GetPrivacyScore());
                    this.MainForm.RootBrowser.ExecuteScriptAsync("UpdateCardDetails", JsonConvert.SerializeObject(this.MainForm.cefCommon.GetCardsAndPrivacyStrengthsData()));
                });
                // Returns the requested state, so a disable that succeeds also returns false, the
                // same value as the error and unknown-name paths.
                return enable;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// Function to get Map the the Enity and extension uninstalled variable to pass in HTML
        /// </summary>
        /// <returns>Dictionary of Browsers => true or false </returns>
        public Dictionary<PrivacyCore.Models.Enum.Browsers, bool> GetUninstalledExtension()
        {
            // Starts with false for the three browsers that use extensions; IE and Edge never
            // appear in the map.
            Dictionary<PrivacyCore.Models.Enum.Browsers, bool> uninstalledStatus = new Dictionary<Browsers, bool>() { { Browsers.Chrome, false }, { Browsers.Firefox, false }, { Browsers.Opera, false } };
            try
            {
                BrowserDetails currentBrowser;
                var browsers = PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowsers(out currentBrowser);
                // A browser that is not detected maps to true. A detected one maps to whatever the
                // SDK's extension-installed check returns for its extension ID.
                if (browsers?.FirstOrDefault(x => x.Browser == Browsers.Chrome) == null)
                {
                    uninstalledStatus[Browsers.Chrome] = true;
                }
                else
                {
                    bool isChromeExtensionInstalled = PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.IsChromeExtensionInstalled(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Chrome));
                    uninstalledStatus[Browsers.Chrome] = isChromeExtensionInstalled;
                }

                if (browsers?.FirstOrDefault(x => x.Browser == Browsers.Firefox) == null)
                {
                    uninstalledStatus[Browsers.Firefox] = true;
                }
                else
                {
                    bool isFirefoxExtensionInstalled = PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.IsFirefoxExtensionInstalled(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Firefox));
                    uninstalledStatus[Browsers.Firefox] = isFirefoxExtensionInstalled;
                }

                if (browsers?.FirstOrDefault(x => x.Browser == Browsers.Opera) == null)
                {
                    uninstalledStatus[Browsers.Opera] = true;
                }
                else
                {
                    bool isOperaExtensionInstalled = PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.IsOperaExtensionInstalled(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Opera));
                    uninstalledStatus[Browsers.Opera] = isOperaExtensionInstalled;
                }

            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
            // After an exception, entries set before the failure keep their values and the rest
            // stay false.
            return uninstalledStatus;
        }
        /// <summary>
        /// Get Extension Installation Instructions to show in HTML
        /// </summary>
        /// <returns></returns>
        public string GetExtensionInstruction()
        {
            try
            {
                // The relative path is resolved against the process's current directory. A missing
                // file is logged and gives an empty string.
                return File.ReadAllText(@"AppHtml\popup\extension-instruction.html");
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Open the browser with extension page for installation
        /// </summary>
        /// <param name="browser">browser name</param>
        public void OpenBrowserWithExtensionPage(string browser)
        {
            try
            {
                // Any other name, including InternetExplorer and MicrosoftEdge, does nothing.
                switch (browser)
                {

                    case "GoogleChrome":
                        PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.OpenChromeWithExtensionPage();
                        break;
                    case "MozillaFirefox":
                        string tabURL = string.Empty;
                        // A running Firefox is shut down first, using the tab URL the check
                        // returns. The steps then run in order: copy the XPI, then open Firefox on
                        // the extension page.
                        if (PrivacyCore.PrivacyCore.Instance.BrowserHelper.IsBrowserAlreadyRunning(Browsers.Firefox, out tabURL))
                        {
                            PrivacyCore.PrivacyCore.Instance.BrowserHelper.ShutdownBrowserProcess(tabURL);
                        }

                        // The path returned here is what gets copied as the Firefox extension
                        // file.
                        string lastVersion = PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetFirefoxExtensionPath();

                        PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.InstallFirefoxExtensionByCopyXPI(lastVersion);
                        PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.OpenFirefoxWithExtensionPage();
                        break;
                    case "Opera":
                        PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.OpenOperaWithExtensionPage();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }
    }
    #endregion
}
