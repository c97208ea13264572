using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrivacyCore.Helper;
using PrivacyCore.Models.Constants;
using EllaLio.CefHelper.Tabs;
using EllaLio.Models;

namespace EllaLio.AppHelper
{
    /// <summary>
    /// The Cef VPN tab's work, as GalveVel's VPNViewModel does it for the dashboard: the endpoint
    /// list of the VPN service, a certificate per endpoint written to the OpenVPN config, the
    /// OpenVPN client started and stopped through its CloseEllaLioVPN service event, and the
    /// connection confirmed once the TAP adapter is up. The state goes to CONFIG VpnNetworkState
    /// ("4" connected, "0" not).
    /// </summary>
    public class VPNHelper
    {
        /// <summary>
        /// The VPN service's certificate address (the endpoint list is GalveVel's VPNHelper's);
        /// the service's address is GalveVel's VPNHelper's too.
        /// </summary>
        private static readonly string AuthenticateURL = GalveVel.ModelHelper.VPNHelper.ApiBaseURL + "/authenticate_account";

        private List<VPNLocation> vpnEndpoints = new List<VPNLocation>();

        private CancellationTokenSource certCancellationTokenSource;

        private string ipRequestedForConnect = string.Empty;

        /// <summary>
        /// Gives up a connection still not confirmed one minute after the client started.
        /// </summary>
        private Timer connectTimeout;

        public bool IsVPNConnected { get; private set; }

        public bool IsVPNConnectionInProgress { get; private set; }

        /// <summary>
        /// Made by the VPN tab's bound object (cefVpn), which is all it serves.
        /// </summary>
        public VPNHelper(CefAsyncVPNObject cefVpn)
        {
        }

        /// <summary>
        /// Fetches the endpoints for the activation key, unless a connection is up or being made
        /// (then the last list is kept). With autoConnectLookup it connects to the stored endpoint
        /// (or the first) when the last state was connected or connect-at-start is set.
        /// </summary>
        public List<VPNLocation> LoadVpnEndpoints(string activationKey, bool autoConnectLookup)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(activationKey) || IsVPNConnected || IsVPNConnectionInProgress)
                {
                    return vpnEndpoints;
                }

                var locations = GalveVel.ModelHelper.VPNHelper.GetVPNClusters(activationKey, true, out bool isToShowUpgrade);
                if (locations.Count > 0)
                {
                    vpnEndpoints = locations;
                }

