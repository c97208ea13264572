/*
 * Bridges the onboarding screen shown in the main form's RootBrowser to the app's settings and
 * licensing. Its methods read and write settings through PrivacyCore's ConfigHelper and the
 * registry, and ask PrivacySDK to change browser fingerprint handling or count cookies. They send
 * results back by running named script functions (UpdateOnboardingScreen, UpdatePrivacyScore,
 * UpdateLicenseMenu) with JSON built by Newtonsoft.Json. License state lives in static properties
 * of Index: the activation methods overwrite them and LoadOnboardingDetails reads them, so
 * ActivateLicense ends by reloading the onboarding details. Each method catches every exception,
 * logs it and falls back to a default result instead of rethrowing.
 */
using CefSharp;
using Newtonsoft.Json;
using PrivacyCore;
using PrivacyCore.Helper;
using PrivacyCore.Models;
using PrivacyCore.Models.Constants;
using PrivacyCore.Models.Enum;
using PrivacySDK;
using PrivacySDK.Lic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EllaLio.AppHelper;
using EllaLio.Models;
using static EllaLio.AppHelper.AppHelper;

namespace EllaLio.CefHelper
{
    public class CefAsyncOnboardingObject
    {
        /// <summary>
        /// Main form whose RootBrowser receives every script call and whose cefCommon supplies the
        /// privacy score and cookie timers; set once by the constructor.
        /// </summary>
        Index MainForm;

        public CefAsyncOnboardingObject(Index _mainForm)
        {
            MainForm = _mainForm;
        }

        #region Onboarding Methods

        /// <summary>
        /// Gathers everything the onboarding screen shows and hands it to UpdateOnboardingScreen as
        /// one JSON object: license flags and email from Index, the two browser lists built below,
        /// the tracking and onboarding settings, and a registry value. isLoadStep is passed through
        /// untouched; it defaults to true, and ActivateLicense passes false when it refreshes the
        /// screen after a license change.
        /// </summary>
        public void LoadOnboardingDetails(bool isLoadStep = true)
        {
            try
            {
                var isFreeAvailable = Index.FreeAvailable;
                var isEliteAvailable = Index.EliteAvailable;
                var licenseString = Index.LicenseString;
                var email = Index.UserEmail; //Userr email as a part of registration
                var browserList = UpdateBrowserProtectionDetails();
                var cookieList = UpdateBrowserCookiesList();
                var trackingAttemptInterval = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.TrackingAttemptInterval);
                // bool.TryParse ignores case and surrounding spaces, so "True" and " false " both
                // parse; a missing setting, null or any other text leaves notifyOnTrackingAttempt
                // false.
                bool.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.GlobalFGChangesNetFilter), out bool notifyOnTrackingAttempt);
                var onBoardingSteps = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(PrivacyCore.Models.Constants.ConfigKey.OnBoardingSteps);
                var onboardingComplete = PrivacyCore.PrivacyCore.Instance?.RegistryHelper?.GetHKCUKeyValue("PrivacyScore")?.String();
                // The anonymous object's property names become the JSON keys the script reads, so
                // renaming one of these locals changes the payload the page receives.
                MainForm.RootBrowser.ExecuteScriptAsync("UpdateOnboardingScreen", JsonConvert.SerializeObject(new {isFreeAvailable, isEliteAvailable, licenseString, email, onBoardingSteps, trackingAttemptInterval, notifyOnTrackingAttempt, browserList, cookieList, isLoadStep, onboardingComplete }));

