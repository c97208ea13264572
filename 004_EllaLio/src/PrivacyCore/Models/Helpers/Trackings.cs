namespace PrivacyCore.Models.Helpers
{
    /// <summary>
    /// One row of the tracking history (table TrackingHistory): a tracking attempt the filter
    /// blocked.
    /// </summary>
    public class Trackings
    {
        public int Id { get; set; }

        /// <summary>
        /// The address the attempt came from.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// The browser the attempt was seen in.
        /// </summary>
        public string Browser { get; set; }

        /// <summary>
        /// What kind of attempt it was.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// When it was blocked, in seconds since 1970 UTC.
        /// </summary>
        public double Epoch { get; set; }
    }
}
