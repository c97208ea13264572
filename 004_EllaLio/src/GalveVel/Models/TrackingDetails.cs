using System;

namespace GalveVel.Models
{
    /// <summary>
    /// One potential tracking attempt: the page (TrackingSource), the tracker it loaded
    /// (TrackingChildSource), when, its category and whether it was blocked.
    /// </summary>
    public class TrackingDetails
    {
        public string TrackHeader { get; set; }
        public string Category { get; set; }
        public string CategoryType { get; set; }
        public bool IsBlocked { get; set; }
        public string TrackingSource { get; set; }
        public string TrackingChildSource { get; set; }
        public DateTime TrackingDateTime { get; set; }
    }
}
