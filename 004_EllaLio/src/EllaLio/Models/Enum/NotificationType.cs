namespace EllaLio.Models.Enum
{
    /// <summary>
    /// Kind of pop-up a BasicNotification shows; each kind loads its own page. None loads nothing.
    /// </summary>
    public enum NotificationType
    {
        None,
        TrackingID,
        ScheduleCookieClear,
        TrackingAttemptRisk,
        TrackingAttempt
    }
}
