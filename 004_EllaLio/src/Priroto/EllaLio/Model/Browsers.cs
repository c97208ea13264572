namespace Priroto.EllaLio.Model
{
    /// <summary>
    /// The browsers whose user-agent intercept rows Priroto.ModelHelper.ConfigKeyHelper keeps in
    /// UA_Intercept. The member name is stored as text in [BrowserFor], so a rename orphans rows.
    /// </summary>
    public enum Browsers
    {
        IE,
        FIREFOX,
        GC
    }
}
