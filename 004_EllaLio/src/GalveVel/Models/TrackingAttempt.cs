namespace GalveVel.Models
{
    /// <summary>
    /// Tracking attempts blocked, in all and within the current year, month, week and day.
    /// </summary>
    public class TrackingAttempt
    {
        public int TrackingAttemptsBlocked_Total { get; set; }
        public int TrackingAttemptsBlocked_Year { get; set; }
        public int TrackingAttemptsBlocked_Month { get; set; }
        public int TrackingAttemptsBlocked_Week { get; set; }
        public int TrackingAttemptsBlocked_Today { get; set; }
    }
}
