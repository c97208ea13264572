namespace GalveVel.Models
{
    /// <summary>
    /// Cookies cleared by the program, in all and within the current week.
    /// </summary>
    public class BrowsingDataCleared
    {
        public int CookiesCleared { get; set; }
        public int CookiesClearedThisWeek { get; set; }
    }
}
