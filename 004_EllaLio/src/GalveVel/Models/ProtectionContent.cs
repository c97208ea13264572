namespace GalveVel.Models
{
    /// <summary>
    /// What an upgrade button hands to the purchase link: the screen it sits on (ParamUrl), the
    /// call to action (TermUrl) and whether the link is opened at once.
    /// </summary>
    public class ProtectionContent
    {
        public ProtectionContent(string paramUrl, string termUrl, bool openLink)
        {
            ParamUrl = paramUrl;
            TermUrl = termUrl;
            OpenLink = openLink;
        }

        public string ParamUrl { get; set; }
        public string TermUrl { get; set; }
        public bool OpenLink { get; set; }
    }
}
