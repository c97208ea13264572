/*
 * Drives the VPN tab. It fetches the list of VPN locations and asks a remote authenticate_account
 * service for a connection config for the chosen endpoint. It writes that config beside a bundled
 * openvpn.exe, starts the process, and then tracks the session until it is up, fails or is
 * stopped. Connecting runs from ConnectToEndpointAction (config fetch on a worker task) into
 * ConnectToVPNViaCert (process launch). After that, a registry flag decides whether TailVPNLog
 * scans the client log or network-change handlers call CheckVPNStatus. State shared across these
 * paths is ipRequestedForConnect, CurrentRetryIndex, the two cancellation sources and the
 * VpnNetworkState config key, and DisconnectToEndpointAction resets all of them.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Newtonsoft.Json;
using Priroto.ModelHelper;
using Priroto.EllaLio.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalveVel.ModelHelper;
using static GalveVel.ModelHelper.Constants;
using EllaLio.Models;

namespace GalveVel.ViewModels
{
    /// <summary>
    /// Holds one dashboard window for its lifetime. Worker tasks reach back to that window through
    /// Dashboard.Dispatcher to show dialogs and to replace the bound endpoint collection. The
    /// UIUpdate_* methods are the only places that set the four Sb flags and the two status flags
    /// together.
    /// </summary>
    public class VPNViewModel : BaseViewModel
    {
        /// <summary>
        /// CertCancellationTokenSource is created for each connect attempt, and
        /// DisconnectToEndpointAction cancels it to abandon a config fetch.
        /// LogCancellationTokenSource ends the TailVPNLog loop. Both fields are set to null after a
        /// cancel, and the certificate source is also cleared after a successful fetch, so code
        /// that reads them has to allow for null.
        /// </summary>
        private CancellationTokenSource CertCancellationTokenSource, LogCancellationTokenSource;

        #region [ Public Properties ]

        private EllaLioDashboard dashboard;
        /// <summary>
        /// Assigned once in the constructor. Dialogs use this window as their owner, and its
        /// Dispatcher runs work that must happen on the UI thread.
        /// </summary>
        public EllaLioDashboard Dashboard
        {
            get { return dashboard; }
            set
            {
                dashboard = value;
                OnPropertyChanged("Dashboard");
            }
        }

        private bool sbConnectionAnimation;
        /// <summary>
        /// Like the other three Sb flags below, it raises a notification only when the value really
        /// changes. Repeated UIUpdate_* calls with the same state therefore do not retrigger bound
        /// animations.
        /// </summary>
        public bool SbConnectionAnimation
        {
            get { return sbConnectionAnimation; }
            set
            {
                if (sbConnectionAnimation == value) return;
                sbConnectionAnimation = value;
                OnPropertyChanged(nameof(SbConnectionAnimation));
            }
        }

        private bool sbArcSpin;
        /// <summary>
        /// Set on together with SbConnectionAnimation by UIUpdate_InProgress, and off by the other
        /// two UIUpdate_* methods.
        /// </summary>
        public bool SbArcSpin
        {
            get { return sbArcSpin; }
            set
            {
                if (sbArcSpin == value) return;
                sbArcSpin = value;
                OnPropertyChanged(nameof(SbArcSpin));
            }
        }

        private bool sbUnlock;
        /// <summary>
        /// True only in the disconnected state that UIUpdate_Disconnected sets. SbLock and SbUnlock
        /// are never both true.
        /// </summary>
        public bool SbUnlock
        {
            get { return sbUnlock; }
            set
            {
                if (sbUnlock == value) return;
                sbUnlock = value;
                OnPropertyChanged(nameof(SbUnlock));
            }
        }

        private bool sbLock;
        /// <summary>
        /// True only after UIUpdate_Connected, which is called when the client log shows
        /// initialization completed or when the public IP matches the endpoint.
        /// </summary>
        public bool SbLock
        {
            get { return sbLock; }
            set
            {
                if (sbLock == value) return;
                sbLock = value;
                OnPropertyChanged(nameof(SbLock));
            }
        }

        /// <summary>
        /// Starts with a single localized "Retrieving" entry, so the list is not empty before
        /// LoadVpnEndpoints replaces it. If the dictionary is null, the ?. gives null, which
        /// Convert.ToString turns into an empty string.
        /// </summary>
        ObservableCollection<string> vpnEndpoints = new ObservableCollection<string>() { Convert.ToString(Dictionary.LanguageDictionary?["Retrieving"]) };
        public ObservableCollection<string> VpnEndpoints
        {
            get { return vpnEndpoints; }
            set
            {
                // SequenceEqual compares the entries in order. Assigning a new collection with the
                // same location names is ignored and raises no notification. Assigning null throws
                // here, because SequenceEqual rejects a null argument.
                if (vpnEndpoints.SequenceEqual(value)) return;
                vpnEndpoints = value;
                OnPropertyChanged(nameof(VpnEndpoints));
            }
        }

        private string endpointSelected;
        public string EndpointSelected
        {
            get { return endpointSelected; }
            set
            {
                if (endpointSelected != value)
                {
                    // Maps the displayed location name back to its endpoint record and stores that
                    // record's IP under VPNEndpointSelected. A name that is not in _VPNEndpoints
                    // still changes the property but stores nothing. _VPNEndpoints must be loaded
                    // before this setter gets a new value, because FirstOrDefault on a null list
                    // throws.
                    var item = _VPNEndpoints.FirstOrDefault(f => f.location == value);
                    if (item != null) cHelper?.Update(Constants.ConfigKey.VPNEndpointSelected, item.ip);
                    endpointSelected = value;
                    OnPropertyChanged(nameof(EndpointSelected));
                }
            }
        }

        private bool isVpnConnectAtStart;
        public bool IsVpnConnectAtStart
        {
            get { return isVpnConnectAtStart; }
            set
            {
                // There is no equality guard. Every assignment notifies and writes the flag to
                // config as "True" or "False", including the assignment in LoadVpnTabDetails that
                // only restores the stored value.
                isVpnConnectAtStart = value;
                OnPropertyChanged(nameof(IsVpnConnectAtStart));
                cHelper.Update(Constants.ConfigKey.IsVPNToConnectAtStart, Convert.ToString(value));
            }
        }

        private bool isVpnConnected;
        public bool IsVpnConnected
        {
            get { return isVpnConnected; }
            set
            {
                // No equality guard, so each UIUpdate_* call raises this notification again.
                // DisconnectToEndpointAction, LoadVpnEndpoints and the watchdog tick all read this
                // flag.
                isVpnConnected = value;
                OnPropertyChanged(nameof(IsVpnConnected));
            }
        }

        private bool isVpnConnectionInProgress;
        public bool IsVpnConnectionInProgress
        {
            get { return isVpnConnectionInProgress; }
            set
            {
                // True while an attempt is under way. DisconnectToEndpointAction returns early
                // unless this flag or IsVpnConnected is set, or the stored state is "4".
                isVpnConnectionInProgress = value;
                OnPropertyChanged(nameof(IsVpnConnectionInProgress));
            }
        }

        #endregion

        #region [ Command Property ]

        public RelayCommand<string> ConnectToEndpointCommand
        {
            get
            {
                // Each get builds a new command. The parameter is a location name as shown in
                // VpnEndpoints, and ConnectToEndpointAction looks that name up in _VPNEndpoints.
                return new RelayCommand<string>(ConnectToEndpointAction);
            }
        }

        public RelayCommand<bool> DisconnectToEndpointCommand
        {
            get
            {
                // The bool parameter is passed straight through as isToUpdateDB. True also stores
                // state "0", so the next load will not auto-connect from the stored state.
                return new RelayCommand<bool>(DisconnectToEndpointAction);
            }
        }

        public RelayCommand OpenVPNClickCommand
        {
            get
            {
                // Runs OpenVPNClickAction. Like the other command properties, it creates a new
                // RelayCommand on every get.
                return new RelayCommand(OpenVPNClickAction);
            }
        }

        public RelayCommand VPNUpgradeNowCommand
        {
            get
            {
                // Runs VPNUpgradeNowAction, which hands off to the dashboard's activation screen.
                return new RelayCommand(VPNUpgradeNowAction);
            }
        }

        #endregion

        #region Private Variable

        /// <summary>
        /// The full location and IP records from the last fetch that returned at least one record.
        /// VpnEndpoints holds only their location names. The list is null until such a fetch
        /// completes.
        /// </summary>
        private List<VPNLocation> _VPNEndpoints { get; set; }
        /// <summary>
        /// Config key store. It is read for the activation key, the auto-connect flag, the selected
        /// endpoint IP and VpnNetworkState, and written when any of these change.
        /// </summary>
        ConfigKeyHelper cHelper = new ConfigKeyHelper();

        /// <summary>
        /// IP of the endpoint the current session was started for. CheckVPNStatus compares the
        /// observed public IP with it, and TailVPNLog uses it to find the location to retry. Empty
        /// means no session is wanted, so both retry paths stop.
        /// </summary>
        string ipRequestedForConnect = string.Empty;
        /// <summary>
        /// Time of the last CheckVPNStatus call. It is used to drop calls that come less than five
        /// seconds after the previous one.
        /// </summary>
        DateTime lastExecutionVPNStatus = DateTime.Now;

        /// <summary>
        /// MaxRetryToConnect and CurrentRetryIndex bound automatic reconnects. Each retry adds one
        /// to the index, and retries stop once it reaches 3. A fresh connect, a public-IP match and
        /// a disconnect all reset it to 0.
        /// </summary>
        public const int MaxRetryToConnect = 3;
        public int CurrentRetryIndex = 0;

        /// <summary>
        /// One-shot watchdog. ConnectToVPNViaCert restarts it with a one-minute interval at each
        /// launch, CheckVPNStatus stops it on a public-IP match, and its Tick stops it before
        /// checking.
        /// </summary>
        DispatcherTimer dTVPNStatus = new DispatcherTimer();

        /// <summary>
        /// Latest power mode reported by SystemEvents. The network-change handlers skip
        /// CheckVPNStatus while it is Suspend. It starts as Resume so that checks run before any
        /// power event arrives.
        /// </summary>
        PowerModes PowerStatus = PowerModes.Resume;

        #endregion

        #region Constructor

        public VPNViewModel(EllaLioDashboard _dashboard)
        {
            Dashboard = _dashboard;
            // Replaces the timer created by the field initializer before Tick is wired. Only this
            // instance carries UpdateVPNToDisconnect_Tick, and it is the one ConnectToVPNViaCert
            // starts.
            dTVPNStatus = new DispatcherTimer();
            dTVPNStatus.Tick += new EventHandler(UpdateVPNToDisconnect_Tick);
            // The handler only records the new mode in PowerStatus. The network handlers read that
            // value later.
            Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        public void ListenInternetLostEvent()
        {
            try
            {
                // Only a session already marked connected is switched back to in progress. The
                // client process and the config are left untouched, and a session that is not
                // connected is ignored.
                if (IsVpnConnected)
                {
                    UIUpdate_InProgress();                    
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ListenInternetLostEvent");
            }
        }

        /// <summary>
        /// Restores the auto-connect flag from config; a missing or unparsable value leaves
        /// TryParse's out value false. Endpoints then load on a worker task so the network call
        /// does not block the caller. autoConnectLookup is passed on and decides whether
        /// LoadVpnEndpoints may start a connection by itself.
        /// </summary>
        public void LoadVpnTabDetails(bool autoConnectLookup)
        {
            bool.TryParse(cHelper.GetAppValue(Constants.ConfigKey.IsVPNToConnectAtStart), out bool value);
            IsVpnConnectAtStart = value;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    LoadVpnEndpoints(cHelper.GetAppValue(Constants.ConfigKey.ActivationKey), autoConnectLookup);
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "VPNViewModel => LoadVpnTabDetails - Task", "Warning");
                }
            });
        }

        #endregion

        #region Commands

        /// <summary>
        /// Registered on the certificate token. The callback runs on the thread that calls Cancel,
        /// which is DisconnectToEndpointAction, so it only logs and returns at once.
        /// </summary>
        private void CertificateTaskCancelAction()
        {
            try
            {
                NLogHelper.Logger?.Info("User have requested disconnect VPN when trying to pull the VPN endpoint certificate");
                return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registered on the log token in ConnectToVPNViaCert. Like the certificate callback, it
        /// runs inside Cancel and only logs.
        /// </summary>
        private void LogTaskCancelAction()
        {
            try
            {
                NLogHelper.Logger?.Info("TailVPNLog Cancellation Requested");
                return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing for a name that is not in _VPNEndpoints. Otherwise a worker task makes sure
        /// a TAP adapter exists, picks the activation key and fetches the endpoint config. A
        /// continuation then either launches the client or cleans up and shows an error. title and
        /// message are captured locals that the worker fills and the continuation reads only after
        /// the worker has finished.
        /// </summary>
        private void ConnectToEndpointAction(string endpoint)
        {
            try
            {
                var location = _VPNEndpoints.FirstOrDefault(f => f.location == endpoint);
                if (location != null)
                {                    
                    // Each attempt gets a new source, which replaces any earlier one without
                    // cancelling it. DisconnectToEndpointAction cancels whichever source is
                    // current.
                    CertCancellationTokenSource = new CancellationTokenSource();
                    CancellationToken cToken = CertCancellationTokenSource.Token;
                    cToken.Register(CertificateTaskCancelAction);
                    string title = string.Empty;
                    string message = string.Empty;
                    // cToken is also passed to StartNew, so a cancel made before the task starts
                    // skips the body entirely.
                    Task<bool>.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The in-progress state is set first so that
                            // DisconnectToEndpointAction can act during the fetch. That method
                            // returns early when the session is neither connected nor in progress
                            // and the stored state is not "4".
                            UIUpdate_InProgress();
                            NetworkInterface _Tap = GetVPNTapAdapter();
                            // When no TAP adapter is found, the installer batch runs. The attempt
                            // stops here only if starting that batch throws, because
                            // InstallTapAdapter returns true once the process has started.
                            if (_Tap == null)
                            {
                                var isToContinue = InstallTapAdapter();
                                if (!isToContinue)
                                {
                                    title = Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]);
                                    message = Convert.ToString(Constants.Dictionary.LanguageDictionary["EllaLioWasUnableToDetectTapAdapter"]);
                                    return false;
                                }
                            }
                            // A non-blank activation key in the registry is used, trimmed. An
                            // empty or whitespace registry value falls back to the key in the
                            // config store.
                            string apiKey = Convert.ToString(EllaLioRegistryKey.TimenVersion.GetValue(ConfigKey.ActivationKey));
                            apiKey = string.IsNullOrWhiteSpace(apiKey) ? cHelper.GetAppValue(ConfigKey.ActivationKey) : apiKey.Trim();
                            // Returns true only when the config file was written. title and
                            // message are filled only on failures that should be shown to the
                            // user.
                            return GetVPNCertificateForEndpoint(cToken, apiKey, location.ip, out title, out message);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "VPNViewModel => ConnectToEndpointAction - Task", "Warning");
                            return false;
                        }
                    }, cToken).ContinueWith((prev) =>
                    {
                        try
                        {
                            if (prev.Result)
                            {
                                // On success with no cancel, the token source is dropped so a
                                // later disconnect has nothing to cancel. The endpoint IP becomes
                                // the session target, the retry count resets and the IP is stored
                                // before the client is launched.
                                if (!cToken.IsCancellationRequested)
                                {
                                    CertCancellationTokenSource = null;
                                    ipRequestedForConnect = location.ip;
                                    CurrentRetryIndex = 0;
                                    cHelper.Update(ConfigKey.VPNEndpointSelected, location.ip);
                                    var result = ConnectToVPNViaCert();
                                    if (!result)
                                    {
                                        // A failed launch resets the UI and deletes the config
                                        // that was just written.
                                        UI_DisconnectDeleteCertificateAction();
                                    }
                                }
                                else
                                {
                                    // Cancelled after the config was written, so the file is
                                    // deleted again and the UI returns to disconnected.
                                    UI_DisconnectDeleteCertificateAction();
                                }
                            }
                            else
                            {
                                UI_DisconnectDeleteCertificateAction();
                                // The dialog appears only when both title and message were set.
                                // GetVPNCertificateForEndpoint leaves them empty when there is no
                                // internet connection or the fetch was cancelled, so those cases
                                // end without a dialog.
                                if (!string.IsNullOrWhiteSpace(message) && !string.IsNullOrWhiteSpace(title))
                                {
                                    // Invoke blocks this continuation until the modal dialog is
                                    // closed, so its task completes only after the user dismisses
                                    // it.
                                    Dashboard.Dispatcher.Invoke(() =>
                                    {
                                        // ErrorCode is a fixed code that the user can copy to the
                                        // clipboard through the secondary button, which the
                                        // CopyErrorCode operation enables.
                                        var request = new AlertDialogRequest()
                                        {
                                            Title = title,
                                            Description = message,
                                            ErrorCode = "TO000118",
                                            CloseVisible = true,
                                            SecondaryBtnContent = Convert.ToString(Constants.Dictionary.LanguageDictionary["CopyErrorCodeToClipboardCapital"]),
                                            PrimaryBtnContent = Convert.ToString(Constants.Dictionary.LanguageDictionary["OK"]),
                                            Operation = AlertDialogOperationType.CopyErrorCode
                                        };
                                        var vpnAlertDialog = new EllaLio_NewAlertDialog(Dashboard, Dashboard, request)
                                        {
                                            Owner = Dashboard
                                        };
                                        vpnAlertDialog.ShowDialog();
                                    });
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "VPNViewModel => ConnectToEndpointAction - ContinueWith", "Warning");
                        }
                        // The continuation passes on the fetch result. The task it returns is not
                        // stored anywhere in this method.
                        return prev.Result;
                    });
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "ConnectToEndpointAction");
            }
        }

        /// <summary>
        /// Stops the client by setting the CloseEllaLioVPN event, cancels any pending certificate
        /// fetch or log tail, resets retry state and deletes the config. Passing isToUpdateDB
        /// persists state "0", so the next launch will not auto-connect.
        /// </summary>
        public void DisconnectToEndpointAction(bool isToUpdateDB)
        {
            try
            {
                // Nothing happens when no session is connected or starting and the stored state is
                // not "4", the value UIUpdate_Connected writes. The stored-state test lets a
                // disconnect still run after a restart, when all UI flags start out false.
                var state = cHelper.GetAppValue(ConfigKey.VpnNetworkState);
                if (!IsVpnConnected && !IsVpnConnectionInProgress && state != "4")
                    return;
                try
                {
                    //Stop Change Event
                    try
                    {
                        // The network handlers are removed first. Otherwise a network change
                        // during teardown could reach CheckVPNStatus and relaunch the client while
                        // the target IP is still set.
                        NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }

                    try
                    {
                        NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.Logger?.Warn(ex, "DisconnectToEndpointAction - Removing Network Event");
                }

                try
                {
                    // Signalling the event named in the --service argument that
                    // ConnectToVPNViaCert passes is how the running client is asked to exit.
                    // OpenExisting throws when no process has created the event, for example when
                    // the client never started; that case is only logged and teardown continues.
                    using (EventWaitHandle eventWaitHandle = EventWaitHandle.OpenExisting("CloseEllaLioVPN"))
                    {
                        eventWaitHandle.Set();
                        eventWaitHandle.Close();
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.Logger?.Warn(ex, "DisconnectToEndpointAction - EventRaise");
                }
                try
                {
                    // Cancel runs CertificateTaskCancelAction synchronously. Clearing the field
                    // afterwards means a second disconnect finds nothing to cancel.
                    if (CertCancellationTokenSource != null)
                    {
                        CertCancellationTokenSource.Cancel();
                        CertCancellationTokenSource = null;
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.Logger?.Warn(ex, "DisconnectToEndpointAction - CertVPNThread");
                }

                try
                {
                    // The TailVPNLog loop checks this token at each pass, so the loop ends within
                    // about a second of the cancel.
                    if (LogCancellationTokenSource != null)
                    {
                        LogCancellationTokenSource.Cancel();
                        LogCancellationTokenSource = null;
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.Logger?.Warn(ex, "DisconnectToEndpointAction - TailVPNThread");
                }
                // With the target IP cleared, CheckVPNStatus disconnects instead of retrying, and
                // a pending TailVPNLog retry finds no location to reconnect to.
                ipRequestedForConnect = string.Empty;
                CurrentRetryIndex = 0;
                //Update the DB
                if (isToUpdateDB)
                    cHelper.Update(Constants.ConfigKey.VpnNetworkState, "0");
                // The dashboard is refreshed whether or not the state was stored, after the
                // optional "0" write above.
                Dashboard.UpdatePrivacyScoreFromViewModel();
                
                // The UI reset and the config deletion come last, after the client has been
                // signalled to exit.
                UI_DisconnectDeleteCertificateAction();
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "DisconnectToEndpointAction");
            }
        }

        private void OpenVPNClickAction()
        {
            // Opens a fixed OpenVPN project web page in the browser on a worker task. Failures
            // inside the task are logged as warnings and never reach the caller.
            try
            {
                NLogHelper.Logger?.Info("OpenVPNClickAction Start");
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        var helper = new EllaLioHelper();
                        var openVpnUrl = "https://openvpn.net/";
                        helper.LaunchBrowserForSearch(openVpnUrl);
                        NLogHelper.Logger?.Info("OpenVPNClickAction End");
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteLogEntries(ex, "VPNViewModel => OpenVPNClickAction - Task", "Warning");
                    }
                });
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "VPNViewModel - OpenVPNClickAction");
            }
        }

        private void VPNUpgradeNowAction()
        {
            try
            {
                // The upgrade flag is set before the analytics call. If reporting throws, the flag
                // stays set and the activation screen is not opened.
                Dashboard.IsToUpgradeVPN = true;
                Dashboard.gaHelper.EventActionCallout(GAConfig.EventScreen.EncryptedBrowsing,
                                                        GAConfig.EventCategory.Screen,
                                                        GAConfig.EventAction.Destination_Click,
                                                        GAConfig.EventLabel.upgrade_now_vpn_upgrade,
                                                        string.Empty,
                                                        Dashboard.GetGACDParameters(string.Empty, string.Empty));

                // Opens the activation screen with the purchase parameters for the VPN screen.
                Dashboard.OpenActivationScreen(PurchaseURLParams.VPNScreen);
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "VPNUpgradeNowAction");
            }
        }

        #endregion

        #region Private Methods

        private void LoadVpnEndpoints(string activationKey, bool autoConnectLookup)
        {
            try
            {
                // Runs only with a non-blank activation key and no session connected or starting,
                // so a reload never replaces the list under an active connection. It reads the
                // private fields directly, so no notifications are involved.
                if (!string.IsNullOrWhiteSpace(activationKey) && !isVpnConnected && !isVpnConnectionInProgress)
                {
                    var isToShowUpgrade = false;
                    Task<List<VPNLocation>>.Factory.StartNew(() =>
                    {
                        try
                        {
                            // An exception becomes an empty list. The continuation treats that
                            // like no data and leaves the current list and selection as they are.
                            return VPNHelper.GetVPNClusters(activationKey, Dashboard.IsEliteAvailable, out isToShowUpgrade);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "VPNViewModel => LoadVpnEndpoints - Task", "Warning");
                            return new List<VPNLocation>();
                        }
                    }).ContinueWith((prev) =>
                    {
                        try
                        {
                            if (prev?.Result?.Count > 0)
                            {
                                // The current selection is captured before the list is replaced,
                                // because the EndpointSelected assignment below overwrites it.
                                var old = EndpointSelected;
                                // Lists the keys to read, so that one GetAppConfingItemValues call
                                // can fill their values through its ref parameter.
                                Dictionary<string, string> configKeyValues = new Dictionary<string, string>()
                                {
                                    { Constants.ConfigKey.ActivationKey, "" },
                                    { Constants.ConfigKey.VpnNetworkState, "" },
                                    { Constants.ConfigKey.VPNEndpointSelected, "" }
                                };
                                // _VPNEndpoints is assigned before EndpointSelected is set below,
                                // so the setter can map the chosen name to its IP.
                                _VPNEndpoints = prev.Result?.ToList();
                                // The bound collection is replaced on the UI thread through
                                // Invoke, which blocks this continuation until the replacement is
                                // done.
                                Dashboard.Dispatcher.Invoke(() =>
                                {
                                    VpnEndpoints = new ObservableCollection<string>(prev.Result?.Select(r => r.location));
                                });
                                cHelper.GetAppConfingItemValues(ref configKeyValues);
                                // An endpoint matching the remembered selection or the stored
                                // VPNEndpointSelected IP is chosen; if none matches, the first
                                // endpoint is used. For example, if the stored IP belongs to the
                                // second record, its location is selected, and an IP that is no
                                // longer offered falls back to the first record.
                                var selectLocation = prev.Result.FirstOrDefault(a => a.ip == old || a.ip == configKeyValues[Constants.ConfigKey.VPNEndpointSelected]);
                                EndpointSelected = selectLocation != null ? selectLocation.location : prev.Result.FirstOrDefault()?.location;
                                // Connects automatically only when the caller asked for it, the
                                // app version is Elite, and either the stored state is "4" or
                                // connect-at-start is on. The call runs on this continuation's
                                // thread.
                                if (autoConnectLookup && Dashboard.AppVersion == EnumHelper.EllaLioVersion.Elite
                                    && (configKeyValues[Constants.ConfigKey.VpnNetworkState] == "4" || IsVpnConnectAtStart))
                                    ConnectToEndpointAction(EndpointSelected);
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "VPNViewModel => LoadVpnEndpoints - ContinueWith", "Warning");
                        }
                        return prev.Result;
                    });
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "VPNViewModel - LoadVPNEndpoints");
            }
        }

        void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            try
            {
                // Only records the mode. NetworkChange_NetworkAddressChanged and
                // NetworkChange_NetworkAvailabilityChanged read it before checking.
                PowerStatus = e.Mode;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "VPNViewModel - SystemEvents_PowerModeChanged");
            }
        }

        /// <summary>
        /// Resets the UI to disconnected and deletes ellalio.ovpn, so the certificate does not
        /// stay on disk after a failed or ended session.
        /// </summary>
        private void UI_DisconnectDeleteCertificateAction()
        {
            try
            {
                // The UI is reset before the file work, so the flags change even when the registry
                // read or the delete throws.
                UIUpdate_Disconnected();
                var reg = RegistryHelper.InitializeRegistry();
                string pathForExe = Convert.ToString(reg?.GetValue("InstallLocation"));
                pathForExe = pathForExe?.Trim('"');
                // The same install-folder path is built in GetVPNCertificateForEndpoint and
                // ConnectToVPNViaCert. All three places must agree, or the writer, the launcher
                // and this cleanup would each use a different file.
                var configFilePath = pathForExe + "\\openvpn\\x86\\ellalio.ovpn";
                if (System.IO.File.Exists(configFilePath))
                {
                    System.IO.File.Delete(configFilePath);
                    Thread.Sleep(200);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "UI_DisconnectDeleteCertificateAction");
            }
        }

        private void UpdateVPNToDisconnect_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first makes each launch tick at most once. Only a session that is still
                // in progress and not connected one minute after ConnectToVPNViaCert started the
                // client gets disconnected.
                dTVPNStatus.Stop();
                if (!IsVpnConnected && IsVpnConnectionInProgress)
                {
                    // Disconnects and stores state "0" before the dialog, so the client is already
                    // told to exit while the user reads the error.
                    DisconnectToEndpointAction(true);
                    Dashboard.Dispatcher.Invoke(() =>
                    {
                        // The description appends the localized support email on a new line.
                        // ErrorCode differs from the one used for certificate failures, so the two
                        // cases can be told apart.
                        var request = new AlertDialogRequest()
                        {
                            Title = Convert.ToString(Constants.Dictionary.LanguageDictionary["Error"]),
                            Description = Convert.ToString(Constants.Dictionary.LanguageDictionary["ErrorConnectingToVPNProcess"]) + Environment.NewLine + "Email: " + Convert.ToString(Constants.Dictionary.LanguageDictionary["SupportEmail"]),
                            ErrorCode = "TO000119",
                            CloseVisible = true,
                            SecondaryBtnContent = Convert.ToString(Constants.Dictionary.LanguageDictionary["CopyErrorCodeToClipboardCapital"]),
                            PrimaryBtnContent = Convert.ToString(Constants.Dictionary.LanguageDictionary["OK"]),
                            Operation = AlertDialogOperationType.CopyErrorCode
                        };
                        var vpnAlertDialog = new EllaLio_NewAlertDialog(Dashboard, Dashboard, request)
                        {
                            Owner = Dashboard
                        };
                        vpnAlertDialog.ShowDialog();
                    });
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "UpdateVPNToDisconnect_Tick");
            }
        }
        
        /// <summary>
        /// GetVPNCertificateForEndpoint
        /// </summary>
        /// <param name="ct">Cancellation Token</param>
        bool GetVPNCertificateForEndpoint(CancellationToken ct, string activationKey, string endpointIP, out string title, out string message)
        {
            // Both out values start empty. Callers see empty strings on the silent failures: no
            // internet connection, or a cancel.
            title = message = string.Empty;
            try
            {
                // Without connectivity the method returns false with no message, so
                // ConnectToEndpointAction resets without a dialog.
                if (!Helper.CheckForInternetConnection())
                {
                    return false;
                }

                string result = string.Empty;
                string baseURL = "https://api.vpnservice.example:3000/authenticate_account";
                string overrideEndpointBaseURL = "https://api.vpnservice.example:443/authenticate_account";

                if (ct.IsCancellationRequested)
                {
                    return false;
                }
                EllaLioHelper helper = new EllaLioHelper();
                // The alternative URL on port 443 is used when the registry field
                // OverrideVPNEndpointPort has any non-empty value; otherwise the port 3000 URL is
                // used.
                string URL = !string.IsNullOrEmpty(helper.GetTimenVersionField("OverrideVPNEndpointPort")) ? overrideEndpointBaseURL : baseURL;

                using (WebClient client = new WebClient())
                {
                    // Posted as form fields: the activation key, a hardware id from VPNHelper, and
                    // the endpoint IP.
                    var parameters = new NameValueCollection
                    {
                        { "activation_key", activationKey },
                        { "uuid", VPNHelper.GetHardwareID() },
                        { "ip", endpointIP }
                    };
                    // The upload is synchronous and does not take the token. A cancel during the
                    // request only takes effect at the check after it.
                    var response = client.UploadValues(URL, "POST", parameters);
                    result = Encoding.UTF8.GetString(response);
                }
                if (ct.IsCancellationRequested)
                {
                    return false;
                }
                // The JSON reply is read dynamically as status, message and cert. A field missing
                // from the reply reads as null, so a reply without a status falls into the final
                // else branch.
                dynamic stuff = JsonConvert.DeserializeObject(result);
                string status = stuff.status;
                string returnMessage = stuff.message;

                NLogHelper.Logger?.Info("Response from authenticate_account API, Status - " + status + " and Message - " + returnMessage);

                string cert = stuff.cert;
                // Only the certificate length is logged, never its text.
                NLogHelper.Logger?.Debug("authenticate_account API certificate data length - " + (cert?.Length ?? 0));

                var eliteUpgradeLink = $"{Convert.ToString(Constants.Dictionary.LanguageDictionary["Click"])} {Convert.ToString(Constants.Dictionary.LanguageDictionary["EliteUpgradeLink"])} {Convert.ToString(Constants.Dictionary.LanguageDictionary["ToUpgradeToEllaLioELite"])}";

                // On success, the config text replaces any existing ellalio.ovpn under the install
                // folder. The old file is deleted first and then recreated.
                if (status == "success")
                {
                    string vpnCertificateConn = cert;                    
                    var reg = RegistryHelper.InitializeRegistry();
                    string pathForExe = Convert.ToString(reg?.GetValue("InstallLocation"));
                    pathForExe = pathForExe?.Trim('"');
                    var configFilePath = pathForExe + "\\openvpn\\x86\\ellalio.ovpn";
                    if (System.IO.File.Exists(configFilePath))
                    {
                        System.IO.File.Delete(configFilePath);
                        Thread.Sleep(200);
                    }
                    
                    // The last cancel check comes before anything is written. A cancel after this
                    // point leaves a new file, which the continuation deletes.
                    if (ct.IsCancellationRequested)
                    {
                        return false;
                    }
                    using (System.IO.FileStream fs = System.IO.File.Create(configFilePath))
                    {
                        // Encoding.GetBytes never emits a byte-order mark, even with the BOM flag
                        // set, so the file holds only the UTF-8 bytes of the config text.
                        byte[] fileData = new UTF8Encoding(true).GetBytes(vpnCertificateConn);
                        fs.Write(fileData, 0, fileData.Length);
                    }
                    
                    return true;
                }
                else if (status=="failure")
                {
                    // Failure messages are compared after trimming and lower-casing. For example,
                    // " Inactive Account " matches "inactive account". A null or blank message
                    // becomes empty and falls to the generic error.
                    returnMessage = string.IsNullOrWhiteSpace(returnMessage) ? string.Empty : returnMessage.Trim().ToLower();
                    // Expired subscription, inactive account and a missing key each clear the
                    // stored activation key in the config store, the registry and the key file
                    // before setting the dialog text.
                    if (returnMessage == "vpn subscription expired")
                    {
                        //Upgrade VPN
                        //Update the DB
                        cHelper.Update(Constants.ConfigKey.ActivationKey, "");
                        Constants.EllaLioRegistryKey.TimenVersion.SetValue("ActivationKey", "");
                        EncryptDecryptHelper.UpdateActivationKeyToFile(string.Empty);

                        title = Convert.ToString(Dictionary.LanguageDictionary["SubscriptionExpired"]);
                        message = Convert.ToString(Dictionary.LanguageDictionary["YourVPNSubscriptionExpired"]) + "\n" + eliteUpgradeLink;

                    }
                    else if (returnMessage == "inactive account")
                    {
                        //Update the DB
                        cHelper.Update(Constants.ConfigKey.ActivationKey, "");
                        Constants.EllaLioRegistryKey.TimenVersion.SetValue("ActivationKey", "");
                        EncryptDecryptHelper.UpdateActivationKeyToFile(string.Empty);

                        title = Convert.ToString(Dictionary.LanguageDictionary["SubscriptionExpired"]);
                        // Uses the same title and message as the expired case, with an upgrade
                        // link appended.
                        message = Convert.ToString(Dictionary.LanguageDictionary["YourVPNSubscriptionExpired"]) + "\n" + eliteUpgradeLink;
                    }
                    else if (returnMessage == "no activation_key found")
                    {
                        cHelper.Update(Constants.ConfigKey.ActivationKey, "");
                        Constants.EllaLioRegistryKey.TimenVersion.SetValue("ActivationKey", "");
                        EncryptDecryptHelper.UpdateActivationKeyToFile(string.Empty);

                        // Unlike the two subscription cases, this one uses the certificate-error
                        // title and a message saying Elite is not included.
                        title = Convert.ToString(Dictionary.LanguageDictionary["CertificateError"]);
                        message = Convert.ToString(Dictionary.LanguageDictionary["YourSubscriptionDoesNotIncludeElite"]) + ":\n" + eliteUpgradeLink;                        
                    }
                    else
                    {
                        // Any other failure text gets a generic server error plus the support
                        // email.
                        title = Convert.ToString(Dictionary.LanguageDictionary["CertificateError"]);
                        message = Convert.ToString(Dictionary.LanguageDictionary["ErrorConnectingToAnyServer"]) + "\nEmail: " + Convert.ToString(Dictionary.LanguageDictionary["SupportEmail"]);
                    }
                    // Every failure branch sets both title and message before returning false, so
                    // the caller always shows a dialog.
                    return false;
                }
                else
                {
                    // Reached for any status other than success or failure, including a missing
                    // status.
                    title = Convert.ToString(Dictionary.LanguageDictionary["CertificateError"]);
                    message = Convert.ToString(Dictionary.LanguageDictionary["ErrorConnectingToAnyServer"]) + "\nEmail: " + Convert.ToString(Dictionary.LanguageDictionary["SupportEmail"]);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Network, JSON and file errors also produce a dialog, which carries the exception
                // text and the support email.
                title = Convert.ToString(Dictionary.LanguageDictionary["Error"]);
                message = ex.Message + "\nEmail: " + Convert.ToString(Dictionary.LanguageDictionary["SupportEmail"]);
                NLogHelper.Logger?.Error(ex, "GetVPNCertificateForEndpoint");
                return false;
            }
        }

        /// <summary>
        /// Launches the bundled client against the written config. It returns true as soon as the
        /// process starts, not when the tunnel is up; TailVPNLog or CheckVPNStatus confirm the
        /// connection later. CheckVPNStatus also calls this method again for retries without
        /// fetching a new config.
        /// </summary>
        public bool ConnectToVPNViaCert()
        {
            try
            {
                var reg = RegistryHelper.InitializeRegistry();
                //Connect VPN code
                string pathForExe = Convert.ToString(reg?.GetValue("InstallLocation"));
                pathForExe = pathForExe?.Trim('"');
                var configFilePath = pathForExe + "\\openvpn\\x86\\ellalio.ovpn";
                var openVpnExePath = pathForExe + "\\openvpn\\x86\\openvpn.exe";

                // Both the config and openvpn.exe must exist under the install folder. If either
                // is missing, the UI is reset, the config is deleted and false is returned.
                if (!System.IO.File.Exists(configFilePath) || !System.IO.File.Exists(openVpnExePath))
                {
                    UI_DisconnectDeleteCertificateAction();
                    return false;
                }
                
                try
                {
                    // Every running process named openvpn is killed, one at a time with a 200 ms
                    // pause each, so the new launch does not run beside an earlier one. Kill
                    // failures are only logged.
                    var processes = System.Diagnostics.Process.GetProcessesByName("openvpn");
                    if (processes?.Length > 0)
                    {
                        foreach (var prc in processes)
                        {
                            prc.Kill();
                            Thread.Sleep(200);
                        }
                    }
                }
                catch (Exception ex)
                {
                    NLogHelper.Logger?.Warn(ex, "ConnectToVPNViaCert - Kill OpenVpn");
                }

                // logDirectory holds the full path of the log file itself. The same path is passed
                // to the client and read by TailVPNLog.
                string logDirectory = Constants.LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\trackoffvpn.log";                    
                try
                {
                    // A log larger than 1,000,000 bytes is deleted before the launch, so appending
                    // does not grow it without bound. A failed delete does not stop the launch.
                    if (System.IO.File.Exists(logDirectory) && (new System.IO.FileInfo(logDirectory))?.Length > 1000000)
                    {
                        System.IO.File.Delete(logDirectory);
                    }
                }
                catch (Exception ex)
                {   
                    NLogHelper.Logger?.Warn(ex, "VPN Log File Delete");
                }           

                // The registry value VPNProcessFlag chooses the mode. "0" starts a fresh log and
                // later tails it. Any other value, including a missing one, which Convert.ToString
                // turns into an empty string, appends to the log and relies on network-change
                // events.
                var existingEvent = Convert.ToString(Constants.EllaLioRegistryKey.TimenVersion?.GetValue("VPNProcessFlag"));
                var extraParameter = existingEvent == "0" ? "--log" : "--log-append";
                // The arguments are --config with the quoted config path, --service with the event
                // name CloseEllaLioVPN and 0, then the chosen log option with the quoted log path.
                // DisconnectToEndpointAction signals that same event to stop the client.
                var startInfo = new System.Diagnostics.ProcessStartInfo(openVpnExePath,
                    " --config \"" + configFilePath + "\" --service CloseEllaLioVPN 0 " + extraParameter + " \"" + logDirectory + "\"")
                {
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    Verb = "runas"
                };
                // The returned Process is not kept. The client is stopped only through the named
                // event or by the kill at the next launch.
                var vpnProcess = System.Diagnostics.Process.Start(startInfo);
                // The watchdog restarts on every launch, retries included, so each attempt gets
                // its own full minute before UpdateVPNToDisconnect_Tick checks it.
                dTVPNStatus?.Stop();
                dTVPNStatus.Interval = new TimeSpan(0, 1, 0);
                dTVPNStatus.Start();

                // In network-change mode each handler is removed before it is added again.
                // Repeated launches therefore keep one subscription per handler instead of piling
                // up duplicates.
                if (existingEvent == null || existingEvent != "0")
                {                    
                    try
                    {
                        NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }

                    try
                    {
                        NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }

                    try
                    {
                        NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }

                    try
                    {
                        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }
                }
                else
                {
                    //Stop Change Event
                    try
                    {
                        // In log mode the network handlers are removed, and a new TailVPNLog task
                        // watches the client log under its own cancellation source.
                        NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }
                    try
                    {
                        NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex);
                    }
                    // The new source replaces the field without cancelling the earlier one.
                    // DisconnectToEndpointAction cancels whichever source is current.
                    LogCancellationTokenSource = new CancellationTokenSource();
                    CancellationToken lToken = LogCancellationTokenSource.Token;
                    lToken.Register(LogTaskCancelAction);
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            TailVPNLog(lToken);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "VPNViewModel => ConnectToVPNViaCert - Task", "Warning");
                        }
                    }, lToken);
                }
                
                // Reaching this point means only that the process was started and the monitoring
                // path was chosen.
                return true;                                
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConnectToVPNViaCert", "Error");
                return false;
            }
        }

        /// <summary>
        /// To Read the ellaliovpn.log for the mentioned events
        /// </summary>
        private void TailVPNLog(CancellationToken ct)
        {
            // Follows the client log until the token is cancelled, a line that ends the session is
            // seen, or two minutes pass without a connection. Each line is tested against known
            // client messages in order, and only the first match is acted on. The finally block
            // sets the UI to disconnected on every exit.
            try
            {
                // Records whether the initialization-complete line has been seen. It controls the
                // timeout, the fatal-error handling and the retry after the loop.
                bool _hasConnected = false;
                try
                {
                    //Live file to check continuously
                    string _logPath = Constants.LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\trackoffvpn.log";
                    // Signalled by the watcher's Changed event for files matching its filter.
                    // Without a signal, the WaitOne in the loop simply times out after one second.
                    var wh = new AutoResetEvent(false);

                    //Live Changes Watcher
                    FileSystemWatcher fsw = new FileSystemWatcher(Constants.LocalAppDataFolder.LocalAppDataEllaLioPath + "\\Log\\");
                    // Waits one second before watching and opening, giving the newly started
                    // client time to create the log. The open below throws if the file still does
                    // not exist, and the catch turns that into a disconnect.
                    Thread.Sleep(1000);
                    fsw.Filter = "ellaliovpn.log";
                    fsw.EnableRaisingEvents = true;
                    fsw.Changed += (s, e) => wh.Set();

                    //To Read Live Log
                    var fileStream = new System.IO.FileStream(_logPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    using (StreamReader l_logReader = new StreamReader(fileStream))
                    {
                        string readLine = "";
                        // Set once and not changed inside the loop, so the 120-second limit counts
                        // from when tailing started, not from the last line read.
                        DateTime lastLineReadTime = DateTime.Now;
                        while (!ct.IsCancellationRequested)
                        {
                            // ReadLine returns null at the current end of file. The loop then
                            // waits up to a second and reads again, so lines the client appends
                            // later are still picked up.
                            readLine = l_logReader.ReadLine();
                            if (readLine != null)
                                Console.WriteLine(readLine);
                            else
                                wh.WaitOne(1000);

                            if (readLine != null)
                            {
                                if (readLine.Contains("Initialization Sequence Completed"))
                                {
                                    // Marks the tunnel as up. UIUpdate_Connected also stores state
                                    // "4", which is what later allows a retry after this loop and
                                    // auto-connect at the next load.
                                    _hasConnected = true;
                                    UIUpdate_Connected();
                                }

                                #region EllaLioNotification

                                else if (readLine.Contains("Cannot allocate TUN/TAP dev dynamically"))
                                {
                                    // Most matches in this chain only show an info notification
                                    // with a fixed English text and keep reading. Only a few also
                                    // disconnect or leave the loop.
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Cannot allocate TUN/TAP dev dynamically", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Cannot load certificate file"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Cannot load certificate file", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Connection Name Could Not Be Connected"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Connection Name Could Not Be Connected", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Inactivity timeout (--ping-restart)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Inactivity timeout (--ping-restart)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Private key password verification failed"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Private key password verification failed", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("TCP: connect to address failed, will try again in 5 seconds"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "TCP: connect to address failed, will try again in 5 seconds", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("TLS Error: TLS key negotiation failed to occur within 60 seconds"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "TLS key negotiation failed to occur within 60 seconds", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Unsafe OpenVPN command detected"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Unsafe OpenVPN command detected", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("write to TUN/TAP : Input/output error (code=5)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "write to TUN/TAP : Input/output error (code=5)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("You must define CA file (--ca)"))
                                {
                                    Console.WriteLine("Error: You must define CA file (--ca) or PKCS#12 file (--pkcs12)");
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "You must define CA file (--ca) or PKCS#12 file (--pkcs12)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Split DNS is being used however no DNS domains are present"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "WARNING: Split DNS is being used however no DNS domains are present", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("The block-outside-dns option has been ignored"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Warning: The block-outside-dns option has been ignored", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("All TAP-Windows adapters on this system are currently in use."))
                                {
                                    // All adapters in use: the user is notified and a disconnect
                                    // is queued, but reading continues. BeginInvoke returns at
                                    // once, so the disconnect runs later on the UI thread and
                                    // cancels this loop through its token.
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "All TAP-Windows adapters on this system are currently in use. Please check your Network Connections.", Models.NotificationsType.Info);
                                    Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        DisconnectToEndpointAction(true);
                                    }));
                                    _hasConnected = false;
                                }
                                else if (readLine.Contains("There are no TAP-Windows adapters on this system"))
                                {
                                    //UI - Stop Future action
                                    Dashboard.Dispatcher.Invoke(() =>
                                    {
                                        // Invoke waits until the user dismisses this dialog. Only
                                        // then is the disconnect below queued and the loop left
                                        // after a one-second pause.
                                        var request = new AlertDialogRequest()
                                        {
                                            Title = Convert.ToString(Dictionary.LanguageDictionary["Error"]) + ": TAP Adapter",
                                            Description = Convert.ToString(Dictionary.LanguageDictionary["EllaLioWasUnableToDetectTapAdapter"]),
                                            ErrorCode = "TO000118",
                                            CloseVisible = true,
                                            SecondaryBtnContent = Convert.ToString(Dictionary.LanguageDictionary["CopyErrorCodeToClipboardCapital"]),
                                            PrimaryBtnContent = Convert.ToString(Dictionary.LanguageDictionary["OK"]),
                                            Operation = AlertDialogOperationType.CopyErrorCode
                                        };
                                        var rt = new EllaLio_NewAlertDialog(Dashboard, Dashboard, request);
                                        rt.Owner = Dashboard;
                                        rt.ShowDialog();
                                    });
                                    Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        DisconnectToEndpointAction(true);
                                    }));
                                    // Cleared so that the code after the loop sees an unsuccessful
                                    // session.
                                    _hasConnected = false;
                                    Thread.Sleep(1000);
                                    break;
                                } 
                                else if (readLine.Contains("Exiting due to fatal error"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), Convert.ToString(Dictionary.LanguageDictionary["ExitingDueToFatalError"]), Models.NotificationsType.Info);
                                    // A fatal exit disconnects only after a successful connection.
                                    // Before that, the loop keeps reading until the two-minute
                                    // limit, and the retry logic after the loop can then start a
                                    // new attempt.
                                    if (_hasConnected)
                                    {
                                        Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            DisconnectToEndpointAction(true);
                                        }));
                                    }
                                }
                                else if (readLine.Contains("General failure (ERROR_GEN_FAILURE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "General failure (ERROR_GEN_FAILURE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("I/O Operation in progress (ERROR_IO_PENDING)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "I/O Operation in progress (ERROR_IO_PENDING)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("I/O Operation in progress (WSA_IO_INCOMPLETE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "I/O Operation in progress (WSA_IO_INCOMPLETE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Interrupted system call (WSAEINTR)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Interrupted system call (WSAEINTR)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Bad file number (WSAEBADF)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Bad file number (WSAEBADF)R", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Permission denied (WSAEACCES)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Permission denied (WSAEACCES)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Bad address (WSAEFAULT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Bad address (WSAEFAULT)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Invalid argument (WSAEINVAL)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Invalid argument (WSAEINVAL)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Too many open files (WSAEMFILE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many open files (WSAEMFILE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Operation would block (WSAEWOULDBLOCK)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation would block (WSAEWOULDBLOCK)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Operation now in progress (WSAEINPROGRESS)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation now in progress (WSAEINPROGRESS)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Operation already in progress (WSAEALREADY)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation already in progress (WSAEALREADY)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Destination address required (WSAEDESTADDRREQ)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Destination address required (WSAEDESTADDRREQ)R", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Message too long (WSAEMSGSIZE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Message too long (WSAEMSGSIZE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Protocol wrong type for socket (WSAEPROTOTYPE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Protocol wrong type for socket (WSAEPROTOTYPE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Bad protocol option (WSAENOPROTOOPT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Bad protocol option (WSAENOPROTOOPT)R", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Protocol not supported (WSAEPROTONOSUPPORT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Protocol not supported (WSAEPROTONOSUPPORT", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Socket type not supported (WSAESOCKTNOSUPPORT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Socket type not supported (WSAESOCKTNOSUPPORT)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Operation not supported on socket (WSAEOPNOTSUPP)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Operation not supported on socket (WSAEOPNOTSUPP)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Protocol family not supported (WSAEPFNOSUPPORT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Protocol family not supported (WSAEPFNOSUPPORT)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Address family not supported by protocol family (WSAEAFNOSUPPORT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Address family not supported by protocol family (WSAEAFNOSUPPORT)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Address already in use (WSAEADDRINUSE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Address already in use (WSAEADDRINUSE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Network is down (WSAENETDOWN)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Network is down (WSAENETDOWN)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Network is unreachable (WSAENETUNREACH)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Network is unreachable (WSAENETUNREACH)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Net dropped connection or reset (WSAENETRESET)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Net dropped connection or reset (WSAENETRESET)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Software caused connection abort (WSAECONNABORTED)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Software caused connection abort (WSAECONNABORTED)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Connection reset by peer (WSAECONNRESET)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Connection reset by peer (WSAECONNRESET)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("No buffer space available (WSAENOBUFS)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "No buffer space available (WSAENOBUFS)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Socket is already connected (WSAEISCONN)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Socket is already connected (WSAEISCONN)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Socket is not connected (WSAENOTCONN)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Socket is not connected (WSAENOTCONN)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Connection timed out (WSAETIMEDOUT)"))
                                {
                                    // A timeout on an established tunnel is reported as a lost
                                    // connection, and one before connecting as an endpoint that
                                    // cannot be detected. Both queue a disconnect and leave the
                                    // loop, and only the first case clears _hasConnected.
                                    if (_hasConnected)
                                    {
                                        Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["ConnectionLost"]), Convert.ToString(Dictionary.LanguageDictionary["EllaLioVPNHasLostConnection"]), Models.NotificationsType.Info);
                                        Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            DisconnectToEndpointAction(true);
                                        }));
                                        _hasConnected = false;
                                        break;
                                    }
                                    else
                                    {
                                        Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["ConnectionNotFound"]), Convert.ToString(Dictionary.LanguageDictionary["EllaLioVPNCannotDetect"]), Models.NotificationsType.Info);
                                        Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            DisconnectToEndpointAction(true);
                                        }));
                                        break;
                                    }
                                }
                                else if (readLine.Contains("Connection refused (WSAECONNREFUSED)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Connection refused (WSAECONNREFUSED)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Too many levels of symbolic links (WSAELOOP)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many levels of symbolic links (WSAELOOP)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("File name too long (WSAENAMETOOLONG)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "File name too long (WSAENAMETOOLONG)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Host is down (WSAEHOSTDOWN)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Host is down (WSAEHOSTDOWN)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("No Route to Host (WSAEHOSTUNREACH)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "No Route to Host (WSAEHOSTUNREACH", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Directory not empty (WSAENOTEMPTY)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Directory not empty (WSAENOTEMPTY)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Too many processes (WSAEPROCLIM)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many processes (WSAEPROCLIM)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Too many users (WSAEUSERS)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many users (WSAEUSERS)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Disc Quota Exceeded (WSAEDQUOT)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Disc Quota Exceeded (WSAEDQUOT)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Stale NFS file handle (WSAESTALE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Stale NFS file handle (WSAESTALE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Network SubSystem is unavailable (WSASYSNOTREADY)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Network SubSystem is unavailable (WSASYSNOTREADY)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("WINSOCK DLL Version out of range (WSAVERNOTSUPPORTED)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "WINSOCK DLL Version out of range (WSAVERNOTSUPPORTED)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Successful WSASTARTUP not yet performed (WSANOTINITIALISED)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Successful WSASTARTUP not yet performed (WSANOTINITIALISED)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Too many levels of remote in path (WSAEREMOTE)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Too many levels of remote in path (WSAEREMOTE)", Models.NotificationsType.Info);
                                }
                                else if (readLine.Contains("Host not found (WSAHOST_NOT_FOUND)"))
                                {
                                    Dashboard.ShowEllaLioNotification(Convert.ToString(Dictionary.LanguageDictionary["Error"]), "Host not found (WSAHOST_NOT_FOUND)", Models.NotificationsType.Info);
                                }
                                #endregion
                            }


                            // Checked after every pass, including idle one-second waits, so the
                            // limit takes effect within about a second of expiring.
                            if (!_hasConnected && ((DateTime.Now - lastLineReadTime).TotalSeconds) > 120) // If the VPN has not connected within 2 minutes of starting to read ellaliovpn.log, then disconnect
                            {
                                Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    DisconnectToEndpointAction(true);
                                }));
                                Console.WriteLine("**Timeout hit when connecting to VPN process");
                                break;
                            }
                        }

                        // After a loop that ended without a connection, a retry runs only while
                        // the stored state is still "4" (a disconnect with isToUpdateDB overwrites
                        // it with "0"), fewer than three retries were made, and the log token was
                        // not cancelled. For example, with CurrentRetryIndex at 2 one more retry
                        // runs, and at 3 none do.
                        if (!_hasConnected
                            && cHelper.GetAppValue(ConfigKey.VpnNetworkState) == "4"
                            && MaxRetryToConnect > CurrentRetryIndex
                            && !LogCancellationTokenSource.IsCancellationRequested)
                        {
                            CurrentRetryIndex +=1;
                            UIUpdate_InProgress();
                            // The retry goes back through ConnectToEndpointAction with the
                            // location of ipRequestedForConnect, so a fresh config is fetched. A
                            // cleared target IP gives a null location, which
                            // ConnectToEndpointAction ignores.
                            if (!LogCancellationTokenSource.IsCancellationRequested)
                                ConnectToEndpointAction(_VPNEndpoints?.FirstOrDefault(f => f.ip == ipRequestedForConnect)?.location);
                        }
                    }
                    // Releases the log stream, the watcher and the wait handle once the loop has
                    // ended.
                    fileStream.Close();
                    fsw.Dispose();
                    wh.Close();
                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing log file or a read error, queues a disconnect
                    // so the session is not left in progress.
                    Dashboard.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DisconnectToEndpointAction(true);
                    }));
                    Helper.WriteLogEntries(ex, "EncryptedBrowsingView => TailVPNLog", "Error");
                }
            }
            finally
            {
                // Runs on every exit path, including after a retry has been started.
                UIUpdate_Disconnected();
            }
        }

        NetworkInterface GetVPNTapAdapter()
        {
            try
            {
                // Returns the first Ethernet-type interface whose description contains the TAP
                // driver name. It returns null when none exists or enumeration throws.
                // CheckVPNStatus also requires the adapter to be Up.
                return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(i => i.NetworkInterfaceType == NetworkInterfaceType.Ethernet && i.Description.Contains("TAP-Windows Adapter V9"));
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "GetVPNTapAdapter");
                return null;
            }
        }

        /// <summary>
        /// InstallTapAdapter
        /// </summary>
        /// <returns>bool</returns>
        bool InstallTapAdapter()
        {
            try
            {
                var reg = RegistryHelper.InitializeRegistry();
                string pathForExe = Convert.ToString(reg?.GetValue("InstallLocation"));
                pathForExe = pathForExe?.Trim('"');
                // The batch file sits in the driver folder under the same InstallLocation that the
                // config and client paths use.
                string tapInstallPath = pathForExe + "\\open_vpn_driver\\addtapellalio.bat";
                Helper.WriteLog("TAP Path - " + tapInstallPath, "InstallTapAdapter");

                var startInfo = new System.Diagnostics.ProcessStartInfo(tapInstallPath)
                {
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    Verb = "runas"
                };
                var tapInstallProcess = System.Diagnostics.Process.Start(startInfo);
                // Waits at most five seconds and ignores the result of WaitForExit. True comes
                // back whether or not the batch finished or succeeded; only a failure to start
                // returns false.
                tapInstallProcess.WaitForExit(5000); // wait for the execution to exit before performing openvpn
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "InstallTapAdapter");
                return false;
            }
        }

        void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            try
            {
                // Skipped while the machine is suspending. Both network events end in
                // CheckVPNStatus, which itself drops bursts of calls.
                if (PowerStatus != PowerModes.Suspend)
                    CheckVPNStatus();
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "NetworkChange_NetworkAddressChanged");
            }
        }

        void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                // Same rule as the address handler. These two handlers are subscribed only in the
                // network-change mode of ConnectToVPNViaCert.
                if (PowerStatus != PowerModes.Suspend)
                    CheckVPNStatus();
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "NetworkChange_NetworkAvailabilityChanged");
            }
        }

        /// <summary>
        /// Reacts to network changes by reading the public IP while the TAP adapter is up. The
        /// check body runs only when this call comes at least 5 seconds after the previous one.
        /// The timestamp at the end is refreshed on every call, whether or not the check ran.
        /// </summary>
        void CheckVPNStatus()
        {
            try
            {
                // Example: calls at 0 s, 3 s and 7 s. The first runs. The second is skipped but
                // moves the stamp to 3 s, so the third, only 4 s later, is skipped too.
                var secFromLastExecCount = (DateTime.Now - this.lastExecutionVPNStatus).TotalSeconds;
                if (secFromLastExecCount >= 5) //To handle the consecutive execution within split seconds
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            var _Tap = GetVPNTapAdapter();
                            // When the adapter is Up, the public IP is compared with the endpoint
                            // IP. A missing adapter, or one that is not Up, goes straight to the
                            // retry-or-disconnect decision.
                            if (_Tap?.OperationalStatus == OperationalStatus.Up)
                            {
                                // Two public-IP lookups run at the same time. WaitAny returns the
                                // index of whichever finishes first.
                                var allGetIPTasks = new List<Task<string>>();
                                allGetIPTasks.Add(Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        return GetInternetIPFromIpify();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "VPNViewModel => CheckVPNStatus - Task", "Warning");
                                        return string.Empty;
                                    }
                                }));
                                allGetIPTasks.Add(Task.Factory.StartNew(() =>
                                {
                                    try
                                    {
                                        return GetInternetIPFromDyndns();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteLogEntries(ex, "VPNViewModel => CheckVPNStatus - Task", "Warning");
                                        return string.Empty;
                                    }
                                }));

                                var wIndex = Task.WaitAny(allGetIPTasks.ToArray());
                                var retIP = string.Empty;
                                // If the first lookup to finish returned blank, the other task's
                                // Result is read, which blocks until that task also finishes. For
                                // example, blank at index 0 takes index 1.
                                if (string.IsNullOrWhiteSpace(allGetIPTasks[wIndex].Result)) //There may be chance that task may complete without providing IP
                                {
                                    var anotherIndex = wIndex == 0 ? 1 : 0;
                                    retIP = allGetIPTasks[anotherIndex].Result;
                                }
                                else
                                    retIP = allGetIPTasks[wIndex].Result;

                                // Both sides are trimmed before comparing. A match means the
                                // public address is the endpoint's, so the watchdog stops, retries
                                // reset and the UI shows connected.
                                if (retIP?.Trim() == ipRequestedForConnect?.Trim())
                                {
                                    dTVPNStatus.Stop();
                                    CurrentRetryIndex = 0;
                                    UIUpdate_Connected();
                                }
                                else
                                {
                                    // On a mismatch, the client is relaunched from the existing
                                    // config while a target IP is set and fewer than three retries
                                    // were made. Otherwise the session disconnects and stores "0".
                                    // For example, index 3 disconnects.
                                    if (!string.IsNullOrWhiteSpace(ipRequestedForConnect) && CurrentRetryIndex < MaxRetryToConnect)
                                    {
                                        CurrentRetryIndex +=1;
                                        ConnectToVPNViaCert();
                                    }
                                    else
                                        DisconnectToEndpointAction(true);
                                }
                            }
                            else
                            {
                                // Same decision when the adapter is missing or not Up: relaunch
                                // while retries remain, otherwise disconnect.
                                if (!string.IsNullOrWhiteSpace(ipRequestedForConnect) && CurrentRetryIndex < MaxRetryToConnect)
                                {
                                    CurrentRetryIndex +=1;
                                    ConnectToVPNViaCert();
                                }
                                else
                                    DisconnectToEndpointAction(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "VPNViewModel => CheckVPNStatus - Task", "Warning");
                        }
                    });


                }
                lastExecutionVPNStatus = DateTime.Now;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "CheckVPNStatus");
            }
        }

        private string GetInternetIPFromIpify()
        {
            try
            {
                // Returns the response body as it is; CheckVPNStatus trims it before comparing.
                // There is a 30-second timeout, and Proxy = null sends the request directly
                // instead of through a system proxy.
                WebRequest request = WebRequest.Create("https://api.ipify.org/");
                request.Proxy = null;
                request.Timeout = 30000;

                WebResponse response = request.GetResponse();

                System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
                string datastring = reader.ReadToEnd();
                return datastring;
            }
            catch (Exception ex)
            {
                // A name-resolution failure, detected from the exception text, sleeps 1.5 s and
                // calls this method again, repeating while resolution keeps failing. Other errors
                // are logged and end with an empty string.
                if (ex.Message.Contains("The remote name could not be resolved"))
                {
                    Thread.Sleep(1500);
                    return GetInternetIPFromIpify();
                }
                else
                {
                    NLogHelper.Logger?.Error(ex, "GetInternetIPFromIpify");
                }
            }
            return string.Empty;
        }

        private string GetInternetIPFromDyndns()
        {
            try
            {
                string line = "";
                WebRequest request = WebRequest.Create("http://checkip.dyndns.org");
                request.Proxy = null;
                request.Timeout = 30000;
                WebResponse response = request.GetResponse();
                System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
                string datastring = reader.ReadToEnd();
                // The IP is taken from the text inside the body tags. Groups[1] of a failed match
                // is empty, so a page without a body match gives an empty result.
                var rgx = new System.Text.RegularExpressions.Regex("<body>(.*?)</body>");

                var match = rgx.Match(datastring);
                line = match != null && match.Groups?.Count > 0 ? match.Groups[1]?.ToString() : "";

                return !string.IsNullOrWhiteSpace(line) && line.Contains(":") ? line.Split(':')[1] : string.Empty;
            }
            catch (Exception ex)
            {
                // Same retry on name-resolution failure as GetInternetIPFromIpify: sleep 1.5 s and
                // call again.
                if (ex.Message.Contains("The remote name could not be resolved"))
                {
                    Thread.Sleep(1500);
                    return GetInternetIPFromDyndns();
                }
                else
                {
                    NLogHelper.Logger?.Error(ex, "GetInternetIPFromDyndns");
                }
            }
            return string.Empty;
        }

        public void UIUpdate_InProgress()
        {
            try
            {
                // Spinner and animation on, both lock icons off. IsVpnConnectionInProgress set to
                // true is what the watchdog tick and DisconnectToEndpointAction test.
                SbArcSpin = true;
                SbConnectionAnimation = true;
                SbLock = false;
                SbUnlock = false;

                IsVpnConnectionInProgress = true;
                IsVpnConnected = false;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "UIUpdate_InProgress");
            }
        }

        public void UIUpdate_Disconnected()
        {
            try
            {
                // Shows only the unlocked icon. No config is changed, so the stored state keeps
                // whatever value it last had.
                SbArcSpin = false;
                SbConnectionAnimation = false;
                SbLock = false;
                SbUnlock = true;

                IsVpnConnectionInProgress = false;
                IsVpnConnected = false;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "UIUpdate_Disconnected");
            }
        }

        public void UIUpdate_Connected()
        {
            try
            {
                // Unlike the other two UI methods, this one stores state "4" first. That value
                // allows auto-connect at the next load and retries after TailVPNLog, and it lets
                // DisconnectToEndpointAction act even when the UI flags are cleared.
                cHelper.Update(Constants.ConfigKey.VpnNetworkState, "4");
                Dashboard.UpdatePrivacyScoreFromViewModel();

                SbArcSpin = false;
                SbConnectionAnimation = false;

                SbLock = true;
                SbUnlock = false;

                IsVpnConnectionInProgress = false;
                IsVpnConnected = true;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "UIUpdate_Connected");
            }
        }        
        #endregion        
    }
}
