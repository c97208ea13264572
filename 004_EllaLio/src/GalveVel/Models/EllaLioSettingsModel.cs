namespace GalveVel.Models
{
    /// <summary>
    /// The settings tab's version lines: installed version and the date it was installed.
    /// </summary>
    public class EllaLioSettingsModel
    {
        public string AppLastUpdate { get; set; }
        public string CurrentVersion { get; set; }
    }
}
