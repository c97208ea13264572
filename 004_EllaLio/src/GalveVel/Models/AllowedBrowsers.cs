namespace GalveVel.Models
{
    /// <summary>
    /// The browsers the program protects; Global stands for all of them at once.
    /// </summary>
    public enum AllowedBrowsers
    {
        Global,
        InternetExplorer,
        MozillaFirefox,
        GoogleChrome,
        MicrosoftEdge,
        Opera
    }
}
