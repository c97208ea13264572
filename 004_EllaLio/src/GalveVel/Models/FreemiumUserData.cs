namespace GalveVel.Models
{
    /// <summary>
    /// The body of the freemium callout to the reseller API; member names are the JSON names.
    /// </summary>
    public class FreemiumUserData
    {
        public string app_version { get; set; }
        public string GUID { get; set; }
        public string LicenseType { get; set; }
        public string email { get; set; }
        public int cookiesLeftToClear { get; set; }
        public int fpChangesLeft { get; set; }
        public int privacyScore { get; set; }
        public int toast { get; set; }
        public int totalCookies { get; set; }
        public int trackingAttemptsBlocked { get; set; }
    }
}
