using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Priroto.EllaLio.Helper;
using LocalAppDataFolder = GalveVel.ModelHelper.Constants.LocalAppDataFolder;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The cookie whitelist file (EllaLioFiles\CookieWhitelist.txt in the program's local
    /// application data folder): one site per line written as "domain|epoch", the epoch being
    /// when it was added. Older lines may hold the domain alone.
    /// </summary>
    public class WhitelistHelper
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// The whitelist file's path. A missing file is made, from DefaultCookieWhitelist.txt
        /// beside it when the installer left one.
        /// </summary>
        public string GetCookieWhitelistPath()
        {
            string path = global::PrivacyCore.PrivacyCore.LocalAppDataPath + LocalAppDataFolder.CookieWhitelistPath;
            try
            {
                lock (FileLock)
                {
                    if (!File.Exists(path))
                    {
                        Directory.CreateDirectory(path.Substring(0, path.LastIndexOfAny(new[] { '\\', '/' })));
                        string defaults = global::PrivacyCore.PrivacyCore.LocalAppDataPath + LocalAppDataFolder.DefaultCookieWhitelistPath;
                        if (File.Exists(defaults))
                        {
                            File.Copy(defaults, path);
                        }
                        else
                        {
                            File.WriteAllText(path, string.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "WhitelistHelper => GetCookieWhitelistPath");
            }
            return path;
        }

        /// <summary>
        /// The file's non-blank lines as written; empty when it cannot be read.
        /// </summary>
        public string[] GetCookieWhitelistFromFile()
        {
            try
            {
                string path = GetCookieWhitelistPath();
                lock (FileLock)
                {
                    return File.ReadAllLines(path).Where(line => !string.IsNullOrWhiteSpace(line)).ToArray();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "WhitelistHelper => GetCookieWhitelistFromFile");
                return new string[0];
            }
        }

        /// <summary>
        /// Adds the site of an address or domain as "domain|now". added is false when the site
        /// is already listed, does not look like a domain (no dot, a space, three characters or
        /// fewer) or the file cannot be written.
        /// </summary>
        public void AddCookieWhitelistEntry(string domain, out bool added)
        {
            added = false;
            try
            {
                string site = ToSite(domain);
                if (site.Length <= 3 || !site.Contains(".") || site.Contains(" "))
                {
                    return;
                }
                string path = GetCookieWhitelistPath();
                lock (FileLock)
                {
                    List<string> lines = File.ReadAllLines(path).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
                    if (lines.Any(line => SiteOf(line) == site))
                    {
                        return;
                    }
                    lines.Add(site + "|" + ((long)DateTime.Now.LocalToEpochNoNull()).String());
                    File.WriteAllLines(path, lines);
                    added = true;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "WhitelistHelper => AddCookieWhitelistEntry");
            }
        }

        /// <summary>
        /// Removes every line of the site of an address or domain. removed is false when none
        /// was listed or the file cannot be written.
        /// </summary>
        public void DeleteCookieWhitelistEntry(string domain, out bool removed)
        {
            removed = false;
            try
            {
                string site = ToSite(domain);
                string path = GetCookieWhitelistPath();
                lock (FileLock)
                {
                    List<string> lines = File.ReadAllLines(path).Where(line => !string.IsNullOrWhiteSpace(line)).ToList();
                    int before = lines.Count;
                    lines.RemoveAll(line => SiteOf(line) == site);
                    if (lines.Count < before)
                    {
                        File.WriteAllLines(path, lines);
                        removed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "WhitelistHelper => DeleteCookieWhitelistEntry");
            }
        }

        /// <summary>
        /// The domain part of a whitelist line, lower case.
        /// </summary>
        private static string SiteOf(string line)
        {
            return line.Split('|')[0].Trim().ToLowerInvariant();
        }

        /// <summary>
        /// An address or domain reduced to its host as the whitelist keeps it: lower case, without
        /// scheme, "www.", path or query.
        /// </summary>
        private static string ToSite(string domain)
        {
            string site = (domain ?? string.Empty).Trim().ToLowerInvariant();
            site = site.Replace("https://", "").Replace("http://", "");
            site = site.StartsWith("www.") ? site.Substring(4) : site;
            int cut = site.IndexOfAny(new[] { '/', '?', '|' });
            return cut > 0 ? site.Substring(0, cut) : site;
        }
    }
}
