using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Edits a Chromium browser's Preferences file (JSON), which the program's extension reads
    /// when the browser starts again.
    /// </summary>
    public static class BrowserJSONHelper
    {
        /// <summary>
        /// Sets the top-level preference key to the value (e.g. "activeBrowserMongoose" to the
        /// browser whose protection changed), keeping everything else; false when the file is
        /// missing or not JSON.
        /// </summary>
        public static bool UpdateChromePreferences(string key, string value, string preferenceFilePath)
        {
            try
            {
                if (!File.Exists(preferenceFilePath))
                    return false;
                JObject preferences = JObject.Parse(File.ReadAllText(preferenceFilePath));
                preferences[key] = value;
                File.WriteAllText(preferenceFilePath, preferences.ToString(Formatting.None));
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "BrowserJSONHelper => UpdateChromePreferences");
                return false;
            }
        }
    }
}
