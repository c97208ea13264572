/*
 * Drives the encrypted browsing tab. LoadVPNEndpoints fills the endpoint list and selection
 * through VPNHelper. GetNewVPNCert posts the key, hardware id and endpoint IP to the service and
 * writes the certificate it returns, and DisconnectVPN signals the running client through a named
 * event, stops sampling and deletes that certificate. Session traffic uses a byte baseline and a
 * timer held in fields: InitailzeEncryptedDataTransmisionDetail sets both, and
 * UpdateEncryptedDataTransminsionDetails must come after it for the booked figure to cover one
 * session. IsVPNConnectionInProgress lives in the shared ApplicationConst, not in this object.
 */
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
using EllaLio.Models;
using GalveVel.ModelHelper;
using GalveVel.Models;
using Newtonsoft.Json;
using Priroto.ModelHelper;
using static GalveVel.ModelHelper.Constants;

namespace GalveVel.ViewModels
{
    /// <summary>
    /// The encrypted browsing (OpenVPN) tab: the endpoints the activation key may use, the
    /// certificate for the chosen one (openvpn\x86\ellalio.ovpn beside the program, which the view
    /// starts the client with), the connection state and the data sent through the tunnel in this
    /// session (MB, sampled from the TAP adapter) and in all (CONFIG TotalDataEncrypted).
    /// </summary>
    public class EncryptedBrowsingViewModel : BaseViewModel
    {
        /// <summary>
        /// Default address for certificate requests, on port 3000.
        /// </summary>
        private const string AuthenticateURL = "https://api.vpnservice.example:3000/authenticate_account";
        /// <summary>
        /// Used instead of AuthenticateURL whenever the OverrideVPNEndpointPort field read through
        /// GetTimenVersionField is non-empty; only the port differs.
        /// </summary>
        private const string OverrideAuthenticateURL = "https://api.vpnservice.example:443/authenticate_account";

        #region Actions
        /// <summary>
        /// Callbacks the hosting view fills in; VpnMessageBox invokes its two with ?., so an
        /// unassigned callback simply shows nothing.
        /// </summary>
        public Action UpdatePrivacyScore;
        public Action<string, string, NotificationsType> ShowEllaLioNotification;
        public Action<string, string> ShowUpgradePopup;
        public Func<string, string, string, string, string, string, bool?> ShowEllaLioPromptPopup;
        public Func<string, string, Dictionary<string, string>> GetGACDParameters;
        #endregion

        public EllaLioHelper ellaLioHelper = new EllaLioHelper();
        /// <summary>
        /// Replaced by LoadVPNEndpoints only when a non-empty list comes back, so a failed reload
        /// keeps the previous endpoints.
        /// </summary>
        public List<VPNLocation> vpnClusterLocations = new List<VPNLocation>();
        public Thread certVPNThread;
        public Thread tailVPNThread;
        private readonly ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        /// <summary>
        /// Null while no session is sampled; created by InitailzeEncryptedDataTransmisionDetail,
        /// disposed and nulled by UpdateEncryptedDataTransminsionDetails and DisconnectVPN.
        /// </summary>
        private Timer transmissionTimer;
        /// <summary>
        /// TAP adapter byte count when the session started; SampleSession subtracts it from each
        /// reading.
        /// </summary>
        private long sessionStartBytes;

        #region Properties
        private ObservableCollection<string> vpnLocationsEndpoint = new ObservableCollection<string>();
        public ObservableCollection<string> VPNLocationsEndpoint
        {
            get { return vpnLocationsEndpoint; }
            // LoadVPNEndpoints assigns a new collection rather than editing this one, so this
            // setter's notification is what makes the list refresh.
            set { vpnLocationsEndpoint = value; OnPropertyChanged("VPNLocationsEndpoint"); }
        }

        private string selectedVPNLocation;
        public string SelectedVPNLocation
        {
            get { return selectedVPNLocation; }
            set { selectedVPNLocation = value; OnPropertyChanged("SelectedVPNLocation"); }
        }

