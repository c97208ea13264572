namespace PrivacySDK.Models.Enum
{
    /// <summary>
    /// One kind of browsing trace that BrowserCookieHelper.ClearSelectedContent can clear; the
    /// same eight items as the clear-tracks choices (CookieClearingSettings).
    /// </summary>
    public enum BrowserAttribute
    {
        AddressBarHistory,
        RememberedFormEntries,
        BrowserCache,
        FlashCookies,
        HTTPCookies,
        MicrosoftSilverlight,
        TemporaryInternetFiles,
        WebsiteHistory
    }
}
