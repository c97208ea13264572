namespace PrivacyCore.Models.Enum
{
    /// <summary>
    /// The licence states the program knows. Names that differ only in spelling share one value,
    /// so a name read back from the registry or the server in any of them compares equal. The
    /// first name of each value is the one PrivacyCore's String() extension writes.
    /// </summary>
    public enum License
    {
        NONE = 0,
        Free = 1,
        FREE = Free,
        free = Free,
        Basic = 2,
        BasicExpired = 3,
        EssentialsDWS = 4,
        EliteDWS = 5,
        ELITE = 6,
        DWS = 7,
        dws = DWS,
        PROFESSIONAL = 8,
        ULTIMATE = 9
    }
}
