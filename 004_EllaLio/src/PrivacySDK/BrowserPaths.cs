using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrivacySDK
{
    /// <summary>
    /// Where the browsers keep their profiles, worked out as ClearBrowsingHistory does: the local
    /// application data folder is the parent of TEMP, the roaming one is ApplicationData.
    /// </summary>
    internal static class BrowserPaths
    {
        /// <summary>
        /// Parent of TEMP, e.g. C:\Users\me\AppData\Local for TEMP C:\Users\me\AppData\Local\Temp.
        /// </summary>
        public static string LocalAppData
        {
            get { return Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName; }
        }

        public static string RoamingAppData
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        /// <summary>
        /// LocalLow sits beside Local, so it is the parent of the local folder plus LocalLow.
        /// </summary>
        public static string LocalLowAppData
        {
            get { return Path.Combine(Directory.GetParent(LocalAppData).FullName, "LocalLow"); }
        }

        public static string ChromeUserData
        {
            get { return Path.Combine(LocalAppData, "Google", "Chrome", "User Data"); }
        }

        public static string EdgeUserData
        {
            get { return Path.Combine(LocalAppData, "Microsoft", "Edge", "User Data"); }
        }

        /// <summary>
        /// Opera keeps cookies, history and sessions in the roaming folder.
        /// </summary>
        public static string OperaProfile
        {
            get { return Path.Combine(RoamingAppData, "Opera Software", "Opera Stable"); }
        }

        /// <summary>
        /// Opera's caches stay in the local folder.
        /// </summary>
        public static string OperaLocalProfile
        {
            get { return Path.Combine(LocalAppData, "Opera Software", "Opera Stable"); }
        }

        /// <summary>
        /// Folder under the product's own folder (parent of TEMP + \EllaLio\Support) that ships
        /// the browser extensions.
        /// </summary>
        public static string SupportFolder
        {
            get { return Path.Combine(LocalAppData, "EllaLio", "Support"); }
        }

        /// <summary>
        /// Relative path of the default Firefox profile as profiles.ini names it (e.g.
        /// "Profiles/abc.default"), or null when Firefox has no profile. The profile marked
        /// Default=1 wins; otherwise the first one with a Path.
        /// </summary>
        private static string FirefoxProfileRelativePath()
        {
            string ini = Path.Combine(RoamingAppData, "Mozilla", "Firefox", "profiles.ini");
            if (!File.Exists(ini))
            {
                return null;
            }

            var sections = new List<Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            foreach (string raw in File.ReadAllLines(ini))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    current = line.StartsWith("[Profile", StringComparison.OrdinalIgnoreCase) ? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) : null;
                    if (current != null)
                    {
                        sections.Add(current);
                    }
                }
                else if (current != null && line.Contains("="))
                {
                    int at = line.IndexOf('=');
                    current[line.Substring(0, at).Trim()] = line.Substring(at + 1).Trim();
                }
            }

            var withPath = sections.Where(s => s.ContainsKey("Path")).ToList();
            var chosen = withPath.FirstOrDefault(s => s.ContainsKey("Default") && s["Default"] == "1") ?? withPath.FirstOrDefault();
            return chosen == null ? null : chosen["Path"];
        }

        /// <summary>
        /// Roaming folder of the default Firefox profile (databases such as cookies.sqlite and
        /// places.sqlite), or null.
        /// </summary>
        public static string FirefoxProfile()
        {
            string relative = FirefoxProfileRelativePath();
            if (string.IsNullOrWhiteSpace(relative))
            {
                return null;
            }
            return Path.IsPathRooted(relative) ? relative : Path.Combine(RoamingAppData, "Mozilla", "Firefox", ToLocalSeparators(relative));
        }

        /// <summary>
        /// Local folder of the default Firefox profile (caches and thumbnails), or null.
        /// </summary>
        public static string FirefoxLocalProfile()
        {
            string relative = FirefoxProfileRelativePath();
            if (string.IsNullOrWhiteSpace(relative) || Path.IsPathRooted(relative))
            {
                return null;
            }
            return Path.Combine(LocalAppData, "Mozilla", "Firefox", ToLocalSeparators(relative));
        }

        private static string ToLocalSeparators(string path)
        {
            return path.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Domains of the cookie whitelist. A whitelist line is "domain" or "domain|epoch"; blank
        /// lines are left out, so they never keep every cookie.
        /// </summary>
        public static List<string> WhitelistedDomains()
        {
            var lines = PrivacyCore.PrivacyCore.Instance?.WhitelistHelper?.GetCookieWhitelistFromFile();
            if (lines == null)
            {
                return new List<string>();
            }
            return lines.Select(l => (l ?? string.Empty).Split('|')[0].Trim())
                        .Where(d => d.Length > 0)
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .ToList();
        }
    }
}
