namespace GalveVel.Models
{
    /// <summary>
    /// A site and how many tracking attempts it made; TrackingSiteIndex is its 1-based rank.
    /// </summary>
    public class TopTrackingWebsites
    {
        public int TrackingSiteIndex { get; set; }
        public string TrackingWebsite { get; set; }
        public int TrackingCount { get; set; }
    }
}
