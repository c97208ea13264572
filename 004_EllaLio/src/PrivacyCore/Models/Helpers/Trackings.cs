namespace PrivacyCore.Models.Helpers
{
    /// <summary>
    /// One tracking attempt the filter recorded: an EllaLioEntries row with a child URL.
    /// </summary>
    public class Trackings
    {
        public int Id { get; set; }

        /// <summary>
        /// The page the attempt was seen on (ParentURL).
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
