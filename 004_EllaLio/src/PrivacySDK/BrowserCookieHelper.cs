/*
 * Counts cookies in each browser's on-disk store and deletes the traces picked by BrowserAttribute
 * values. ClearCookiesOnScheduler and ClearSelectedContent both go through Clear, which counts the
 * browser's cookies, hands off to ClearIE, ClearChromium or ClearFirefox, then counts again and
 * reports the drop. Chrome, Edge, Opera and Firefox keep cookies and history in SQLite databases
 * opened with System.Data.SQLite; IE keeps one cookie file per site. Every cookie deletion first
 * reads BrowserPaths.WhitelistedDomains so whitelisted sites keep their cookies.
 * UpdateCookieDataAfterClearing books a cleared count into CONFIG and the registry. Errors are
 * logged and swallowed, so steps yield 0 or move on.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PrivacyCore.Helper;
using PrivacySDK.Models;
using PrivacySDK.Models.Enum;
using Browsers = PrivacyCore.Models.Enum.Browsers;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;
using CookieClearingSettings = EllaLio.Models.CookieClearingSettings;

namespace PrivacySDK
{
    /// <summary>
    /// Counts and clears the cookies and browsing traces of IE, Chrome, Firefox, Edge and Opera in
    /// the browsers' own stores, as GalveVel's ClearBrowsingHistory does, keeping the cookies of
    /// whitelisted domains.
    /// </summary>
    public class BrowserCookieHelper
    {
        #region Cookie counts

        /// <summary>
        /// Cookies in Chrome's profiles' Cookies databases; 0 when Chrome has none or the store
        /// can't be read (e.g. locked by the running browser).
        /// </summary>
        public int GetGoogleChromeCookieCount()
        {
            // Every Default and "Profile N" folder under Chrome's User Data is counted, summing
            // both the Cookies and Network\Cookies stores of each.
            return CountChromiumCookies(ChromiumProfiles(BrowserPaths.ChromeUserData));
        }

        public int GetEdgeCookieCount()
        {
            return CountChromiumCookies(ChromiumProfiles(BrowserPaths.EdgeUserData));
        }

        public int GetOperaCookieCount()
        {
            // Opera has a single profile folder rather than a User Data folder with several
            // profiles, so its path is passed as the only profile.
            return CountChromiumCookies(new[] { BrowserPaths.OperaProfile });
        }

        /// <summary>
        /// Rows of moz_cookies in the default profile's cookies.sqlite.
        /// </summary>
        public int GetMozillaFirefoxCookieCount()
        {
            try
            {
                string profile = BrowserPaths.FirefoxProfile();
                // With no Firefox profile folder there is no store to open, so the count is 0.
                if (profile == null)
                {
                    return 0;
                }
                return CountRows(Path.Combine(profile, "cookies.sqlite"), "moz_cookies");
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// IE keeps one cookie file per site in its cookie folders; each file counts once.
        /// </summary>
        public int GetIECookieCount()
        {
            try
            {
                // Files in subfolders count too; index.dat, desktop.ini and container.dat are
                // skipped, and IECookieFolders drops a second folder that resolves to the same
                // path, so no file counts twice.
                return IECookieFolders().Where(Directory.Exists)
                                        .SelectMany(f => Directory.GetFiles(f, "*", SearchOption.AllDirectories))
                                        .Count(IsIECookieFile);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return 0;
            }
        }

        public BrowserCookieCount GetCookieCount()
        {
            // Each getter catches its own errors, so a browser whose store can't be read adds 0
            // instead of failing the whole total.
            return new BrowserCookieCount
            {
                TotalCookies = GetIECookieCount() + GetGoogleChromeCookieCount() + GetMozillaFirefoxCookieCount() + GetEdgeCookieCount() + GetOperaCookieCount()
            };
        }

        #endregion

        #region Clearing

        /// <summary>
        /// Scheduled clearing for the browser whose process is named (chrome.exe, firefox.exe,
        /// iexplore.exe, microsoftedge.exe, opera.exe): its HTTP cookies go, whitelisted domains
        /// stay. Returns how many cookies were removed; 0 for an unknown name.
        /// </summary>
        public int ClearCookiesOnScheduler(string processName)
        {
            try
            {
                Browsers browser;
                // The name is trimmed and lower-cased first, so " Chrome.EXE" matches; null
                // becomes empty and falls to the default case.
                switch ((processName ?? string.Empty).Trim().ToLower())
                {
                    case "chrome.exe": browser = Browsers.GoogleChrome; break;
                    case "firefox.exe": browser = Browsers.MozillaFirefox; break;
                    case "iexplore.exe": browser = Browsers.InternetExplorer; break;
                    case "microsoftedge.exe": browser = Browsers.MicrosoftEdge; break;
                    case "opera.exe": browser = Browsers.Opera; break;
                    default: return 0;
                }
                // A scheduled run clears HTTP cookies only; cache, history and form data stay.
                return Clear(new List<BrowserAttribute> { BrowserAttribute.HTTPCookies }, browser);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Clears the chosen traces of one browser and returns how many of its cookies went.
        /// With isRememberSettings the choice is stored (IsSaveMySetting, ClearDataSelectionSetting)
        /// for the next clear-tracks popup; without it the stored choice is no longer offered.
        /// </summary>
        public int ClearSelectedContent(List<BrowserAttribute> attributes, Browsers browser, CookieClearingSettings settings, bool isRememberSettings)
        {
            try
            {
                // IsSaveMySetting is written on every call, before anything is cleared, whatever
                // the outcome of the clear.
                PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.IsSaveMySetting, Convert.ToString(isRememberSettings));
                // When nothing is to be remembered, or settings is null, ClearDataSelectionSetting
                // keeps whatever JSON it held before.
                if (isRememberSettings && settings != null)
                {
                    PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.UpdateValueByKey(ConfigKey.ClearDataSelectionSetting, JsonConvert.SerializeObject(settings));
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // Clearing runs even if storing the choice failed. A null list becomes empty, which
            // clears nothing, so the result is only the change in count between the two counts,
            // floored at 0.
            return Clear(attributes ?? new List<BrowserAttribute>(), browser);
        }

        /// <summary>
        /// Books a clear of cookiesCleared cookies: adds it to TotalCookiesCleared and to today's
        /// CookieClearedToday (which restarts on a new day), stamps CookiesLastCleared, and stores
        /// the cookies left in all browsers in HKCU TotalCookies.
        /// </summary>
        public void UpdateCookieDataAfterClearing(int cookiesCleared)
        {
            try
            {
                var config = PrivacyCore.PrivacyCore.Instance.ConfigHelper;
                // A negative count is booked as 0, so the totals never go down.
                int cleared = Math.Max(0, cookiesCleared);

                // A missing or unparsable total starts from 0. Example: TotalCookiesCleared "40"
                // and cookiesCleared 5 store "45".
                int.TryParse(config.GetValue(ConfigKey.TotalCookiesCleared), out int total);
                config.UpdateValueByKey(ConfigKey.TotalCookiesCleared, Convert.ToString(total + cleared));

                int today = 0;
                // This reads the previous stamp, so it has to come before CookiesLastCleared is
                // rewritten below; otherwise the date would always be today and the daily count
                // would never restart. A null date differs from today, so today stays 0.
                if (config.GetValue(ConfigKey.CookiesLastCleared).ToLocalDateTime()?.Date == DateTime.Today)
                {
                    int.TryParse(config.GetValue(ConfigKey.CookieClearedToday), out today);
                }
                // Example: last clear yesterday with 12 booked, now 5 cleared gives 5; last clear
                // earlier today with 12 gives 17.
                config.UpdateValueByKey(ConfigKey.CookieClearedToday, Convert.ToString(today + cleared));
                config.UpdateValueByKey(ConfigKey.CookiesLastCleared, DateTime.Now.LocalToEpochNoNull().String());

                // Recounts all five browsers, reopening every store, and saves the result under
                // HKCU as TotalCookies.
                PrivacyCore.PrivacyCore.Instance.RegistryHelper.SaveHKCUKeyValue("TotalCookies", Convert.ToString(GetCookieCount().TotalCookies));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Counts the browser's cookies, clears the chosen traces and returns the drop in the
        /// count (never below 0: cookies set meanwhile don't make it negative).
        /// </summary>
        private int Clear(List<BrowserAttribute> attributes, Browsers browser)
        {
            // Counted before clearing; a store that can't be read counts 0, which the clamp below
            // turns into a result of 0.
            int before = CountFor(browser);
            try
            {
                switch (browser)
                {
                    case Browsers.InternetExplorer: ClearIE(attributes); break;
                    case Browsers.GoogleChrome: ClearChromium(attributes, ChromiumProfiles(BrowserPaths.ChromeUserData), null); break;
                    case Browsers.MicrosoftEdge: ClearChromium(attributes, ChromiumProfiles(BrowserPaths.EdgeUserData), null); break;
                    case Browsers.Opera: ClearChromium(attributes, new[] { BrowserPaths.OperaProfile }, BrowserPaths.OperaLocalProfile); break;
                    case Browsers.MozillaFirefox: ClearFirefox(attributes); break;
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
            // Example: 120 before and 30 after returns 90; 20 before and 25 after, when the
            // browser set cookies during the clear, returns 0.
            return Math.Max(0, before - CountFor(browser));
        }

        private int CountFor(Browsers browser)
        {
            switch (browser)
            {
                // Browsers has only these five distinct values; any other number cast to it falls
                // to the default and counts 0.
                case Browsers.InternetExplorer: return GetIECookieCount();
                case Browsers.GoogleChrome: return GetGoogleChromeCookieCount();
                case Browsers.MicrosoftEdge: return GetEdgeCookieCount();
                case Browsers.Opera: return GetOperaCookieCount();
                case Browsers.MozillaFirefox: return GetMozillaFirefoxCookieCount();
                default: return 0;
            }
        }

        /// <summary>
        /// Chrome, Edge and Opera (one Chromium profile folder each). localProfile holds the
        /// caches where they live apart from the profile (Opera); null means the profile itself.
        /// </summary>
        private void ClearChromium(List<BrowserAttribute> attributes, IEnumerable<string> profiles, string localProfile)
        {
            foreach (string profile in profiles)
            {
                // Opera keeps its caches in a separate local folder; the others use the profile
                // folder for both.
                string cache = localProfile ?? profile;
                if (attributes.Contains(BrowserAttribute.BrowserCache))
                {
                    // DeleteFolders removes the files inside these folders and leaves the folders
                    // themselves.
                    DeleteFolders(Path.Combine(cache, "Cache"), Path.Combine(cache, "Media Cache"), Path.Combine(cache, "Code Cache"),
                        Path.Combine(profile, "Application Cache", "Cache"), Path.Combine(profile, "IndexedDB"),
                        Path.Combine(profile, "Local Storage"), Path.Combine(profile, "Pepper Data"));
                    DeleteFiles(Path.Combine(profile, "History Provider Cache"));
                }
                if (attributes.Contains(BrowserAttribute.HTTPCookies))
                {
                    // Both the old Cookies and the newer Network\Cookies locations are cleared
                    // when present.
                    foreach (string store in ChromiumCookieStores(profile))
                    {
                        // Chromium's cookies table stores the host in host_key, which is what the
                        // whitelist is matched against.
                        DeleteCookies(store, "cookies", "host_key");
                    }
                }
                if (attributes.Contains(BrowserAttribute.RememberedFormEntries))
                {
                    // Form entries live in the autofill table of the Web Data database.
                    ExecuteOn(Path.Combine(profile, "Web Data"), "DELETE FROM autofill;");
                }
                if (attributes.Contains(BrowserAttribute.AddressBarHistory))
                {
                    DeleteFiles(profile, "History Provider Cache", "History", "History-journal", "Top Sites", "Top Sites-journal", "TopSites.json",
                        "Current Session", "Current Tabs", "Shortcuts", "Shortcuts-journal");
                }
                // Remembered form entries also remove the session and history files, not only the
                // autofill rows.
                if (attributes.Contains(BrowserAttribute.WebsiteHistory) || attributes.Contains(BrowserAttribute.RememberedFormEntries))
                {
                    DeleteFiles(profile, "Current Session", "Current Tabs", "Last Session", "Last Tabs", "History", "History-journal", "Favicons-journal",
                        "Top Sites", "Top Sites.json", "TopSites.json", "Top Sites-journal", "History Provider Cache", "Shortcuts", "Shortcuts-journal");
                }
                if (attributes.Contains(BrowserAttribute.FlashCookies))
                {
                    DeleteFolders(Path.Combine(profile, "Pepper Data", "Shockwave Flash", "WritableRoot", "#SharedObjects"));
                    // This also clears the user-wide Flash folders under roaming AppData, which
                    // are shared by all browsers.
                    DeleteFlashCookies();
                }
                if (attributes.Contains(BrowserAttribute.TemporaryInternetFiles))
                {
                    DeleteFolders(Path.Combine(profile, "Local Storage"), Path.Combine(profile, "Session Storage"));
                }
            }
            // Silverlight storage is per user, not per profile, so it is cleared once, even when
            // no profile was found.
            if (attributes.Contains(BrowserAttribute.MicrosoftSilverlight))
            {
                DeleteSilverlight();
            }
        }

        private void ClearFirefox(List<BrowserAttribute> attributes)
        {
            string profile = BrowserPaths.FirefoxProfile();
            // When Firefox has no separate local profile folder, the caches are looked for in the
            // profile itself.
            string local = BrowserPaths.FirefoxLocalProfile() ?? profile;
            // Without a profile only the Flash and Silverlight steps below run.
            if (profile != null)
            {
                if (attributes.Contains(BrowserAttribute.AddressBarHistory) || attributes.Contains(BrowserAttribute.RememberedFormEntries))
                {
                    DeleteFolders(Path.Combine(local, "cache2"), Path.Combine(local, "OfflineCache"), Path.Combine(local, "startupCache"), Path.Combine(local, "thumbnails"));
                    // Address bar and form history take the cache folders, places history, the
                    // search files and formhistory.sqlite together.
                    ClearFirefoxPlaces(Path.Combine(profile, "places.sqlite"));
                    DeleteFiles(profile, "search.sqlite", "search.json", "formhistory.sqlite");
                }
                if (attributes.Contains(BrowserAttribute.BrowserCache))
                {
                    DeleteFolders(Path.Combine(local, "cache2"), Path.Combine(local, "OfflineCache"), Path.Combine(local, "startupCache"),
                        Path.Combine(local, "thumbnails"), Path.Combine(local, "safebrowsing"));
                }
                if (attributes.Contains(BrowserAttribute.WebsiteHistory))
                {
                    ClearFirefoxPlaces(Path.Combine(profile, "places.sqlite"));
                    DeleteFiles(profile, "formhistory.sqlite");
                    DeleteFolders(Path.Combine(profile, "sessionstore-backups"));
                }
                if (attributes.Contains(BrowserAttribute.TemporaryInternetFiles))
                {
                    DeleteFolders(Path.Combine(local, "thumbnails"), Path.Combine(profile, "sessionstore-backups"), Path.Combine(local, "cache2"), Path.Combine(local, "startupCache"));
                }
                if (attributes.Contains(BrowserAttribute.HTTPCookies))
                {
                    // A whitelisted "example.com" keeps ".example.com" and "www.example.com".
                    DeleteCookies(Path.Combine(profile, "cookies.sqlite"), "moz_cookies", "host");
                }
            }
            if (attributes.Contains(BrowserAttribute.FlashCookies))
            {
                DeleteFlashCookies();
            }
            if (attributes.Contains(BrowserAttribute.MicrosoftSilverlight))
            {
                DeleteSilverlight();
            }
        }

        /// <summary>
        /// Visits, hosts, input history and keywords go; places still referenced elsewhere (e.g.
        /// bookmarks, foreign_count above 0) stay.
        /// </summary>
        private void ClearFirefoxPlaces(string database)
        {
            ExecuteOn(database, "DELETE FROM moz_historyvisits;", "DELETE FROM moz_hosts;", "DELETE FROM moz_inputhistory;",
                "DELETE FROM moz_keywords;", "DELETE FROM moz_places WHERE foreign_count=0;");
        }

        private void ClearIE(List<BrowserAttribute> attributes)
        {
            string local = BrowserPaths.LocalAppData;
            string roaming = BrowserPaths.RoamingAppData;
            if (attributes.Contains(BrowserAttribute.TemporaryInternetFiles))
            {
                // Files are deleted directly first, then Windows is asked to clear temporary files
                // as well.
                DeleteFolders(Path.Combine(local, "Microsoft", "Windows", "Temporary Internet Files"));
                ClearMyTracksByProcess(8);
            }
            if (attributes.Contains(BrowserAttribute.HTTPCookies))
            {
                // Only cookie files that name no whitelisted domain are deleted.
                List<string> whitelist = BrowserPaths.WhitelistedDomains();
                // The whitelist is read once, before the loops, and used for every file.
                foreach (string folder in IECookieFolders().Where(Directory.Exists))
                {
                    foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(IsIECookieFile))
                    {
                        // Each file is handled on its own, so a locked or unreadable file is
                        // logged and the rest are still checked.
                        try
                        {
                            string text = File.ReadAllText(file);
                            // A file is kept when its text contains any whitelisted domain
                            // anywhere, ignoring case; with an empty whitelist every cookie file
                            // is deleted.
                            if (!whitelist.Any(d => text.IndexOf(d, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                File.Delete(file);
                            }
                        }
                        catch (Exception ex)
                        {
                            PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex);
                        }
                    }
                }
            }
            if (attributes.Contains(BrowserAttribute.BrowserCache))
            {
                DeleteFolders(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache),
                    Path.Combine(local, "Microsoft", "Windows", "Temporary Internet Files"), Path.Combine(local, "Microsoft", "Windows", "WebCache"),
                    Path.Combine(local, "Microsoft", "CryptnetUrlCache", "Content"), Path.Combine(local, "Microsoft", "CryptnetUrlCache", "MetaData"));
            }
            if (attributes.Contains(BrowserAttribute.AddressBarHistory) || attributes.Contains(BrowserAttribute.RememberedFormEntries) || attributes.Contains(BrowserAttribute.WebsiteHistory))
            {
                DeleteFolders(Environment.GetFolderPath(Environment.SpecialFolder.History), Path.Combine(local, "Microsoft", "WebsiteCache"),
                    Path.Combine(local, "Microsoft", "Windows", "History", "history.ie5"));
                // Flag 1 asks Windows to clear IE history after the history folders were emptied.
                ClearMyTracksByProcess(1);
            }
            if (attributes.Contains(BrowserAttribute.WebsiteHistory))
            {
                DeleteFolders(Path.Combine(local, "Microsoft", "Windows", "History"), Path.Combine(local, "Microsoft", "Internet Explorer", "DOMStore"),
                    Path.Combine(local, "Microsoft", "Internet Explorer", "imagestore"), Path.Combine(local, "Microsoft", "Internet Explorer", "Recovery"),
                    Path.Combine(local, "Microsoft", "Windows", "IEDownloadHistory"));
            }
            if (attributes.Contains(BrowserAttribute.FlashCookies))
            {
                DeleteFlashCookies();
            }
            if (attributes.Contains(BrowserAttribute.MicrosoftSilverlight))
            {
                DeleteSilverlight();
            }
        }

        /// <summary>
        /// Asks Windows' Internet Options to clear a kind of IE data (1 history, 8 temporary
        /// files) and waits for it. Windows only.
        /// </summary>
        private void ClearMyTracksByProcess(int flags)
        {
            // On any platform other than Windows NT no process is started.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            try
            {
                using (var process = System.Diagnostics.Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess " + flags))
                {
                    // Process.Start can return null when no new process was started; otherwise
                    // this waits, with no timeout, until Windows finishes.
                    process?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex);
            }
        }

        private void DeleteFlashCookies()
        {
            string roaming = BrowserPaths.RoamingAppData;
            DeleteFolders(Path.Combine(roaming, "Macromedia", "Flash Player", "#SharedObjects"), Path.Combine(roaming, "Macromedia", "Flash Player", "macromedia.com"));
        }

        private void DeleteSilverlight()
        {
            DeleteFolders(Path.Combine(BrowserPaths.LocalLowAppData, "Microsoft", "Silverlight", "is"));
        }

        #endregion

        #region Stores

        /// <summary>
        /// The profile folders (Default, Profile 1, ...) under a Chromium "User Data" folder.
        /// </summary>
        private static IEnumerable<string> ChromiumProfiles(string userData)
        {
            // A browser that isn't installed has no User Data folder and yields no profiles.
            if (!Directory.Exists(userData))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetDirectories(userData).Where(d =>
            {
                string name = Path.GetFileName(d);
                // The name must be exactly "Default" or start with "Profile ", so folders such as
                // "System Profile" or "Guest Profile" are not included.
                return name == "Default" || name.StartsWith("Profile ");
            }).ToList();
        }

        /// <summary>
        /// A Chromium profile keeps its cookies in Cookies, newer versions in Network\Cookies.
        /// </summary>
        private static IEnumerable<string> ChromiumCookieStores(string profile)
        {
            // Only stores that exist are returned, so a profile may yield zero, one or two.
            return new[] { Path.Combine(profile, "Cookies"), Path.Combine(profile, "Network", "Cookies") }.Where(File.Exists);
        }

        private int CountChromiumCookies(IEnumerable<string> profiles)
        {
            try
            {
                // CountRows already returns 0 on its own errors; this catch covers failures while
                // listing profiles or stores, and then the whole browser counts 0.
                return profiles.SelectMany(ChromiumCookieStores).Sum(store => CountRows(store, "cookies"));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return 0;
            }
        }

        private static IEnumerable<string> IECookieFolders()
        {
            // SpecialFolder.Cookies can resolve to an empty string, which is dropped; Distinct
            // removes the second entry when both paths are the same.
            return new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Cookies),
                Path.Combine(BrowserPaths.RoamingAppData, "Microsoft", "Windows", "Cookies")
            }.Where(f => !string.IsNullOrWhiteSpace(f)).Distinct();
        }

        private static bool IsIECookieFile(string path)
        {
            // Compared in lower case, so "Index.DAT" is skipped as well.
            string name = Path.GetFileName(path).ToLower();
            return name != "index.dat" && name != "desktop.ini" && name != "container.dat";
        }

        private int CountRows(string database, string table)
        {
            if (!File.Exists(database))
            {
                return 0;
            }
            try
            {
                // Opened read-only so counting never writes to the browser's database.
                using (var connection = new SQLiteConnection("Data Source=" + database + ";Read Only=True"))
                using (var command = new SQLiteCommand("SELECT COUNT(*) FROM " + table, connection))
                {
                    connection.Open();
                    // COUNT(*) comes back from SQLite as a 64-bit integer and is converted to int.
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, database);
                return 0;
            }
        }

        /// <summary>
        /// Deletes every cookie row whose host matches no whitelisted domain: a domain keeps the
        /// hosts "site", ".site" and those ending in ".site". An empty whitelist deletes every
        /// cookie. Domains are bound as parameters.
        /// </summary>
        private void DeleteCookies(string database, string table, string hostColumn)
        {
            if (!File.Exists(database))
            {
                return;
            }
            try
            {
                List<string> whitelist = BrowserPaths.WhitelistedDomains();
                // One clause pair per domain, joined with AND. Example: whitelist ["a.com",
                // "b.org"] with column host gives host NOT LIKE @host0 AND host NOT LIKE '%.' ||
                // @host0 AND host NOT LIKE @host1 AND host NOT LIKE '%.' || @host1, where || joins
                // strings in SQLite.
                string where = string.Join(" AND ", whitelist.Select((d, i) => string.Format("{0} NOT LIKE @host{1} AND {0} NOT LIKE '%.' || @host{1}", hostColumn, i)));
                using (var connection = new SQLiteConnection("Data Source=" + database))
                using (var command = new SQLiteCommand("DELETE FROM " + table + (where.Length > 0 ? " WHERE " + where : string.Empty) + ";", connection))
                {
                    for (int i = 0; i < whitelist.Count; i++)
                    {
                        // Parameter names use the same index i as the clauses built above, so each
                        // @hostN gets its own domain.
                        command.Parameters.AddWithValue("@host" + i, whitelist[i]);
                    }
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, database);
            }
        }

        /// <summary>
        /// Runs the statements on a browser database when it exists; each runs on its own, so
        /// one missing table doesn't stop the rest.
        /// </summary>
        private void ExecuteOn(string database, params string[] statements)
        {
            if (!File.Exists(database))
            {
                return;
            }
            // A failure to open the database is not caught here; it reaches the caller, which on
            // Clear's path logs it there.
            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                foreach (string sql in statements)
                {
                    try
                    {
                        using (var command = new SQLiteCommand(sql, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, database);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the files in the folders and their subfolders; the folders stay. A locked file
        /// is logged and the rest still go.
        /// </summary>
        private void DeleteFolders(params string[] folders)
        {
            foreach (string folder in folders)
            {
                if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
                {
                    continue;
                }
                // The full file list is gathered first, then each file is deleted with its own
                // error handling.
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, file);
                    }
                }
            }
        }

        private void DeleteFiles(string folder, params string[] names)
        {
            // With no names given, folder is itself the path of one file, as in
            // DeleteFiles(Path.Combine(profile, "History Provider Cache")).
            foreach (string name in names.Length == 0 ? new[] { folder } : names.Select(n => Path.Combine(folder, n)))
            {
                try
                {
                    // Files that don't exist are skipped without logging.
                    if (File.Exists(name))
                    {
                        File.Delete(name);
                    }
                }
                catch (Exception ex)
                {
                    PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, name);
                }
            }
        }

        #endregion
    }
}