                if (autoConnectLookup && vpnEndpoints.Count > 0 && Index.License == PrivacyCore.Models.Enum.License.EliteDWS)
                {
                    var config = PrivacyCore.PrivacyCore.Instance.ConfigHelper;
                    bool.TryParse(config.GetValue(GalveVel.ModelHelper.Constants.ConfigKey.IsVPNToConnectAtStart), out bool connectAtStart);
                    if (config.GetValue(ConfigKey.VpnNetworkState) == "4" || connectAtStart)
                    {
                        string selected = config.GetValue(ConfigKey.VPNEndpointSelected);
                        var location = vpnEndpoints.FirstOrDefault(l => l.ip == selected) ?? vpnEndpoints.First();
                        ConnectToEndpointAction(location.ip);
                    }
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "LoadVpnEndpoints");
            }
            return vpnEndpoints;
        }

        /// <summary>
        /// Connects to the endpoint with this IP: the certificate is fetched and written off the UI
        /// thread, then the client is started. A failure or a disconnect meanwhile ends in the
        /// disconnected state with the config file removed.
        /// </summary>
        public void ConnectToEndpointAction(string ip)
        {
            try
            {
                IsVPNConnectionInProgress = true;
                IsVPNConnected = false;
                certCancellationTokenSource = new CancellationTokenSource();
                CancellationToken token = certCancellationTokenSource.Token;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string activationKey = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(ConfigKey.ActivationKey).String();
                        activationKey = string.IsNullOrWhiteSpace(activationKey) ? PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.ActivationKey) : activationKey.Trim();
                        if (GetVPNCertificateForEndpoint(token, activationKey, ip) && !token.IsCancellationRequested)
                        {
                            certCancellationTokenSource = null;
                            ipRequestedForConnect = ip;
                            PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.VPNEndpointSelected, ip);
                            if (ConnectToVPNViaCert())
                            {
                                return;
                            }
                        }
                        DisconnectDeleteCertificate();
                    }
                    catch (Exception ex)
                    {
                        DisconnectDeleteCertificate();
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, "ConnectToEndpointAction - Task");
                    }
                }, token);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "ConnectToEndpointAction");
            }
        }

        /// <summary>
        /// Stops the client (CloseEllaLioVPN event), cancels a pending certificate fetch and
        /// removes the config. isToUpdateDB stores state "0", so the next start does not
        /// reconnect. Nothing is done when nothing is connected and the stored state is not "4".
        /// </summary>
        public void DisconnectToEndpointAction(bool isToUpdateDB = false)
        {
            try
            {
                string state = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(ConfigKey.VpnNetworkState);
                if (!IsVPNConnected && !IsVPNConnectionInProgress && state != "4")
                {
                    return;
                }

                NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                try
                {
                    using (EventWaitHandle closeEvent = EventWaitHandle.OpenExisting("CloseEllaLioVPN"))
                    {
                        closeEvent.Set();
                    }
                }
                catch (Exception ex)
                {
                    PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, "DisconnectToEndpointAction - EventRaise");
                }

                certCancellationTokenSource?.Cancel();
                certCancellationTokenSource = null;
                ipRequestedForConnect = string.Empty;
                if (isToUpdateDB)
                {
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.VpnNetworkState, "0");
                }
                DisconnectDeleteCertificate();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "DisconnectToEndpointAction");
            }
        }

        /// <summary>
        /// Folder of the OpenVPN client and its config, under the install location (HKLM).
        /// </summary>
        private static string OpenVpnFolder()
        {
            string installLocation = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKLMKeyValue("InstallLocation").String().Trim('"');
            return installLocation + "\\openvpn\\x86";
        }

        /// <summary>
        /// Asks the VPN service for this endpoint's certificate and writes it as ellalio.ovpn.
        /// </summary>
        private bool GetVPNCertificateForEndpoint(CancellationToken token, string activationKey, string endpointIP)
        {
            try
            {
                if (!PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection() || token.IsCancellationRequested)
                {
                    return false;
                }

                string result;
                using (WebClient client = new WebClient())
                {
                    var parameters = new NameValueCollection
                    {
                        { "activation_key", activationKey },
                        { "uuid", GalveVel.ModelHelper.VPNHelper.GetHardwareID() },
                        { "ip", endpointIP }
                    };
                    result = Encoding.UTF8.GetString(client.UploadValues(AuthenticateURL, "POST", parameters));
                }

                dynamic answer = JsonConvert.DeserializeObject(result);
                string status = answer.status;
                string cert = answer.cert;
                if (status != "success" || token.IsCancellationRequested)
                {
                    PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Info("authenticate_account: " + status + " " + (string)answer.message);
                    return false;
                }

                string configFilePath = OpenVpnFolder() + "\\ellalio.ovpn";
                File.WriteAllText(configFilePath, cert, new UTF8Encoding(false));
                return true;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "GetVPNCertificateForEndpoint");
                return false;
            }
        }

        /// <summary>
        /// Starts openvpn.exe with the written config as a service stopped by the CloseEllaLioVPN
        /// event; earlier clients are ended first. The connection counts once the TAP adapter is up.
        /// </summary>
        private bool ConnectToVPNViaCert()
        {
            try
            {
                string folder = OpenVpnFolder();
                string configFilePath = folder + "\\ellalio.ovpn";
                string openVpnExePath = folder + "\\openvpn.exe";
                if (!File.Exists(configFilePath) || !File.Exists(openVpnExePath))
                {
                    return false;
                }

                foreach (var process in Process.GetProcessesByName("openvpn"))
                {
                    process.Kill();
                    Thread.Sleep(200);
                }

                string logPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + "\\EllaLio\\Log\\trackoffvpn.log";
                var startInfo = new ProcessStartInfo(openVpnExePath,
                    " --config \"" + configFilePath + "\" --service CloseEllaLioVPN 0 --log-append \"" + logPath + "\"")
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    Verb = "runas"
                };
                Process.Start(startInfo);

                connectTimeout?.Dispose();
                connectTimeout = new Timer(_ =>
                {
                    if (!IsVPNConnected && IsVPNConnectionInProgress)
                    {
                        DisconnectToEndpointAction(true);
                    }
                }, null, TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);

                NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
                NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
                return true;
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "ConnectToVPNViaCert");
                return false;
            }
        }

        /// <summary>
        /// An address change while connecting or connected: the TAP adapter up means connected
        /// (state "4"); down means the tunnel is gone.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            try
            {
                var tap = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(i => i.NetworkInterfaceType == NetworkInterfaceType.Ethernet && i.Description.Contains("TAP-Windows Adapter V9"));
                if (tap?.OperationalStatus == OperationalStatus.Up)
                {
                    if (!IsVPNConnected && !string.IsNullOrWhiteSpace(ipRequestedForConnect))
                    {
                        connectTimeout?.Dispose();
                        PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.VpnNetworkState, "4");
                        IsVPNConnectionInProgress = false;
                        IsVPNConnected = true;
                    }
                }
                else if (IsVPNConnected)
                {
                    DisconnectToEndpointAction(true);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "NetworkChange_NetworkAddressChanged");
            }
        }

        /// <summary>
        /// Back to the disconnected state, with the certificate's config file removed.
        /// </summary>
        private void DisconnectDeleteCertificate()
        {
            try
            {
                IsVPNConnectionInProgress = false;
                IsVPNConnected = false;
                string configFilePath = OpenVpnFolder() + "\\ellalio.ovpn";
                if (File.Exists(configFilePath))
                {
                    File.Delete(configFilePath);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "DisconnectDeleteCertificate");
            }
        }
    }
}