        /// <summary>
        /// The location the user picked last; a known location also becomes the selected one.
        /// </summary>
        private string vpnLocationSelectedItem;
        public string VPNLocationSelectedItem
        {
            get { return vpnLocationSelectedItem; }
            set
            {
                vpnLocationSelectedItem = value;
                // A value not in VPNLocationsEndpoint is kept here but does not change
                // SelectedVPNLocation; this property raises no change notification of its own.
                if (!string.IsNullOrWhiteSpace(value) && VPNLocationsEndpoint.Contains(value))
                    SelectedVPNLocation = value;
            }
        }

        /// <summary>
        /// Plain property without notification; LoadVPNEndpoints sets it together with
        /// SelectedVPNLocation.
        /// </summary>
        public string VpnEndpointSelectedIP { get; set; }

        private bool isVPNConnected;
        public bool IsVPNConnected
        {
            get { return isVPNConnected; }
            set { isVPNConnected = value; OnPropertyChanged("IsVPNConnected"); }
        }

        public bool IsVPNConnectionInProgress
        {
            get { return ApplicationConst.IsVPNConnectionInProgress; }
            // Writes the static ApplicationConst flag, so every reader of that flag sees the
            // change, not only this view model's bindings.
            set { ApplicationConst.IsVPNConnectionInProgress = value; OnPropertyChanged("IsVPNConnectionInProgress"); }
        }

        /// <summary>
        /// MB sent and received through the tunnel since it came up.
        /// </summary>
        private double sessionDataEncrypted;
        public double SessionDataEncrypted
        {
            get { return sessionDataEncrypted; }
            set { sessionDataEncrypted = value; OnPropertyChanged("SessionDataEncrypted"); }
        }

        /// <summary>
        /// The session's samples (MB so far), one every five seconds.
        /// </summary>
        public List<double> SessionDataEncryptedList { get; set; } = new List<double>();
        #endregion

        #region Endpoints and certificate
        /// <summary>
        /// Loads the endpoints of the stored activation key into the list; with
        /// preferStoredEndpoint the endpoint used last is selected, else the first.
        /// </summary>
        public void LoadVPNEndpoints(bool preferStoredEndpoint)
        {
            try
            {
                string activationKey = configKeyHelper.GetAppValue(ConfigKey.ActivationKey);
                bool isToShowUpgrade;
                List<VPNLocation> locations = VPNHelper.GetVPNClusters(activationKey, PrivacySDK.Lic.LicenseHelper.EliteAvailable, out isToShowUpgrade);
                // An empty list (no key, no internet, a refusal or an error) returns here and
                // leaves the current list, selection and IP untouched.
                if (locations.Count == 0)
                    return;
                vpnClusterLocations = locations;
                VPNLocationsEndpoint = new ObservableCollection<string>(locations.Select(l => l.location));
                // The stored value is compared with each location's ip, not its name.
                string stored = preferStoredEndpoint ? configKeyHelper.GetAppValue(ConfigKey.VPNEndpointSelected) : null;
                VPNLocation selected = locations.FirstOrDefault(l => l.ip == stored) ?? locations.First();
                SelectedVPNLocation = selected.location;
                VpnEndpointSelectedIP = selected.ip;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingViewModel => LoadVPNEndpoints");
            }
        }

