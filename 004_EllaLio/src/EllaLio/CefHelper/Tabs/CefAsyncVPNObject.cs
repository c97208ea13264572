/*
 * Handles VPN tab actions for the Index form's browser. It owns a VPNHelper built with itself,
 * loads the endpoint list, pushes it with the saved selection to the page's UpdateVPNTab script,
 * and starts or stops connections on request. Refresh and connect also report connectivity to the
 * page through ConnectionLostDesign on a background task. Each action catches and logs its own
 * exceptions.
 */
using CefSharp;
using Newtonsoft.Json;
using PrivacyCore;
using PrivacyCore.Helper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EllaLio.AppHelper;
using EllaLio.Models;

namespace EllaLio.CefHelper.Tabs
{
    public class CefAsyncVPNObject
    {
        public Index MainForm;
        /// <summary>
        /// Last loaded endpoint list; it starts empty and is sent again unchanged when no
        /// activation key is found.
        /// </summary>
        List<VPNLocation> vpnEndPoints = new List<VPNLocation>();
        public VPNHelper vpnHelper;
        public CefAsyncVPNObject(Index _mainForm)
        {
            try
            {
                MainForm = _mainForm;
                // VPNHelper is given this object after MainForm has been assigned.
                vpnHelper = new VPNHelper(this);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        public void UpdateVpnTab(bool autoConnectLookup)
        {
            try
            {
                // When offline, the tab is not updated at all.
                if (PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection())
                {
                    string activationKey = PrivacyCore.PrivacyCore.Instance.RegistryHelper.GetHKCUKeyValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey).String();
                    // The activation key comes from the HKCU registry value, falling back to
                    // config when that is blank.
                    activationKey = string.IsNullOrWhiteSpace(activationKey) ? PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(PrivacyCore.Models.Constants.ConfigKey.ActivationKey) : activationKey.Trim();
                    if (!String.IsNullOrWhiteSpace(activationKey))
                    {
                        vpnEndPoints = vpnHelper.LoadVpnEndpoints(activationKey, autoConnectLookup);
                    }
                    string endpointSelected = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(PrivacyCore.Models.Constants.ConfigKey.VPNEndpointSelected);
                    // The page receives a single JSON object with vpnEndPoints and
                    // endpointSelected properties.
                    MainForm.RootBrowser.ExecuteScriptAsync("UpdateVPNTab", JsonConvert.SerializeObject(new { vpnEndPoints, endpointSelected }));
                    Task.Factory.StartNew(() => MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()));
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// To call when connect to vpn from ui
        /// </summary>
        /// <param name="ip"></param>
        public void ConnectToVPN(string ip)
        {
            try
            {
                // Connects only for an address containing a dot, and only when no connection
                // exists or is in progress; a null ip throws and is logged.
                if (ip.Contains(".") && !vpnHelper.IsVPNConnected && !vpnHelper.IsVPNConnectionInProgress)
                {
                    vpnHelper.ConnectToEndpointAction(ip);
                }

                Task.Factory.StartNew(() => MainForm.RootBrowser.ExecuteScriptAsync("ConnectionLostDesign", PrivacyCore.PrivacyCore.Instance.CommonHelper.CheckForInternetConnection()));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }

        public void DisconnectToVPN()
        {
            try
            {
                vpnHelper.DisconnectToEndpointAction(true);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }
        /// <summary>
        /// Save the selected endpoint after user changes the selection from list
        /// </summary>
        /// <param name="ip"></param>
        public void UpdateChangedEndpointToDB(string ip)
        {
            try
            {
                // Empty or null selections are ignored, so the stored endpoint is kept.
                if (!string.IsNullOrEmpty(ip))
                {
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(PrivacyCore.Models.Constants.ConfigKey.VPNEndpointSelected, ip);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance.LogHelper.Logger.Error(ex);
            }
        }
    }
}
