/*
 * Plain string bag that IPMGACallout reads for screen name, user GUID, language, versions and
 * license type.
 */
namespace GalveVel.ModelHelper
{
    public class IPMGAModel
    {
        public string TrackingID { get; set; }
        public string UserGuid { get; set; }
        public string AppName { get; set; }
        public string AppLanguage { get; set; }
        public string AppVersion { get; set; }
        public string LicenseType { get; set; }
        public string BuildVersion { get; set; }
        public string ScreenName { get; set; }
    }
}
