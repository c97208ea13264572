namespace GalveVel.Models
{
    /// <summary>
    /// Cookies cleared by the program, in all and within the current week.
    /// </summary>
    public class BrowsingDataCleared
    {
        public long CookiesCleared { get; set; }
        public long CookiesClearedThisWeek { get; set; }
    }
}
