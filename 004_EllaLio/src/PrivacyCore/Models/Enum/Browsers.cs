namespace PrivacyCore.Models.Enum
{
    /// <summary>
    /// The browsers the program protects. Short and long names share one value; the long name
    /// comes first because it is the one String() writes and the one the page and the cookie
    /// schedulers compare against ("GoogleChrome", "MozillaFirefox", ...). ToString() may give
    /// any alias of a value ("Chrome", "Firefox"), so the name is taken with String().
    /// </summary>
    public enum Browsers
    {
        GoogleChrome = 1,
        CH = GoogleChrome,
        Chrome = GoogleChrome,
        MozillaFirefox = 2,
        FF = MozillaFirefox,
        Firefox = MozillaFirefox,
        InternetExplorer = 3,
        IE = InternetExplorer,
        MicrosoftEdge = 4,
        Edge = MicrosoftEdge,
        Opera = 5
    }
}
