namespace PrivacyCore.Helper
{
    /// <summary>
    /// Part of PrivacyCore; its members come in with the helper's own commit.
    /// </summary>
    public class CommonHelper
    {
    }
}
