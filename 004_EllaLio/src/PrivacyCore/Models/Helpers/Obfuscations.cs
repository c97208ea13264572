namespace PrivacyCore.Models.Helpers
{
    /// <summary>
    /// One row of the obfuscation history (table ObfuscationHistory): a change of a browser's
    /// tracking ID (fingerprint), with the trackers blocked while it was in use.
    /// </summary>
    public class Obfuscations
    {
        public int Id { get; set; }

        public string Browser { get; set; }

        /// <summary>
        /// The tracking ID the browser was given.
        /// </summary>
        public string TrackingID { get; set; }

        /// <summary>
        /// Trackers blocked while this ID was the current one (TrackingHelper.UpdateLastTrackerCount).
        /// </summary>
        public int TrackerCount { get; set; }

        /// <summary>
        /// When the ID was set, in seconds since 1970 UTC.
        /// </summary>
        public double Epoch { get; set; }
    }
}
