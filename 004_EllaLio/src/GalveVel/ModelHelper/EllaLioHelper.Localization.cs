using System;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The texts of tracking rows in the user's language (Constants.Dictionary, a WPF resource
    /// dictionary: kept apart from the rest of EllaLioHelper, which touches no WPF type).
    /// </summary>
    public partial class EllaLioHelper
    {
        /// <summary>
        /// The category's text in the current language; the category itself when the language
        /// has none.
        /// </summary>
        public string GetLocalizedCategory(string category)
        {
            try
            {
                if (!string.IsNullOrEmpty(category) && Constants.Dictionary.LanguageDictionary != null && Constants.Dictionary.LanguageDictionary.Contains(category))
                    return Convert.ToString(Constants.Dictionary.LanguageDictionary[category]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => GetLocalizedCategory");
            }
            return category;
        }

        /// <summary>
        /// The row's heading: "blocked" for a blocked attempt, "potential tracking attempt
        /// detected" otherwise, in the current language.
        /// </summary>
        public string GetLocalizedTrackHeader(string category, bool isBlocked)
        {
            string key = isBlocked ? "PotentialTrackingAttemptsBlockedBalloon" : "PotentialTrackingAttemptDetected";
            try
            {
                if (Constants.Dictionary.LanguageDictionary != null && Constants.Dictionary.LanguageDictionary.Contains(key))
                    return Convert.ToString(Constants.Dictionary.LanguageDictionary[key]);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioHelper => GetLocalizedTrackHeader");
            }
            return key;
        }
    }
}
