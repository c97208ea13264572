namespace PrivacyCore.Models.Enum
{
    /// <summary>
    /// The program's languages by three-letter code, valued by the Windows LCID the installer
    /// stores in InstallerLanguage (the same values as GalveVel.ModelHelper.EllaLioLanguages).
    /// </summary>
    public enum Language
    {
        ENG = 1033,
        DEU = 1031,
        FRA = 1036,
        JPN = 1041,
        RUS = 1049,
        CHN = 2052,
        ESP = 1034,
        ITA = 1040,
        NLD = 1043,
        POL = 1045
    }
}
