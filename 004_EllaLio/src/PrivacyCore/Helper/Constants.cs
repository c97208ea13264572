namespace PrivacyCore.Helper
{
    /// <summary>
    /// Constants for callers that import PrivacyCore.Helper rather than
    /// PrivacyCore.Models.Constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The licence state text meaning no licence.
        /// </summary>
        public static readonly string None = "None";

        /// <summary>
        /// The same key names as PrivacyCore.Models.Constants.ConfigKey.
        /// </summary>
        public class ConfigKey : global::PrivacyCore.Models.Constants.ConfigKey
        {
            private ConfigKey()
            {
            }
        }
    }
}
