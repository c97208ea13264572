namespace GalveVel
{
    /// <summary>
    /// The feature a success dialog announces.
    /// </summary>
    public enum SuccessDialogType
    {
        DarkWebScan
    }
}