                // The score goes out in its own UpdatePrivacyScore call after the screen data;
                // ExecuteScriptAsync queues each call without waiting for the script to finish.
                MainForm.RootBrowser.ExecuteScriptAsync("UpdatePrivacyScore", MainForm.cefCommon.GetPrivacyScore()); //To get privacy score when app reopens from crash
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex); }
        }


        /// <summary>
        /// Builds the protection list in the fixed order Internet Explorer, Chrome, Firefox, Edge,
        /// Opera, leaving out any type GetBrowsers did not report. For each type, the first
        /// matching entry gets IsProtectionEnabled from its GlobalFGChanges setting and
        /// IsExtensionEnabled set to true. If anything throws, the exception is logged and the list
        /// built so far is returned; that is null when the failure comes before the list is
        /// created.
        /// </summary>
        public List<BrowserDetails> UpdateBrowserProtectionDetails()
        {
            List<BrowserDetails> protectionBrowserList = null;
            List<BrowserDetails> detectedBrowsers = null; //List of installed browsers
            Dictionary<string, string> valuemap = null;
            try
            {
                //Get all installed browser list

                detectedBrowsers = PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowsers(out _); //Get browsers, Fetching Default browser property is not used in the method
                protectionBrowserList = new List<BrowserDetails>();

                var validationConfigList = new string[] { ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesFF,
                   ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesOPERA
                };

                // One GetValues call fetches all five protection settings; when it yields no map,
                // every browser ends with protection off because fieldvalue stays empty.
                valuemap = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValues(validationConfigList); //Get all configuration values at once

                var fieldvalue = string.Empty;
                bool isConfigValuetrue = false;
                // ieBrowser is the working variable for every browser type in turn, not only
                // Internet Explorer.
                var ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.InternetExplorer);
                if (ieBrowser != null)
                {
                    // A missing key makes TryGetValue set fieldvalue to null, and the ?. chain
                    // then hands null to bool.TryParse, which gives false. So " TRUE " turns
                    // protection on, while an absent key or "yes" leaves it off.
                    valuemap?.TryGetValue(ConfigKey.GlobalFGChangesIE, out fieldvalue);
                    bool.TryParse(fieldvalue?.Trim()?.ToLower(),out isConfigValuetrue);
                    ieBrowser.IsProtectionEnabled = isConfigValuetrue;
                    ieBrowser.IsExtensionEnabled = true;
                    protectionBrowserList.Add(ieBrowser);
                }
                // Resets the working values so the next browser starts from the same defaults as
                // the first.
                ieBrowser = null;
                isConfigValuetrue = false;
                fieldvalue = string.Empty;


                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.GoogleChrome);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.GlobalFGChangesCH, out fieldvalue);
                    bool.TryParse(fieldvalue?.Trim()?.ToLower(), out isConfigValuetrue);
                    ieBrowser.IsProtectionEnabled = isConfigValuetrue;
                    ieBrowser.IsExtensionEnabled = true;
                    protectionBrowserList.Add(ieBrowser);
                }
                ieBrowser = null;
                isConfigValuetrue = false;
                fieldvalue = string.Empty;
           

                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.MozillaFirefox);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.GlobalFGChangesFF, out fieldvalue);
                    bool.TryParse(fieldvalue?.Trim()?.ToLower(), out isConfigValuetrue);
                    ieBrowser.IsProtectionEnabled = isConfigValuetrue;
                    ieBrowser.IsExtensionEnabled = true;
                    protectionBrowserList.Add(ieBrowser);
                }
                ieBrowser = null;
                isConfigValuetrue = false;
                fieldvalue = string.Empty;


                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.MicrosoftEdge);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.GlobalFGChangesEDGE, out fieldvalue);
                    bool.TryParse(fieldvalue?.Trim()?.ToLower(), out isConfigValuetrue);
                    ieBrowser.IsProtectionEnabled = isConfigValuetrue;
                    ieBrowser.IsExtensionEnabled = true;
                    protectionBrowserList.Add(ieBrowser);
                }
                ieBrowser = null;
                isConfigValuetrue = false;
                fieldvalue = string.Empty;

                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.Opera);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.GlobalFGChangesOPERA, out fieldvalue);
                    bool.TryParse(fieldvalue?.Trim()?.ToLower(), out isConfigValuetrue);
                    ieBrowser.IsProtectionEnabled = isConfigValuetrue;
                    ieBrowser.IsExtensionEnabled = true;
                    protectionBrowserList.Add(ieBrowser);
                }
                return protectionBrowserList;

            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return protectionBrowserList;
            }
        }

        /// <summary>
        /// Builds the cookie list in the order Internet Explorer, Chrome, Opera, Edge, Firefox,
        /// which differs from the protection list's order. Each detected browser gets
        /// CookieSchedulingStatus from its CookieClearInterval setting and CookieCount from the
        /// matching PrivacySDK counter. On an exception the partly built list, or null, is returned
        /// after logging.
        /// </summary>
        public List<BrowserDetails> UpdateBrowserCookiesList()
        {
            List<BrowserDetails> cookieBrowserList = null;
            List<BrowserDetails> detectedBrowsers = null; //List of installed browsers
            Dictionary<string, string> valuemap = null;
            try
            {
                //Get all installed browser list

                detectedBrowsers = PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowsers(out _); //Get browsers, Fetching Default browser property is not used in the method
                cookieBrowserList = new List<BrowserDetails>();
                var validationConfigList = new string[] { ConfigKey.CookieClearIntervalCH, ConfigKey.CookieClearIntervalEdge,
                    ConfigKey.CookieClearIntervalFF, ConfigKey.CookieClearIntervalIE, ConfigKey.CookieClearIntervalOpera
                };

                valuemap = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValues(validationConfigList); //Get all configuration values at once


                var fieldvalue = string.Empty;
                int intconfigvalue = 0;
                var ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.InternetExplorer);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.CookieClearIntervalIE, out fieldvalue);
                    // int.TryParse accepts surrounding spaces, so " 7 " gives 7; a missing key,
                    // empty text or a non-number such as "weekly" gives 0.
                    int.TryParse(fieldvalue?.Trim()?.ToLower(), out intconfigvalue);
                    ieBrowser.CookieSchedulingStatus = intconfigvalue;
                    // Each count is read live from the SDK, once per detected browser, every time
                    // this list is built.
                    ieBrowser.CookieCount = PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.GetIECookieCount();
                    cookieBrowserList?.Add(ieBrowser);
                }
                ieBrowser = null;
                intconfigvalue = 0;
                fieldvalue = string.Empty;


                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.GoogleChrome);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.CookieClearIntervalCH, out fieldvalue);
                    int.TryParse(fieldvalue?.Trim()?.ToLower(), out intconfigvalue);
                    ieBrowser.CookieSchedulingStatus = intconfigvalue;
                    ieBrowser.CookieCount = PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.GetGoogleChromeCookieCount();
                    cookieBrowserList?.Add(ieBrowser);
                }
                ieBrowser = null;
                intconfigvalue = 0;
                fieldvalue = string.Empty;

           
                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.Opera);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.CookieClearIntervalOpera, out fieldvalue);
                    int.TryParse(fieldvalue?.Trim()?.ToLower(), out intconfigvalue);
                    ieBrowser.CookieSchedulingStatus = intconfigvalue;
                    ieBrowser.CookieCount = PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.GetOperaCookieCount();
                    cookieBrowserList?.Add(ieBrowser);
                }
                ieBrowser = null;
                intconfigvalue = 0;
                fieldvalue = string.Empty;


                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.MicrosoftEdge);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.CookieClearIntervalEdge, out fieldvalue);
                    int.TryParse(fieldvalue?.Trim()?.ToLower(), out intconfigvalue);
                    ieBrowser.CookieSchedulingStatus = intconfigvalue;
                    ieBrowser.CookieCount = PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.GetEdgeCookieCount();
                    cookieBrowserList?.Add(ieBrowser);
                }
                ieBrowser = null;
                intconfigvalue = 0;
                fieldvalue = string.Empty;

                
                ieBrowser = detectedBrowsers?.FirstOrDefault(br => br.Browser == PrivacyCore.Models.Enum.Browsers.MozillaFirefox);
                if (ieBrowser != null)
                {
                    valuemap?.TryGetValue(ConfigKey.CookieClearIntervalFF, out fieldvalue);
                    int.TryParse(fieldvalue?.Trim()?.ToLower(), out intconfigvalue);
                    ieBrowser.CookieSchedulingStatus = intconfigvalue;
                    ieBrowser.CookieCount = PrivacySDK.PrivacySDK.Instance.BrowserCookieHelper.GetMozillaFirefoxCookieCount();
                    cookieBrowserList?.Add(ieBrowser);
                }
                return cookieBrowserList;

            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return cookieBrowserList;
            }
        }

       
        public bool ObfuscateTrackingID(string _browser, bool enable)
        {
            string configValue = string.Empty;
            try
            {
                switch (_browser)
                {
                    case "InternetExplorer":
                        configValue = ConfigKey.GlobalFGChangesIE;
                        if (enable)
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateIEFingerprint();
                        else
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.IERestoreToDefault();
                        break;
                    case "GoogleChrome":
                        configValue = ConfigKey.GlobalFGChangesCH;
                        if (enable)
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateChromeFingerprint(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.GoogleChrome));
                        else
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ChromeRestoreToDefault();
                        break;
                    case "MozillaFirefox":
                        configValue = ConfigKey.GlobalFGChangesFF;
                        if (enable)
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateFirefoxFingerprint(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.MozillaFirefox));
                        else
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.FirefoxRestoreToDefault();
                        break;
                    case "MicrosoftEdge":
                        configValue = ConfigKey.GlobalFGChangesEDGE;
                        if (enable)
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateEdgeFingerprint();
                        else
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.EdgeRestoreToDefault();
                        break;
                    case "Opera":
                        configValue = ConfigKey.GlobalFGChangesOPERA;
                        if (enable)
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.ObfuscateOperaFingerprint(PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.Opera));
                        else
                            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.OperaRestoreToDefault();
                        break;
                    default:
                        return false;
                }

                // $"{enable}" writes "True" or "False", which the case-insensitive bool.TryParse
                // in UpdateBrowserProtectionDetails reads back as the same value.
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(configValue, $"{enable}");

                // The score refresh runs on a thread-pool task, so the result returns to the page
                // without waiting for GetPrivacyScore; the catch below does not cover errors
                // raised inside the task.
                Task.Factory.StartNew(() =>
                {
                    MainForm.RootBrowser.ExecuteScriptAsync("UpdatePrivacyScore", MainForm.cefCommon.GetPrivacyScore());
                });

                return enable;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return false;
            }
        }

        public void UpdateCookieClearingOption(string browser, string selectedValue)
        {
            selectedValue = string.IsNullOrEmpty(selectedValue) ? "0" : selectedValue.Trim();
            try
            {
                switch (browser?.Trim()?.ToLower())
                {
                    case "internetexplorer":
                        PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.CookieClearIntervalIE, selectedValue);
                        break;

                    case "googlechrome":
                        PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.CookieClearIntervalCH, selectedValue);
                        break;

                    case "opera":
                        PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.CookieClearIntervalOpera, selectedValue);
                        break;

                    case "microsoftedge":
                        PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.CookieClearIntervalEdge, selectedValue);
                        break;

                    case "mozillafirefox":
                        PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.CookieClearIntervalFF, selectedValue);
                        break;

                    default:
                        break;
                }

                // Call CommonHelper to handle timer related notifications
                MainForm.cefCommon.SetBrowsersSchedulingTimer(browser, Convert.ToInt32(selectedValue));

                MainForm.RootBrowser.ExecuteScriptAsync("UpdatePrivacyScore", MainForm.cefCommon.GetPrivacyScore());
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }


        /// <summary>
        /// Activates a key for an email and returns JSON. LicenseActivate receives the current
        /// Index.License and returns an error text, blank on success, along with the new license.
        /// Only a blank error together with a changed license updates Index, the V2FreeLimited
        /// flag, the activation callout, the restored data and the page. Re-entering a key that
        /// yields the same license therefore changes nothing, even though activation succeeded.
        /// </summary>
        public string ActivateLicense(string activationKey, string email)
        {
            string error = string.Empty;
            try
            {
                error = LicenseHelper.LicenseActivate(email, activationKey, "welcome", Index.License, out License newLicense);

                if (string.IsNullOrWhiteSpace(error) && Index.License != newLicense) //Activation successful and license change occured
                {
                    Index.UserEmail = email;
                    Index.License = newLicense;
                    Index.ActivationKey = activationKey;
                    Index.LicenseString = newLicense.String();
                    Index.LicenseDisabled = false;

                    // V2FreeLimited is "1" for the free license and "0" for every other level.
                    if (newLicense == License.free)
                        PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2FreeLimited", $"1");
                    else
                        PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2FreeLimited", $"0");

                    AppHelper.AppHelper.InstallEllaLioAPICallout_V2(EllaLio.Models.AppConstants.APICallType.activation.ToString(), null, null, false);

                    // Runs only after the Index fields above hold the new license.
                    MainForm.RestoreDataOnLicenseUpgrade(); //Add browser protection and cookie clearing

                    // A projection initializer takes the member name as its key, so
                    // Index.UserEmail appears as "UserEmail"; error is blank in this branch.
                    var response = JsonConvert.SerializeObject(new {
                        Index.UserEmail,
                        Index.AppLanguage,
                        Index.BasicActivationKey,
                        Index.ActivationKey,
                        Index.FreeAvailable,
                        Index.DwsAvailable,
                        Index.EliteAvailable,
                        Index.License,
                        Index.LicenseDisabled,
                        Index.LicenseString,
                        Index.OpenKeySrvInitialized,
                        Index.LicenseServerInitialized,
                        Index.RegistryValid,
                        Index.LocalAppDataValid,
                        error // pass error if there otherwise send empty string
                    });

                    //response can be handled in javascript side for action accordingly
                    MainForm.RootBrowser.ExecuteScriptAsync("UpdateLicenseMenu", response);

                    LoadOnboardingDetails(false); //To update the regional settings when license key s changed

                    return response; //Not used right now, whenever required can be used
                }
            } catch (Exception ex) { PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex); }

            // Reached on an activation error, on an unchanged license, and after an exception;
            // error then holds whatever LicenseActivate returned, or "" if the call threw before
            // returning.
            return JsonConvert.SerializeObject(new { error });
        }

        //Method called from Onboarding start free trial button only for activation of free trial
        public string ActivateFreeTrial(string email)
        {
            // Runs the trial activation and, when it succeeds with a changed license, updates
            // state as ActivateLicense does. It differs in three ways: ActivationKey is left
            // alone, the JSON carries the boolean response instead of error, and the onboarding
            // details are not reloaded. Whatever the outcome, the OnBoardingSteps setting then
            // decides the result: "done" ends onboarding and returns ""; anything else returns
            // "BeginSetup"; any exception returns "TrackingAlerts".
            try
            {
                var response = LicenseHelper.TrialActivate(email, "welcome", Index.License, out License newLicense);
               
                if (response && Index.License != newLicense) //Activation successful and license change occured
                {
                    Index.UserEmail = email;
                    Index.License = newLicense;
                    Index.LicenseString = newLicense.String();
                    Index.LicenseDisabled = false;

                    if (newLicense == License.free)
                        PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2FreeLimited", $"1");
                    else
                        PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("V2FreeLimited", $"0");

                    AppHelper.AppHelper.InstallEllaLioAPICallout_V2(EllaLio.Models.AppConstants.APICallType.activation.ToString(), null, null, false);

                    MainForm.RestoreDataOnLicenseUpgrade(); //Add browser protection and cookie clearing

                    var jsonRes = JsonConvert.SerializeObject(new
                    {
                        Index.UserEmail,
                        Index.AppLanguage,
                        Index.BasicActivationKey,
                        Index.ActivationKey,
                        Index.FreeAvailable,
                        Index.DwsAvailable,
                        Index.EliteAvailable,
                        Index.License,
                        Index.LicenseDisabled,
                        Index.LicenseString,
                        Index.OpenKeySrvInitialized,
                        Index.LicenseServerInitialized,
                        Index.RegistryValid,
                        Index.LocalAppDataValid,
                        response 
                    });
                    //response can be handled in javascript side for action accordingly
                    MainForm.RootBrowser.ExecuteScriptAsync("UpdateLicenseMenu", jsonRes);
                }

                // The comparison ignores case and surrounding spaces, so "Done " matches; if
                // GetValue returns null, ToLower throws and the catch returns "TrackingAlerts".
                if (PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.OnBoardingSteps).ToLower().Trim() == "done")
                {
                    Index.Onboarding = false;
                    // Replaces the onboarding page in RootBrowser with a fixed page after
                    // Index.Onboarding is cleared, as UpdateOnboardingSteps does for "done".
                    MainForm.RootBrowser.Load("https://www.privacy-home.example/");
                    return string.Empty;
                }
                else
                    return "BeginSetup";
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                return "TrackingAlerts";
            }
        }


        /// <summary>
        /// Saves the alert switch as "True" or "False" and the frequency text exactly as given.
        /// LoadOnboardingDetails later parses the switch into notifyOnTrackingAttempt and returns
        /// the frequency unparsed as trackingAttemptInterval. If the first save throws, the
        /// frequency is not saved and the score is not refreshed.
        /// </summary>
        public void UpdateTrackingAlert(bool enable, string selectedFrequency)
        {
            try
            {
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(PrivacyCore.Models.Constants.ConfigKey.GlobalFGChangesNetFilter, $"{enable}");
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(PrivacyCore.Models.Constants.ConfigKey.TrackingAttemptInterval, selectedFrequency);

                MainForm.RootBrowser.ExecuteScriptAsync("UpdatePrivacyScore", MainForm.cefCommon.GetPrivacyScore());
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex); }
        }

        /// <summary>
        /// Stores the step name it is given. A step of "done", in any case and with surrounding
        /// spaces, also clears Index.Onboarding and loads the same fixed page as ActivateFreeTrial.
        /// A null step ends in a logged exception without leaving onboarding.
        /// </summary>
        public void UpdateOnboardingSteps(string step)
        {
            try
            {
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(PrivacyCore.Models.Constants.ConfigKey.OnBoardingSteps, step);

                if (step.ToLower().Trim() == "done")
                {
                    Index.Onboarding = false;
                    MainForm.RootBrowser.Load("https://www.privacy-home.example/");
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds a purchase URL and opens it through LaunchBrowserForSearch. Each of the three
        /// HKLM base URLs gets the GUID registry value and the current activation key as query
        /// parameters, and UTM parameters are appended with the app_version registry value as
        /// utm_source.
        /// </summary>
        public void LaunchPurchaseUrl()
        {
            try
            {
                var guid = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.GUID);
                // bool.Parse accepts only "True" or "False" in any case; any other value throws,
                // and a missing value throws when ToString is called on null. The catch then logs
                // the error and nothing is opened.
                bool isEliteAvailable = bool.Parse(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.IsEliteAvailable).ToString());
                var ellalioUrl = $"{PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("PurchaseURL1")}?guid={guid}&activation_key={Index.ActivationKey}";
                var dwsUrl = $"{PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("PurchaseURL3")}?guid={guid}&activation_key={Index.ActivationKey}";
                var tradeOffUrl = $"{PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("PurchaseURL2")}?guid={guid}&activation_key={Index.ActivationKey}";
                var utmterm = "purchase_activationkey";
                var utmcam = "welcome";

                // Free and dws licenses go to PurchaseURL2 when elite is available and to
                // PurchaseURL1 otherwise; for example, License.dws without elite picks
                // PurchaseURL1, and any other license picks PurchaseURL3.
                var purchaseUrl = (Index.License == License.free || Index.License == License.dws) ?
                    (isEliteAvailable ? tradeOffUrl : ellalioUrl) : dwsUrl;

                var appversion = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue("app_version");

                var url = $"{purchaseUrl}&utm_source={appversion}&utm_medium=ellalioapp_windows&utm_campaign={utmcam}&utm_term={utmterm}&utm_content=freetostandard";

                PrivacyCore.PrivacyCore.Instance.BrowserHelper.LaunchBrowserForSearch(url);
            }
            catch (Exception ex) { PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex); }
        }
        #endregion
    }
}
