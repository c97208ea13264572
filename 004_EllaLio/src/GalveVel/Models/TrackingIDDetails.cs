namespace GalveVel.Models
{
    /// <summary>
    /// The current tracking identity: its avatar and the trackers seen since it was made.
    /// </summary>
    public class TrackingIDDetails
    {
        public int AvatarID { get; set; } = 1;
        public string AvatarName { get; set; }
        public int CurrentIdTrackers { get; set; }
    }
}
