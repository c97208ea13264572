/*
 * Shared constants for the dark web scan feature: the API base URL, taken from the DWSApiBaseUrl
 * app setting when it is non-blank, page state names, timing values and category name lists.
 */
namespace EllaLio.AppHelper
{
    public static class DWSConstants
    {
        public static readonly string DWSUri = System.Configuration.ConfigurationManager.AppSettings["DWSApiBaseUrl"] is string setting && !string.IsNullOrWhiteSpace(setting) ? setting : "http://dw.example/api/v1/";
        public static readonly string IllustratePage = "IllustratePage";
        public static readonly string Landing = "Landing";
        public static readonly string ScanInProgress = "ScanInProgress";
        public static readonly string BreachFound = "BreachFound";
        public static readonly string NoBreachFound = "NoBreachFound";
        public static readonly string LockedPage = "LockedPage";
        /// <summary>
        /// 604800 seconds equals seven days.
        /// </summary>
        public static readonly int NewLabelForSeconds = 604800;
        /// <summary>
        /// Unlike the other fields this one is not readonly, so it can be changed at runtime.
        /// </summary>
        public static int DWSVerficationWaitTime = 300;
        public static readonly int TopBreachCount = 5;
        public static readonly string[] DWSPriorityCategory = new string[] { "email_username", "password_plaintext", "password", "full_name", "phone", "job_level", "city", "first_name", "last_name" };

        public static readonly string[] DWSExcludeCategory = new string[] { "domain", "source_id", "spycloud_publish_date", "document_id", "crm_contact_created", "password_type", "severity", "email_domain" };
    }
}
