namespace GalveVel.Models
{
    /// <summary>
    /// Cookies stored now, per browser and in all.
    /// </summary>
    public class BrowserCookieCount
    {
        public int IE { get; set; }
        public int Edge { get; set; }
        public int Chrome { get; set; }
        public int Firefox { get; set; }
        public int Opera { get; set; }

        public int TotalCookies
        {
            get { return IE + Edge + Chrome + Firefox + Opera; }
        }
    }
}
