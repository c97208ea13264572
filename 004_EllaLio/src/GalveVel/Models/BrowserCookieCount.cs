namespace GalveVel.Models
{
    /// <summary>
    /// Cookies stored now, per browser and in all.
    /// </summary>
    public class BrowserCookieCount
    {
        public long IE { get; set; }
        public long Edge { get; set; }
        public long Chrome { get; set; }
        public long Firefox { get; set; }
        public long Opera { get; set; }

        public long TotalCookies
        {
            get { return IE + Edge + Chrome + Firefox + Opera; }
        }
    }
}
