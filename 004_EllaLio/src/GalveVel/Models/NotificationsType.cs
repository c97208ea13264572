namespace GalveVel.Models
{
    /// <summary>
    /// Kind of a notification card or popup.
    /// </summary>
    public enum NotificationsType
    {
        Info,
        Warning,
        Error
    }
}
