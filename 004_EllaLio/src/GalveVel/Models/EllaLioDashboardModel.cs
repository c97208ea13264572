using System.Collections.Generic;

namespace GalveVel.Models
{
    /// <summary>
    /// What the dashboard tab loads: top tracking sites, data cleared and cookie counts.
    /// </summary>
    public class EllaLioDashboardModel
    {
        public IEnumerable<TopTrackingWebsites> TopFiveTrackingSites { get; set; }
        public BrowsingDataCleared BrowsingDataCleared { get; set; }
        public BrowserCookieCount BrowserCookieCount { get; set; }
    }
}
