using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FireFox_Profile_Itt
{
    /// <summary>
    /// Reads an INI file such as Firefox's profiles.ini: "[Section]" lines open a section and
    /// "Name=Value" lines add its entries; blank lines and lines starting with ';' or '#' are
    /// skipped. The file is read when the object is made; a missing or unreadable file gives no
    /// sections, so GetSectionNames returns null as callers expect.
    /// </summary>
    public class FireFox_Profile
    {
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        /// <summary>
        /// Loads the sections and entries of the INI file at iniPath.
        /// </summary>
        public FireFox_Profile(string iniPath)
        {
            try
            {
                if (!File.Exists(iniPath))
                {
                    return;
                }
                List<KeyValuePair<string, string>> current = null;
                foreach (string rawLine in File.ReadAllLines(iniPath))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        current = new List<KeyValuePair<string, string>>();
                        sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(line.Substring(1, line.Length - 2).Trim(), current));
                        continue;
                    }
                    int equals = line.IndexOf('=');
                    if (current != null && equals > 0)
                    {
                        current.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
                    }
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "FireFox_Profile");
                sections.Clear();
            }
        }

        /// <summary>
        /// Names of the sections in file order, or null when the file holds none.
        /// </summary>
        public string[] GetSectionNames()
        {
            return sections.Count == 0 ? null : sections.Select(s => s.Key).ToArray();
        }

        /// <summary>
        /// Entry names of the section (names compared ignoring case), or null when it is missing.
        /// </summary>
        public string[] GetEntryNames(string section)
        {
            var found = sections.FirstOrDefault(s => string.Equals(s.Key, section, StringComparison.OrdinalIgnoreCase));
            return found.Value == null ? null : found.Value.Select(e => e.Key).ToArray();
        }

        /// <summary>
        /// Value of the entry in the section, or null when either is missing.
        /// </summary>
        public object GetEntryValue(string section, string entry)
        {
            var found = sections.FirstOrDefault(s => string.Equals(s.Key, section, StringComparison.OrdinalIgnoreCase));
            if (found.Value == null)
            {
                return null;
            }
            var value = found.Value.FirstOrDefault(e => string.Equals(e.Key, entry, StringComparison.OrdinalIgnoreCase));
            return value.Key == null ? null : value.Value;
        }
    }
}
