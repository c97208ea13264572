namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The program's languages, valued by their Windows LCID as the installer stores them in
    /// InstallerLanguage.
    /// </summary>
    public enum EllaLioLanguages
    {
        English = 1033,
        German = 1031,
        French = 1036,
        Japanese = 1041,
        Russian = 1049,
        Chinese = 2052,
        Spanish = 1034,
        Italian = 1040,
        Dutch = 1043,
        Polish = 1045
    }
}
