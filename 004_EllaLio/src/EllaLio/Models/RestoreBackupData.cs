/*
 * Flat snapshot of settings to back up and restore: a flag and a cookie-clearing interval for each
 * of five browsers, dark web email monitoring, and the VPN network state with its chosen endpoint.
 */
using Newtonsoft.Json;

namespace EllaLio.Models
{
    public class RestoreBackupData
    {
        public bool GlobalFGChangesCH { get; set; }
        public bool GlobalFGChangesFF { get; set; }
        public bool GlobalFGChangesOPERA { get; set; }
        public bool GlobalFGChangesEDGE { get; set; }
        public bool GlobalFGChangesIE { get; set; }
        public int CookieClearIntervalIE { get; set; }
        public int CookieClearIntervalEdge { get; set; }
        public int CookieClearIntervalCH { get; set; }
        public int CookieClearIntervalFF { get; set; }
        public int CookieClearIntervalOpera { get; set; }
        public bool DWSEmailMonitoringEnabled { get; set; }
        public int VpnNetworkState { get; set; }
        public string VPNEndpointSelected { get; set; }
    }
}
