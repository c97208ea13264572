/*
 * Result shapes for a VPN location lookup: an IP with its location, or a status and message on
 * failure.
 */
using Newtonsoft.Json;
using System.Net.NetworkInformation;

namespace EllaLio.Models
{
    public class VPNLocation
    {
        public string ip { get; set; }
        public string location { get; set; }
    }

    public class VPNLocationFailure
    {
        public string status { get; set; }
        public string message { get; set; }
    }
}
