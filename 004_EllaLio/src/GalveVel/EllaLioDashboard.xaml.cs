/*
 * Part of the dashboard window that turns install and activation records into the app's licence
 * tier and its trial-related UI state. UpdateFreeLicenseSetting reads the install time from the
 * registry and counts the days left of a 30-day trial. It then sets AppVersion to FreeRegistered
 * or FreeLimited; on FreeLimited it saves the current browser and VPN settings through BackupData,
 * clears them, and tells the tab view models to apply their limited settings. DWSRegistryUpdate
 * records when the dark web scan tab was first unlocked and decides whether its "new" label still
 * shows. AddUpdateRequiredAppValues keeps the encrypted security data, the TimenVersion registry
 * key and the config store agreeing on install and activation epochs and identity fields.
 */
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using MyLibrary;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Deployment.Internal;
using System.Globalization;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Threading;
using GalveVel.ModelHelper;
using GalveVel.Models;
using RestoreBackupData = EllaLio.Models.RestoreBackupData;
using DWSConstants = EllaLio.AppHelper.DWSConstants;
using GalveVel.ViewModels;
using static GalveVel.ModelHelper.Constants;
using static GalveVel.ModelHelper.EnumHelper;

namespace GalveVel
{
    /// <summary>
    /// Interaction logic for EllaLioDashboard.xaml
    /// </summary>
    public partial class EllaLioDashboard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when a bound property of the dashboard changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to update the UI based on the Product is Free
        /// </summary>
        /// <param name="isFromLaunch">Mehtod call is from launch of the app</param>
        public void UpdateFreeLicenseSetting(bool isFromLaunch = false)
        {
            // Opened read-only; it is null when the key does not exist, and then the method
            // changes nothing at all.
            RegistryKey rsDirectories = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath);
            try
            {
                if (rsDirectories != null)
                {
                    // Kept so that the activation callout below fires only on a real change of
                    // tier.
                    var previousVersion = AppVersion;
                    string epochAtInstall = Convert.ToString(rsDirectories.GetValue("epochAtInstall"));

                    DateTime installedDate = DateTime.MinValue;

                    try
                    {
                        // epochAtInstall takes priority; the EllaLioInstalledDate value is read
                        // only when epochAtInstall is blank.
                        if (!string.IsNullOrWhiteSpace(epochAtInstall))
                        {
                            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            // Counts seconds from the Unix epoch, so installedDate is a UTC time.
                            installedDate = dateTime.AddSeconds(Convert.ToDouble(epochAtInstall));
                        }
                        else
                        {
                            string installedDateStr = Convert.ToString(rsDirectories.GetValue("EllaLioInstalledDate"));
                            try
                            {
                                // Tries a compact year-month-day string first. On a parse failure
                                // it falls back to the ToLocalDateTime extension, and if that
                                // fails too the date stays at DateTime.MinValue.
                                if (!string.IsNullOrWhiteSpace(installedDateStr))
                                    installedDate = DateTime.ParseExact(installedDateStr, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                            }
                            catch (Exception ex)
                            {
                                if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(ex, "UpdateFreeLicenseSetting - yyyyMMdd", "Error");
                                try
                                {
                                    installedDate = installedDateStr.ToLocalDateTime();
                                }
                                catch (Exception localDTEx)
                                {
                                    if (Constants.AppSettingsConfig.debugLogging) Helper.WriteLogEntries(localDTEx, "UpdateFreeLicenseSetting - ToLocalDateTime", "Error");
                                    installedDate = DateTime.MinValue;
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "UpdateFreeLicenseSetting - DateParseExceptionFor - EllaLioInstalledDate", "Error");
                        installedDate = DateTime.MinValue;
                    }

                    // Worked example: installed at 10:00 twelve days ago, expire is 10:00 eighteen
                    // days ahead. Subtracting today's date at midnight leaves 18 days 10 hours, so
                    // Days gives 18. With MinValue the difference is far below zero and is clamped
                    // to 0 below.
                    DateTime expire = installedDate.AddDays(30);
                    // Today's date comes from network time when the connection check passes,
                    // otherwise from the local clock.
                    _trialDaysLeft = (expire - (Helper.CheckForInternetConnection() ? Helper.GetNetworkTime().Date : DateTime.Now.Date)).Days;
                    // A negative count means an expired trial and is stored and shown as 0.
                    _trialDaysLeft = (_trialDaysLeft > 0) ? _trialDaysLeft : 0;

                    //Set the Trial Days remains in the constat class
                    Constants.ApplicationConst.TrialDaysLeft = _trialDaysLeft;

                    //Set the product version based on the trial days left
                    AppVersion = (_trialDaysLeft > 0) ? EllaLioVersion.FreeRegistered : EllaLioVersion.FreeLimited;
                    // Skipped at launch. Otherwise, on a switch into FreeLimited with the registry
                    // flag still "0", the flag is set to "1" before the callout, so the callout is
                    // not repeated while the flag stays "1".
                    if (!isFromLaunch && AppVersion != previousVersion)
                    {
                        var activationKeyflagValue = EllaLioRegistryKey.TimenVersion.GetValue(V2APIRegistryFlag.FreeLimited);
                        if (AppVersion == EllaLioVersion.FreeLimited && activationKeyflagValue != null && activationKeyflagValue.ToString() == "0")
                        {
                            EllaLioRegistryKey.TimenVersion.SetValue(V2APIRegistryFlag.FreeLimited, "1");
                            ellaLioHelper.InstallEllaLioAPICallout_V2("activation");
                        }
                    }
                    //Set the UI Based on the version, Disable the f Free Limited
                    if (AppVersion != EllaLioVersion.Elite)
                        configKeyHelper.Update(ConfigKey.VpnNetworkState, "0");

                    // The "#original_value" placeholder in the localized template is replaced by
                    // the clamped day count, e.g. 18.
                    TrialDaysLeft = Convert.ToString(languageDictionary["XTrialDaysLeft"]);
                    TrialDaysLeft = TrialDaysLeft.Replace("#original_value", _trialDaysLeft.ToString());

                    // Read here, before the task below can set it to false, and passed to
                    // BackupData so the backup keeps the earlier state.
                    var dwsEmailMonitorEnable = Convert.ToBoolean(configKeyHelper.GetAppValue(ConfigKey.DWSEmailMonitoringEnabled));
                    if (IsDWSAvailable)
                    {
                        if (dwsEmailMonitorEnable)
                        {
                            // Runs off the UI thread whatever the tier. The continuation has no
                            // options, so it runs after success, after a false result or after a
                            // caught exception alike, and always turns DWSEmailMonitoringEnabled
                            // off.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    DWSHelper dwsHelper = new DWSHelper();
                                    var email = configKeyHelper.GetAppValue(ConfigKey.DWSEmailMonitor);
                                    var guid = Convert.ToString(EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.GUID));
                                    return dwsHelper.DarkWebScanUpdateEmailMonitor(email, guid, false);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "UpdateFreeLicenseSetting - Task", "Warning");
                                    return false;
                                }
                            }).ContinueWith((Task<bool> prev) =>
                            {
                                try
                                {
                                    configKeyHelper.Update(ConfigKey.DWSEmailMonitoringEnabled, "false");
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLogEntries(ex, "UpdateFreeLicenseSetting - ContinueWith", "Warning");
                                }
                            });

                        }
                    }

