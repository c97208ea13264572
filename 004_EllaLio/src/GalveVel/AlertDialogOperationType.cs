namespace GalveVel
{
    /// <summary>
    /// The work an alert dialog's secondary button does.
    /// </summary>
    public enum AlertDialogOperationType
    {
        None,
        CopyErrorCode
    }
}