        /// <summary>
        /// Asks the VPN service for the endpoint's certificate and writes it as ellalio.ovpn. On a
        /// refusal the key is cleared where the service says it is no longer good, and title and
        /// message say why.
        /// </summary>
        public bool GetNewVPNCert(string activationKey, string hardwareId, string endpointIP, out string title, out string message)
        {
            title = string.Empty;
            message = string.Empty;
            try
            {
                // Without internet the service is not called and the generic error text is
                // returned.
                if (!Helper.CheckForInternetConnection())
                {
                    title = Convert.ToString(Dictionary.LanguageDictionary["Error"]);
                    message = Convert.ToString(Dictionary.LanguageDictionary["ErrorConnectingToAnyServer"]);
                    return false;
                }
                string url = !string.IsNullOrEmpty(ellaLioHelper.GetTimenVersionField("OverrideVPNEndpointPort")) ? OverrideAuthenticateURL : AuthenticateURL;
                string result;
                using (WebClient client = new WebClient())
                {
                    NameValueCollection parameters = new NameValueCollection
                    {
                        { "activation_key", activationKey },
                        { "uuid", hardwareId },
                        { "ip", endpointIP }
                    };
                    // Posted as form fields; an HTTP error status makes UploadValues throw, which
                    // the catch turns into the Error title with the exception's message.
                    result = Encoding.UTF8.GetString(client.UploadValues(url, "POST", parameters));
                }
                // A reply that is not JSON throws and ends in the catch block.
                dynamic reply = JsonConvert.DeserializeObject(result);
                string status = reply.status;
                string replyMessage = reply.message;
                string cert = reply.cert;

                // Both checks are needed: a success status with an empty cert still counts as a
                // failure.
                if (status == "success" && !string.IsNullOrEmpty(cert))
                {
                    // The folder is built from the current working directory and created if
                    // absent; WriteAllText replaces any earlier certificate.
                    string folder = Directory.GetCurrentDirectory() + "\\openvpn\\x86";
                    Directory.CreateDirectory(folder);
                    // UTF8Encoding(true) writes a byte order mark before the certificate text.
                    File.WriteAllText(folder + "\\ellalio.ovpn", cert, new UTF8Encoding(true));
                    return true;
                }

                // Trimmed and lowercased so that, say, " Inactive Account " still matches below.
                replyMessage = (replyMessage ?? string.Empty).Trim().ToLower();
                if (replyMessage == "vpn subscription expired" || replyMessage == "inactive account" || replyMessage == "no activation_key found")
                {
                    // These three replies clear the key in both config and the HKCU registry
                    // value, so later endpoint loads return nothing until a new key is stored.
                    configKeyHelper.Update(ConfigKey.ActivationKey, string.Empty);
                    global::PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue(ConfigKey.ActivationKey, string.Empty);
                    title = Convert.ToString(Dictionary.LanguageDictionary["SubscriptionExpired"]);
                    message = Convert.ToString(Dictionary.LanguageDictionary["YourVPNSubscriptionExpired"]);
                }
                else
                {
                    // Any other refusal keeps the key and reports a certificate error.
                    title = Convert.ToString(Dictionary.LanguageDictionary["CertificateError"]);
                    message = Convert.ToString(Dictionary.LanguageDictionary["ErrorConnectingToAnyServer"]);
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingViewModel => GetNewVPNCert");
                title = Convert.ToString(Dictionary.LanguageDictionary["Error"]);
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Ends the OpenVPN client (its exit event CloseEllaLioVPN), stops the session sampling
        /// and removes the certificate.
        /// </summary>
        public void DisconnectVPN()
        {
            try
            {
                try
                {
                    // OpenExisting throws WaitHandleCannotBeOpenedException when no event of that
                    // name exists, which is caught below so the cleanup still runs.
                    using (EventWaitHandle closeEvent = EventWaitHandle.OpenExisting("CloseEllaLioVPN"))
                    {
                        closeEvent.Set();
                    }
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    // No client is running.
                }
                // Stops sampling without booking the session;
                // UpdateEncryptedDataTransminsionDetails does the booking and can still take its
                // own final sample.
                transmissionTimer?.Dispose();
                transmissionTimer = null;
                string cert = Directory.GetCurrentDirectory() + "\\openvpn\\x86\\ellalio.ovpn";
                if (File.Exists(cert))
                    File.Delete(cert);
                // Flags are reset only after the cleanup; if a step above throws, the catch leaves
                // them as they were.
                IsVPNConnected = false;
                IsVPNConnectionInProgress = false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingViewModel => DisconnectVPN");
            }
        }

        /// <summary>
        /// Shows a VPN message: as the upgrade popup when isToShowUpgrade, else as a notification.
        /// </summary>
        public void VpnMessageBox(string title, string message, bool isToShowUpgrade)
        {
            // isToShowUpgrade picks the upgrade popup; otherwise the message becomes an Info
            // notification.
            if (isToShowUpgrade)
                ShowUpgradePopup?.Invoke(title, message);
            else
                ShowEllaLioNotification?.Invoke(title, message, NotificationsType.Info);
        }
        #endregion

        #region Data sent through the tunnel
        /// <summary>
        /// Starts the session's count from the TAP adapter's bytes now, sampling every five
        /// seconds.
        /// </summary>
        public void InitailzeEncryptedDataTransmisionDetail()
        {
            try
            {
                // If no TAP adapter exists yet the baseline is 0, so later samples count the
                // adapter's whole total: an adapter that appears reporting 50 MB shows 50 MB.
                sessionStartBytes = TunnelBytes();
                SessionDataEncrypted = 0;
                SessionDataEncryptedList.Clear();
                // Disposing the old timer first keeps a second call from leaving two samplers
                // running.
                transmissionTimer?.Dispose();
                // System.Threading.Timer calls back on thread-pool threads, so these samples raise
                // PropertyChanged off the UI thread.
                transmissionTimer = new Timer(state => SampleSession(), null, 5000, 5000);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingViewModel => InitailzeEncryptedDataTransmisionDetail");
            }
        }

        /// <summary>
        /// Books the session's data: stored as SessionDataEncrypted and added to
        /// TotalDataEncrypted.
        /// </summary>
        public void UpdateEncryptedDataTransminsionDetails()
        {
            try
            {
                // A last sample first, so traffic since the most recent five-second tick is
                // included.
                SampleSession();
                transmissionTimer?.Dispose();
                transmissionTimer = null;
                double total;
                // A missing or unreadable total stays 0, so the stored total restarts from this
                // session. Example: stored "12.5" plus a 3.25 MB session writes 15.75.
                double.TryParse(configKeyHelper.GetAppValue(ConfigKey.TotalDataEncrypted), out total);
                configKeyHelper.Update(ConfigKey.SessionDataEncrypted, Convert.ToString(SessionDataEncrypted));
                configKeyHelper.Update(ConfigKey.TotalDataEncrypted, Convert.ToString(total + SessionDataEncrypted));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EncryptedBrowsingViewModel => UpdateEncryptedDataTransminsionDetails");
            }
        }

        private void SampleSession()
        {
            long bytes = TunnelBytes();
            // A reading below the baseline (counters reset, or no adapter returning 0) is skipped
            // and the last value stays.
            if (bytes >= sessionStartBytes)
            {
                // Example: baseline 10,485,760 bytes, reading 15,728,640 gives 5,242,880 /
                // 1,048,576 = 5.00 MB.
                SessionDataEncrypted = Math.Round((bytes - sessionStartBytes) / (1024.0 * 1024.0), 2);
                SessionDataEncryptedList.Add(SessionDataEncrypted);
            }
        }

        /// <summary>
        /// Bytes sent and received so far by the TAP adapter OpenVPN uses; 0 without one.
        /// </summary>
        private static long TunnelBytes()
        {
            // The first adapter whose description contains "TAP" in any case wins when several
            // match.
            NetworkInterface tap = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.Description != null && n.Description.IndexOf("TAP", StringComparison.OrdinalIgnoreCase) >= 0);
            if (tap == null)
                return 0;
            // IPv4 statistics only, so traffic counted elsewhere than the adapter's IPv4 counters
            // is not included.
            IPv4InterfaceStatistics statistics = tap.GetIPv4Statistics();
            return statistics.BytesSent + statistics.BytesReceived;
        }
        #endregion
    }
}
