/*
 * Connects the embedded browser page to the DWS service for breach scanning and email monitoring.
 * Each action reads the activation key and GUID from the current user's registry, calls DWSHelper,
 * writes results to config and the DWS entries store, and returns JSON to the page. When a remote
 * call fails, the page is told through a background task that runs the "ConnectionLostDesign"
 * script with the internet connection check result. The onboarding step, the monitored email and
 * the verification status are kept in fields shared across calls. LoadDWSDetails reloads those
 * fields from config and pushes them to the page.
 */
using CefSharp;
using Newtonsoft.Json;
using PrivacyCore;
using PrivacyCore.Models;
using PrivacyCore.Models.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using EllaLio.AppHelper;
using EllaLio.Models;
using PrivacyCore.Helper;

namespace EllaLio.CefHelper.Tabs
{
    public class CefAsyncDWSObject
    {
        /// <summary>
        /// Used only to reach RootBrowser, the page on which every script in this class is run.
        /// </summary>
        private Index MainForm;
        private DWSHelper dwsHelper;
        /// <summary>
        /// Onboarding progress: only the values 2 and 3 are written here. Each change is saved
        /// under DWSFirstLoad so it survives restarts.
        /// </summary>
        private int dwsFirstLoadSteps;
        private string emailMonitored;
        private string lastEmailVerified;
        /// <summary>
        /// Kept in memory between calls, because CheckEmailVerificationStatus reads the previous
        /// value to decide whether monitoring must be switched off.
        /// </summary>
        private EmailVerificatonStatus verificationStatus;
        public int DWSFirstLoadSteps
        {
            get { return dwsFirstLoadSteps; }
            set { dwsFirstLoadSteps = value; }
        }
        public string EmailMonitored
        {
            get { return emailMonitored; }
            set { emailMonitored = value; }
        }
        public string LastEmailVerified
        {
            get { return lastEmailVerified; }
            set { lastEmailVerified = value; }
        }
        public EmailVerificatonStatus VerificationStatus
        {
            get { return verificationStatus; }
            set { verificationStatus = value; }
        }
        /// <summary>
        /// Each instance creates and owns its own DWSHelper, which performs every remote call
        /// below.
        /// </summary>
        public CefAsyncDWSObject(Index _mainForm)
        {
            MainForm = _mainForm;
            dwsHelper = new DWSHelper();
        }
        #region Design
        /// <summary>
        /// This method loads the initial details required for the DWS design 
        /// </summary>
        public void LoadDWSDetails()
        {
            try
            {
                // The page gets no DWSDataUpdate at all unless DWS is available and the license is
                // PROFESSIONAL or ULTIMATE.
                if (Index.DwsAvailable)
                {
                    if (Index.License == PrivacyCore.Models.Enum.License.PROFESSIONAL || Index.License == PrivacyCore.Models.Enum.License.ULTIMATE)
                    {
                        dwsFirstLoadSteps = 2;
                        int.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.DWSFirstLoad), out dwsFirstLoadSteps);
                        emailMonitored = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.DWSEmailMonitor);
                        // Config may hold whitespace or the literal text "null"; both become an
                        // empty string, so the page sees only a real address or nothing.
                        emailMonitored = string.IsNullOrWhiteSpace(emailMonitored) || emailMonitored == "null" ? string.Empty : emailMonitored;
                        var emailMonitoringEnabled = false;
                        bool.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.DWSEmailMonitoringEnabled), out emailMonitoringEnabled);
                        System.Enum.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.DWSEmailVerificationStatus), out verificationStatus);
                        lastEmailVerified = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.DWSLastEmailVerified);
                        // The JSON keys come from the local and field names (dwsFirstLoadSteps,
                        // emailMonitored and so on), so renaming any of them changes what the page
                        // receives.
                        MainForm.RootBrowser.ExecuteScriptAsync("DWSDataUpdate", JsonConvert.SerializeObject(new { dwsFirstLoadSteps, emailMonitored, verificationStatus, emailMonitoringEnabled, lastEmailVerified }));
                        // The connection check runs on a background task, so loading does not wait
                        // for it; its result is passed as the script argument.
                        Task.Factory.StartNew(() => { MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()); });
                    }
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
        /// <summary>
        /// This method handles to animate the Tab positions
        /// </summary>
        public void TabNavigation(string tab)
        {
            try
            {
                // Only "on-boarding-3" has an effect: it sets the step to 2 and persists it. The
                // first two tabs and any unknown tab do nothing.
                switch (tab)
                {
                    case "on-boarding-1":
                    case "on-boarding-2":
                        break;
                    case "on-boarding-3":
                        DWSFirstLoadSteps = 2;
                        PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.DWSFirstLoad, $"{DWSFirstLoadSteps}");
                        break;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
        /// <summary>
        /// This method scans the given email with the Dark Web Scan API
        /// </summary>
        public string ScanEmail(string emailId, DateTime dateTime)
        {
            try
            {
                // Lowercasing means the same address is sent and stored the same way whatever its
                // case. A null emailId throws here, and the catch then returns an empty result.
                emailId = emailId.ToLower();
                // The first scan after onboarding moves step 2 to 3 and saves it. Later scans
                // leave the step unchanged.
                if (DWSFirstLoadSteps == 2)
                {
                    DWSFirstLoadSteps = 3;
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSFirstLoad, $"{DWSFirstLoadSteps}");
                }
                // The credentials are read from HKCU on every call rather than cached, so a
                // changed activation key takes effect on the next request.
                var regActivationKey = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey));
                var regGuid = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.GUID));
                var scanResult = dwsHelper.DarkWebScanCallout(emailId, regActivationKey, regGuid);
                // A null latestBreach is the only failure signal checked, and it triggers the
                // connection-lost script. Processing still continues, so the result is saved and
                // returned anyway.
                if (scanResult.latestBreach == null)
                {
                    //Triggering the Connection Lost Alert
                    Task.Factory.StartNew(() => { MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()); });
                }
                if (scanResult.latestBreach != null)
                {
                    // Blank categories and those in DWSExcludeCategory are dropped. Duplicates are
                    // kept in breach order.
                    List<string> finalCategories = scanResult.latestBreach.Where(x => !string.IsNullOrWhiteSpace(x.category) && !DWSConstants.DWSExcludeCategory.Contains(x.category)).Select(c => c.category).ToList();
                    List<string> extendedResult = new List<string>();
                    // Priority categories come first, in DWSPriorityCategory order, followed by
                    // the rest in breach order. For example, categories [b, a, c] with priority
                    // [c, a] give [c, a, b]. Remove drops only the first match, so for [a, b, a]
                    // with priority [a] the result is [a, b, a].
                    foreach (var item in DWSConstants.DWSPriorityCategory)
                    {
                        if (finalCategories.Contains(item))
                        {
                            extendedResult.Add(item);
                            finalCategories.Remove(item);
                        }
                    }
                    extendedResult.AddRange(finalCategories);
                    // Each category becomes a token with underscores turned into hyphens, for
                    // example "social_media" becomes "dws-social-media-capital".
                    for (var i = 0; i < extendedResult.Count; i++)
                    {
                        extendedResult[i] = $"dws-{extendedResult[i]}-capital";
                        extendedResult[i] = extendedResult[i].Replace('_', '-');
                    }
                    scanResult.finalCategories = extendedResult;
                }
                // The first scanned email becomes the in-memory monitored email only when none is
                // set. Nothing is written to config here.
                if (string.IsNullOrWhiteSpace(EmailMonitored))
                    EmailMonitored = emailId;
                // The full serialized result is stored with its breach count and the current epoch
                // time.
                PrivacyCore.PrivacyCore.Instance.DWSEntriesHelper.InsertScannedEmail(emailId, scanResult.count, AppHelper.AppHelper.CurrentEpochTime(), JsonConvert.SerializeObject(scanResult));
                // Only the Second parts of the two times are subtracted. When that difference is
                // under 2, the thread blocks for two seconds before the page gets its answer.
                if (DateTime.Now.Second - dateTime.Second < 2)
                    System.Threading.Thread.Sleep(2000);
                return JsonConvert.SerializeObject(scanResult);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                // On any exception the page still gets valid JSON, from a default
                // DarkWebScanResult.
                return JsonConvert.SerializeObject(new DarkWebScanResult());
            }
        }
        /// <summary>
        /// This method action to Enable/Disable the Email Monitoring 
        /// </summary>
        public object EnableDarkWebScan(string emailId, bool isEnable)
        {
            // The message stays empty unless the helper's out parameter sets it; it is passed back
            // to the page unchanged.
            var message = string.Empty;
            var hasRequestSuccess = false;
            try
            {
                var regActivationKey = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey));
                var regGuid = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.GUID));
                var hasUpdateSuccess = dwsHelper.DarkWebScanUpdateEmailMonitor(emailId, regActivationKey, regGuid, isEnable, out message);
                if(!hasUpdateSuccess)
                    Task.Factory.StartNew(() => { MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()); });
                // This is true only when the update succeeded and isEnable is true, so the config
                // records whether monitoring is now on. A successful disable stores and returns
                // false, and so does a failed enable.
                hasRequestSuccess = hasUpdateSuccess && isEnable ? true : false;
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSEmailMonitoringEnabled, $"{hasRequestSuccess}");
            }
            catch(Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                hasRequestSuccess = false;
            }
            // The declared return type is object, but the value is always a JSON string of
            // hasRequestSuccess and message.
            return JsonConvert.SerializeObject(new { hasRequestSuccess, message});
        }
        /// <summary>
        /// This method action to Send Verification Email
        /// </summary>
        public string SendVerificationEmail(string email)
        {
            var message = string.Empty;
            var hasRequestSuccess = false;
            // The last verified email is cleared before the request, so it stays cleared even if
            // sending fails or throws.
            PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSLastEmailVerified, string.Empty);
            try
            {
                var regActivationKey = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey));
                var regGuid = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.GUID));
                var isVerificationSentSuccess = dwsHelper.DarkWebScanVerifyEmail(email, regActivationKey, regGuid, out message);
                if(!isVerificationSentSuccess)
                    Task.Factory.StartNew(() => { MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()); });
                else
                {
                    // On success only config and the entries store change. The EmailMonitored and
                    // VerificationStatus properties keep their current values.
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSLastEmailVerified, string.Empty);
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSEmailMonitor, email);
                    PrivacyCore.PrivacyCore.Instance.DWSEntriesHelper.InsertEmailMonitoring(email, EmailVerificatonStatus.VerificationEmailSent.String(), AppHelper.AppHelper.CurrentEpochTime());
                }
                // On failure no config or store update is made beyond the earlier clear.
                hasRequestSuccess = isVerificationSentSuccess;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                hasRequestSuccess = false;
            }
            return JsonConvert.SerializeObject(new { hasRequestSuccess, message});
        }
        /// <summary>
        /// This method actions to check the email verification status
        /// </summary>
        public string CheckEmailVerificationStatus(string email, bool isFromConst = false)
        {
            string regActivationKey, regGuid;
            DarkWebScanEmailStatusResult emailStatusResult;
            try
            {
                regActivationKey = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey));
                regGuid = Convert.ToString(PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.GUID));
                emailStatusResult = dwsHelper.DarkWebScanEmailStatus(email, regActivationKey, regGuid);
                if (emailStatusResult == null)
                    Task.Factory.StartNew(() => { MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()); });
                // The status is trimmed and lowercased, so " Verified " matches "verified". A
                // blank status becomes empty and falls to the default case.
                switch (string.IsNullOrWhiteSpace(emailStatusResult.status)? string.Empty : emailStatusResult.status.Trim().ToLower())
                {
                    case "awaitingverification":

                        VerificationStatus = EmailVerificatonStatus.VerificationEmailSent;
                        PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSEmailMonitor, email);
                        break;

                    case "verified":

                        VerificationStatus = EmailVerificatonStatus.Verified;
                        PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSLastEmailVerified, email);
                        PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSEmailMonitor, email);
                        break;

                    case "emailnotfound":
                    default:

                        // A downgrade from Verified turns monitoring off remotely. Because
                        // isEnable is false, EnableDarkWebScan also saves
                        // DWSEmailMonitoringEnabled as false.
                        if (VerificationStatus == EmailVerificatonStatus.Verified)
                            EnableDarkWebScan(email, false);
                        VerificationStatus = EmailVerificatonStatus.NotVerified;
                        break;
                }
                // Every status outcome, including NotVerified, is saved to config, which
                // LoadDWSDetails reads back on the next load.
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSEmailVerificationStatus, VerificationStatus.String());
                // When isFromConst is true, config is still updated but no history row is added to
                // the entries store.
                if (!isFromConst)
                {
                    PrivacyCore.PrivacyCore.Instance.DWSEntriesHelper.InsertEmailMonitoring(email, VerificationStatus.String(), AppHelper.AppHelper.CurrentEpochTime());
                }
                // The enum member name is returned, for example "Verified", not the value written
                // to config.
                return VerificationStatus.ToString();
            }
            catch (Exception ex)
            {
                // After an exception the in-memory status becomes NotVerified, but config and the
                // entries store are not updated.
                VerificationStatus = EmailVerificatonStatus.NotVerified;
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return VerificationStatus.ToString();
            }
        }
        /// <summary>
        /// This method actions to edit the verified email
        /// </summary>
        public string EditVerifiedEmail(string newEmail, string oldEmail)
        {
            var message = string.Empty;
            var hasRequestSuccess = false;
            // Cleared before the request, as in SendVerificationEmail, so a failed edit also
            // leaves no last verified email.
            PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSLastEmailVerified, string.Empty);
            try
            {
                var regActivationKey = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey).String();
                var regGuid = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.GUID).String();
                var isEditSuccess = dwsHelper.DarkWebScanEditVerifiedEmail(newEmail, oldEmail, regActivationKey, regGuid, out message);
                if (!isEditSuccess)
                    Task.Factory.StartNew(() => { MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()); });
                else
                {
                    // After a successful edit, the new address becomes the monitored email and is
                    // logged as having a verification email sent. The old address is not touched
                    // locally.
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSLastEmailVerified, string.Empty);
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.DWSEmailMonitor, newEmail);
                    PrivacyCore.PrivacyCore.Instance.DWSEntriesHelper.InsertEmailMonitoring(newEmail, EmailVerificatonStatus.VerificationEmailSent.String(), AppHelper.AppHelper.CurrentEpochTime());
                }
                hasRequestSuccess = isEditSuccess;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
                hasRequestSuccess = false;
            }
            return JsonConvert.SerializeObject(new { hasRequestSuccess, message });
        }
        #endregion
    }
}
