namespace GalveVel
{
    /// <summary>
    /// Which button closed a dialog; None while it is open.
    /// </summary>
    public enum AlertDialogResult
    {
        None,
        PrimaryButtonClicked,
        SecondaryButtonClicked,
        CloseClicked
    }
}
