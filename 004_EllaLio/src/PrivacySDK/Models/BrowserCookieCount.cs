namespace PrivacySDK.Models
{
    /// <summary>
    /// What BrowserCookieHelper.GetCookieCount reports: the cookies held now by all browsers'
    /// own cookie stores together.
    /// </summary>
    public class BrowserCookieCount
    {
        public int TotalCookies { get; set; }
    }
}