                    // FreeLimited only. Settings are backed up and then zeroed on a worker thread,
                    // while the view model calls below run at once on the calling thread without
                    // waiting for it.
                    if (AppVersion == EllaLioVersion.FreeLimited)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Must stay before the Update calls so that the backup captures
                                // the values they overwrite.
                                BackupData(dwsEmailMonitorEnable);
                                configKeyHelper.Update(ConfigKey.CookieClearIntervalIE, "0");
                                configKeyHelper.Update(ConfigKey.CookieClearIntervalEdge, "0");
                                configKeyHelper.Update(ConfigKey.CookieClearIntervalCH, "0");
                                configKeyHelper.Update(ConfigKey.CookieClearIntervalFF, "0");
                                configKeyHelper.Update(ConfigKey.CookieClearIntervalOpera, "0");
                                configKeyHelper.Update(ConfigKey.GlobalFGChangesCH, "false");
                                configKeyHelper.Update(ConfigKey.GlobalFGChangesFF, "false");
                                configKeyHelper.Update(ConfigKey.GlobalFGChangesEDGE, "false");
                                configKeyHelper.Update(ConfigKey.GlobalFGChangesIE, "false");
                                configKeyHelper.Update(ConfigKey.GlobalFGChangesOPERA, "false");
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "UpdateFreeLicenseSetting - Task", "Warning");
                            }
                        });
                        // The null-conditional calls skip view models that do not exist yet.
                        MyTracksTabViewModel?.UpdateFreeLimitedMyTracksSetting();
                        BrowserTabViewModel?.UpdateFreeLimitedBrowserSetting();
                        VPNTabViewModel?.DisconnectToEndpointAction(false);
                        // dTSettings is stopped only when it exists and is enabled.
                        if (dTSettings?.IsEnabled ?? false)
                            dTSettings.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected failure falls back to the most restricted tier, and the remaining
                // steps of the method are skipped.
                AppVersion = EllaLioVersion.FreeLimited;
                Helper.WriteLogEntries(ex, "UpdateFreeLicenseSetting", "Error");
            }
            finally
            {
                // Closes the key on every path; ?. covers the case where it was never opened.
                rsDirectories?.Close();
            }
        }

        /// <summary>
        /// Method to get the new label in DWS tab
        /// </summary>
        public void DWSRegistryUpdate()
        {
            try
            {
                // Read on every call, new installs included, before any registry work.
                DWSFirstLoadSteps = Convert.ToInt32(configKeyHelper.GetAppValue(ConfigKey.DWSFirstLoad));
                // New installs skip all unlock tracking, so the label state is left as it is.
                if (!IsNewInstalled)
                {
                    // Opened writable because the unlock epoch may be stored.
                    RegistryKey rsDirectories = Registry.CurrentUser.OpenSubKey(Constants.RegistryPath.UninstallEllaLioTimeVersionPath, true);
                    if (rsDirectories != null)
                    {

                        var DWSUnlockEpoch = rsDirectories.GetValue(EllaLioRegistryKey.EpochAtDWSUnlocked);
                        // On the first call after unlock, the current epoch is stored so that
                        // later calls can measure the elapsed time from it.
                        if (DWSUnlockEpoch == null)
                        {
                            rsDirectories.SetValue(EllaLioRegistryKey.EpochAtDWSUnlocked, ellaLioHelper.GetCurrentEpochTime());
                            // The unlock dialog is shown only to users who are not FreeLimited;
                            // the label is turned on for everyone.
                            if (AppVersion != EllaLioVersion.FreeLimited)
                            {
                                var alertRequest = new AlertDialogRequest
                                {
                                    Title = Convert.ToString(languageDictionary[("DarkWebScanIsNowUnlocked")]),
                                    Description = Convert.ToString(languageDictionary[("Yourlastupdategotyouanewfeature")]),
                                    PrimaryBtnContent = Convert.ToString(languageDictionary[("Getstarted")]),
                                    CloseVisible = true
                                };
                                // Owned by Dashboard and shown modally, so the method waits here
                                // until the dialog closes.
                                var successWindow = new EllaLio_SuccessNotification(this, this.Dashboard, alertRequest, SuccessDialogType.DarkWebScan);
                                successWindow.Owner = this.Dashboard;
                                successWindow.ShowDialog();
                                // The primary button selects the dark web scan tab and sends an
                                // analytics event; closing the dialog any other way does nothing
                                // further.
                                if (successWindow.Result == AlertDialogResult.PrimaryButtonClicked)
                                {
                                    TabItemDarkWebSearch.IsSelected = true;
                                    gaHelper.EventActionCallout(GAConfig.EventScreen.Goto_Dark_Web_Scan, GAConfig.EventCategory.Screen, GAConfig.EventAction.Destination_Click, GAConfig.EventLabel.goto_dark_web_scan, string.Empty, GetGACDParameters());
                                }
                            }
                            //Generate a New Lable to DWSTab
                            ToShowDWSNewLabel = true;
                        }
                        else
                        {
                            // Example: with NewLabelForSeconds at 1000 and an unlock 400 seconds
                            // ago, totalseconds is 400 and the label shows; at 1000 or more it
                            // hides.
                            int epoch = Convert.ToInt32(rsDirectories.GetValue(EllaLioRegistryKey.EpochAtDWSUnlocked));
                            int totalseconds = ellaLioHelper.GetCurrentEpochTime() - epoch;

                            ToShowDWSNewLabel = !(totalseconds >= DWSConstants.NewLabelForSeconds);
                            // Only the hidden state is written back, as "False" from
                            // bool.ToString.
                            if (!ToShowDWSNewLabel)
                                configKeyHelper.Update(ConfigKey.DWSNewIntalled, ToShowDWSNewLabel.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including a stored epoch that Convert.ToInt32 cannot read, are logged
                // and leave ToShowDWSNewLabel as it was.
                Helper.WriteLogEntries(ex, "EllaLioDashboard => DWSRegistryUpdate", "Error");
            }
        }

        /// <summary>
        /// Method to update the required registry key Values to Encrypted file
        /// </summary>
        private void AddUpdateRequiredAppValues()
        {
            try
            {
                // A null result means there is no encrypted record yet; the record is then built
                // entirely from the registry.
                var securityData = EncryptDecryptHelper.GetDecryptedData();
                if (securityData == null)
                {
                    // Each read uses ?., so a missing TimenVersion key gives null, which
                    // Convert.ToString turns into an empty string.
                    securityData = new SecurityData
                    {
                        ActivationKey = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue(Constants.ConfigKey.ActivationKey)),
                        AppVersion = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("app_version")),
                        EpochAtActivation = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue(Constants.ConfigKey.EpochAtActivation)),
                        EpochAtInstall = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("epochAtInstall")),
                        GUID = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("GUID")),
                        IsEliteAvailable = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsEliteAvailable")),
                        IsFreemiumAvailable = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsFreemiumAvailable")),
                        LicenseType = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("LicenseType")),
                        UserEmail = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue(Constants.ConfigKey.UserEmail))
                    };
                    // Writes the new record as it stands; no reconciliation with config happens on
                    // this pass.
                    EncryptDecryptHelper.CreateEncryptedString(securityData);
                }
                else
                {
                    // Snapshot of the decrypted values, used at the end to decide whether the file
                    // needs rewriting.
                    var originalSecData = new SecurityData();
                    originalSecData = new SecurityData
                    {
                        ActivationKey = securityData.ActivationKey,
                        AppVersion = securityData.AppVersion,
                        EpochAtActivation = securityData.EpochAtActivation,
                        EpochAtInstall = securityData.EpochAtInstall,
                        GUID = securityData.GUID,
                        IsEliteAvailable = securityData.IsEliteAvailable,
                        IsFreemiumAvailable = securityData.IsFreemiumAvailable,
                        LicenseType = securityData.LicenseType,
                        UserEmail = securityData.UserEmail
                    };

                    double epochAtInstallinRegistry = 0;
                    // TryParse leaves 0 for missing or unreadable values, and 0 is treated as "not
                    // recorded" below.
                    double.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue(Constants.IPMConfig.epochAtInstall)), out epochAtInstallinRegistry);

                    double epochAtInstallinSecData = 0;
                    double.TryParse(securityData.EpochAtInstall, out epochAtInstallinSecData);

                    double epochInstalledDate = 0;
                    double.TryParse(configKeyHelper.GetAppValue(ConfigKey.EpochInstalledDate), out epochInstalledDate);

                    // The earliest recorded install epoch wins across registry, encrypted file and
                    // config. Example: registry 500, file 300 and config 0 give 300; the registry
                    // and config are rewritten to 300 and the file is left alone. If all three are
                    // 0, Min on the empty sequence throws InvalidOperationException, the outer
                    // catch logs it, and nothing later in the method runs.
                    var epochList = new List<double> { epochAtInstallinRegistry, epochAtInstallinSecData, epochInstalledDate };
                    //Check if the epoch at install is changed
                    var MinEpochAtInstallinReg = epochList.Where(x => x != 0).Min();
                    // RegistryKey.SetValue stores a double as a string value.
                    if (epochAtInstallinRegistry != MinEpochAtInstallinReg) Constants.EllaLioRegistryKey.TimenVersion?.SetValue(Constants.IPMConfig.epochAtInstall, MinEpochAtInstallinReg);

                    // This changes only the in-memory copy; it reaches the file only through the
                    // rewrite at the end.
                    if (epochAtInstallinSecData != MinEpochAtInstallinReg) securityData.EpochAtInstall = MinEpochAtInstallinReg.ToString();

                    // Config is updated at once.
                    if (epochInstalledDate != MinEpochAtInstallinReg) configKeyHelper.Update(ConfigKey.EpochInstalledDate, MinEpochAtInstallinReg.ToString());


                    double epochAtActivationReg = 0;
                    double.TryParse(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue(Constants.ConfigKey.EpochAtActivation)), out epochAtActivationReg);

                    double epochAtActivationSec = 0;
                    double.TryParse(securityData.EpochAtActivation, out epochAtActivationSec);

                    double MinEpochAtActivation = 0;
                    // Both zero means no activation is recorded, so MinEpochAtActivation stays 0
                    // and neither side is written.
                    if (!(epochAtActivationReg == 0 && epochAtActivationSec == 0))
                    {
                        var epochList2 = new List<double> { epochAtActivationReg, epochAtActivationSec };
                        MinEpochAtActivation = epochList2.Where(x => x != 0).Min();
                    }

                    // The earliest nonzero activation epoch wins, and the if/else leaves both
                    // sides equal. Example: registry 400 and file 200 sets the registry to 200;
                    // registry 200 and file 400 skips the first branch and sets the file to 200;
                    // registry 0 and file 400 sets the registry to 400.
                    if (epochAtActivationReg != MinEpochAtActivation) Constants.EllaLioRegistryKey.TimenVersion?.SetValue(Constants.ConfigKey.EpochAtActivation, MinEpochAtActivation);
                    else if (epochAtActivationSec != MinEpochAtActivation) securityData.EpochAtActivation = MinEpochAtActivation.ToString();


                    //verify and fill the remain Security Flags values to encrypted file if they are empty
                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("app_version"))) && !string.IsNullOrWhiteSpace(securityData.AppVersion))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("app_version", securityData.AppVersion);
                    else if (string.IsNullOrWhiteSpace(securityData.AppVersion) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("app_version"))))
                        securityData.AppVersion = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("app_version"));

                    // Same fill rule as app_version above: a value that is blank on one side is
                    // copied from the other. When both sides are filled but differ, neither is
                    // changed.
                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("GUID"))) && !string.IsNullOrWhiteSpace(securityData.GUID))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("GUID", securityData.GUID);
                    else if (string.IsNullOrWhiteSpace(securityData.GUID) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("GUID"))))
                        securityData.GUID = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("GUID"));

                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsEliteAvailable"))) && !string.IsNullOrWhiteSpace(securityData.IsEliteAvailable))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("IsEliteAvailable", securityData.IsEliteAvailable);
                    else if (string.IsNullOrWhiteSpace(securityData.IsEliteAvailable) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsEliteAvailable"))))
                        securityData.IsEliteAvailable = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsEliteAvailable"));

                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsFreemiumAvailable"))) && !string.IsNullOrWhiteSpace(securityData.IsFreemiumAvailable))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("IsFreemiumAvailable", securityData.IsFreemiumAvailable);
                    else if (string.IsNullOrWhiteSpace(securityData.IsFreemiumAvailable) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsFreemiumAvailable"))))
                        securityData.IsFreemiumAvailable = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("IsFreemiumAvailable"));

                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("LicenseType"))) && !string.IsNullOrWhiteSpace(securityData.LicenseType))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("LicenseType", securityData.LicenseType);
                    else if (string.IsNullOrWhiteSpace(securityData.LicenseType) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("LicenseType"))))
                        securityData.LicenseType = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("LicenseType"));

                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("UserEmail"))) && !string.IsNullOrWhiteSpace(securityData.UserEmail))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("UserEmail", securityData.UserEmail);
                    else if (string.IsNullOrWhiteSpace(securityData.UserEmail) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("UserEmail"))))
                        securityData.UserEmail = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("UserEmail"));

                    // After this last fill, the file is rewritten only if a compared field differs
                    // from the snapshot taken at the start; the registry and config writes above
                    // have already happened directly.
                    if (string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("ActivationKey"))) && !string.IsNullOrWhiteSpace(securityData.ActivationKey))
                        Constants.EllaLioRegistryKey.TimenVersion?.SetValue("ActivationKey", securityData.ActivationKey);
                    else if (string.IsNullOrWhiteSpace(securityData.ActivationKey) && !string.IsNullOrWhiteSpace(Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("ActivationKey"))))
                        securityData.ActivationKey = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("ActivationKey"));

                    //If originalSecData and securityData is not same then update the data of encrypted file
                    if (originalSecData.ActivationKey != securityData.ActivationKey || originalSecData.EpochAtInstall != securityData.EpochAtInstall ||
                        originalSecData.EpochAtActivation != securityData.EpochAtActivation || originalSecData.LicenseType != securityData.LicenseType ||
                        originalSecData.IsFreemiumAvailable != securityData.IsFreemiumAvailable || originalSecData.IsEliteAvailable != securityData.IsEliteAvailable ||
                        originalSecData.UserEmail != securityData.UserEmail)
                        EncryptDecryptHelper.CreateEncryptedString(securityData);

                }
            }
            catch (Exception ex)
            {
                // Any exception, including the empty Min case above, is only logged; registry and
                // config writes made before it stay in place.
                Helper.WriteLogEntries(ex, "EllaLioDashboard => AddUpdateRequiredAppValues", "Error");
            }
        }

        /// <summary>
        /// Bakcup date for the Free Limited for when the user come from Elite
        /// For Now Only handling the Dark Web Scan email monitor
        /// </summary>
        private void BackupData(bool dwsEmailMonitorEnable)
        {
            try
            {
                // The backup JSON is stored in this same key, so after one backup the value is no
                // longer blank or "Done". Later calls then skip, and the first backup is not
                // overwritten by the zeroed values.
                string backupStatus = Convert.ToString(configKeyHelper.GetAppValue(ConfigKey.RestoreBackupData));
                if (string.IsNullOrWhiteSpace(backupStatus) || backupStatus == "Done")
                {
                    // Empty placeholders; GetAppConfingItemValues fills the values in through ref.
                    var values = new Dictionary<string, string>
                    {
                        { ConfigKey.CookieClearIntervalCH, "" },
                        { ConfigKey.CookieClearIntervalEdge, "" },
                        { ConfigKey.CookieClearIntervalFF, "" },
                        { ConfigKey.CookieClearIntervalIE, "" },
                        { ConfigKey.CookieClearIntervalOpera, "" },
                        { ConfigKey.GlobalFGChangesCH, "" },
                        { ConfigKey.GlobalFGChangesEDGE, "" },
                        { ConfigKey.GlobalFGChangesFF, "" },
                        { ConfigKey.GlobalFGChangesIE, "" },
                        { ConfigKey.GlobalFGChangesOPERA, "" },
                        { ConfigKey.VPNEndpointSelected, "" },
                        { ConfigKey.VpnNetworkState, "" }
                    };
                    configKeyHelper.GetAppConfingItemValues(ref values);

                    // If any entry is still empty here, Convert.ToInt32 or Convert.ToBoolean
                    // throws FormatException, the catch logs it and no backup is saved. The e-mail
                    // monitor flag comes from the caller rather than from config.
                    RestoreBackupData data = new RestoreBackupData
                    {
                        CookieClearIntervalCH = Convert.ToInt32(values[ConfigKey.CookieClearIntervalCH]),
                        CookieClearIntervalEdge = Convert.ToInt32(values[ConfigKey.CookieClearIntervalEdge]),
                        CookieClearIntervalFF = Convert.ToInt32(values[ConfigKey.CookieClearIntervalFF]),
                        CookieClearIntervalIE = Convert.ToInt32(values[ConfigKey.CookieClearIntervalIE]),
                        CookieClearIntervalOpera = Convert.ToInt32(values[ConfigKey.CookieClearIntervalOpera]),
                        GlobalFGChangesCH = Convert.ToBoolean(values[ConfigKey.GlobalFGChangesCH]),
                        GlobalFGChangesEDGE = Convert.ToBoolean(values[ConfigKey.GlobalFGChangesEDGE]),
                        GlobalFGChangesFF = Convert.ToBoolean(values[ConfigKey.GlobalFGChangesFF]),
                        GlobalFGChangesIE = Convert.ToBoolean(values[ConfigKey.GlobalFGChangesIE]),
                        GlobalFGChangesOPERA = Convert.ToBoolean(values[ConfigKey.GlobalFGChangesOPERA]),
                        DWSEmailMonitoringEnabled = dwsEmailMonitorEnable,
                        VPNEndpointSelected = Convert.ToString(values[ConfigKey.VPNEndpointSelected]),
                        VpnNetworkState = Convert.ToInt32(values[ConfigKey.VpnNetworkState])
                    };
                    // Serialized with Json.NET and kept in config under RestoreBackupData.
                    string backupdJson = JsonConvert.SerializeObject(data);
                    configKeyHelper.Update(ConfigKey.RestoreBackupData, backupdJson);
                }
            }
            catch (Exception ex)
            {
                // Only logged; the calling task goes on to zero the settings even when no backup
                // was saved.
                Helper.WriteLogEntries(ex, "EllaLioDashboard => BackupData", "Error");
            }
        }
    }
}
