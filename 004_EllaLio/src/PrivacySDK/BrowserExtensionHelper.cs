using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using PrivacyCore.Helper;
using Browsers = PrivacyCore.Models.Enum.Browsers;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;

namespace PrivacySDK
{
    /// <summary>
    /// Changes and restores what sites can read to fingerprint each browser, as the settings
    /// window did: the IE user agent token in the registry, the Chrome/Opera user agent and
    /// plug-in row in UA_Intercept (read by the browser extension), Firefox's FirefoxTemp.txt and
    /// plug-in DLLs, and extra fonts loaded for the session. Also checks, opens and installs the
    /// browser extensions.
    /// </summary>
    public class BrowserExtensionHelper
    {
        private const string IEUserAgentKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform";

        [DllImport("gdi32.dll", EntryPoint = "AddFontResourceW", SetLastError = true)]
        private static extern int AddFontResource([In][MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceW", SetLastError = true)]
        private static extern int RemoveFontResource([In][MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

        private readonly Random random = new Random();

        #region Obfuscate

        /// <summary>
        /// The periodic rotation: one new automatic tracking ID (also IE's user agent token and
        /// Edge's ID when they are protected) with new session fonts, and a new identity for each
        /// other browser whose protection is on (GlobalFGChanges*).
        /// </summary>
        public void ObfuscateAll()
        {
            try
            {
                var config = PrivacyCore.PrivacyCore.Instance.ConfigHelper;
                var browserHelper = PrivacyCore.PrivacyCore.Instance.BrowserHelper;
                var flags = config.GetValues(new[] { ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesEDGE, ConfigKey.GlobalFGChangesOPERA });
                Func<string, bool> on = key => flags != null && flags.TryGetValue(key, out string value) && value?.Trim().ToLower() == "true";

                string trackingId = NewTrackingId();
                InstallFonts();
                if (on(ConfigKey.GlobalFGChangesIE))
                {
                    SetIEUserAgent(trackingId);
                    RecordObfuscation(Browsers.InternetExplorer, trackingId);
                }
                if (on(ConfigKey.GlobalFGChangesEDGE))
                {
                    RecordObfuscation(Browsers.MicrosoftEdge, trackingId);
                }
                config.UpdateValueByKey(ConfigKey.TrackignDetailsAutomatic, trackingId);
                // Chrome and Opera read one UA_Intercept row: with both on they share one change.
                string chromiumUserAgent = null;
                if (on(ConfigKey.GlobalFGChangesCH))
                {
                    chromiumUserAgent = ObfuscateChromium(Browsers.GoogleChrome, IsChromeExtensionInstalled(browserHelper.GetBrowserExtensionId(Browsers.GoogleChrome)), ConfigKey.TrackignDetailsChrome, null);
                }
                if (on(ConfigKey.GlobalFGChangesFF))
                {
                    ObfuscateFirefoxFingerprint(browserHelper.GetBrowserExtensionId(Browsers.MozillaFirefox));
                }
                if (on(ConfigKey.GlobalFGChangesOPERA))
                {
                    ObfuscateChromium(Browsers.Opera, IsOperaExtensionInstalled(browserHelper.GetBrowserExtensionId(Browsers.Opera)), ConfigKey.TrackignDetailsOpera, chromiumUserAgent);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// A new automatic tracking ID as IE's user agent token, with new session fonts.
        /// </summary>
        public void ObfuscateIEFingerprint()
        {
            try
            {
                string trackingId = NewTrackingId();
                SetIEUserAgent(trackingId);
                InstallFonts();
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackignDetailsAutomatic, trackingId);
                RecordObfuscation(Browsers.InternetExplorer, trackingId);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Edge is not injected; what it shows of the system changes: the session fonts, under a
        /// new automatic tracking ID.
        /// </summary>
        public void ObfuscateEdgeFingerprint()
        {
            try
            {
                string trackingId = NewTrackingId();
                InstallFonts();
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackignDetailsAutomatic, trackingId);
                RecordObfuscation(Browsers.MicrosoftEdge, trackingId);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Once the extension is installed, Chrome's user agent and plug-in list in UA_Intercept
        /// are replaced, as ChromeHelper.StartChromeWorking does.
        /// </summary>
        public void ObfuscateChromeFingerprint(string extensionId)
        {
            try
            {
                ObfuscateChromium(Browsers.GoogleChrome, IsChromeExtensionInstalled(extensionId), ConfigKey.TrackignDetailsChrome, null);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Opera reads the same UA_Intercept row as Chrome.
        /// </summary>
        public void ObfuscateOperaFingerprint(string extensionId)
        {
            try
            {
                ObfuscateChromium(Browsers.Opera, IsOperaExtensionInstalled(extensionId), ConfigKey.TrackignDetailsOpera, null);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Once the extension is installed: 1 to 3 plug-in DLLs from FF_PluginPath are copied to
        /// Firefox's plug-in folder (the earlier ones removed) and a new user agent goes to
        /// FirefoxTemp.txt with IsUAAuto "True".
        /// </summary>
        public void ObfuscateFirefoxFingerprint(string extensionId)
        {
            try
            {
                if (IsFirefoxExtensionInstalled(extensionId))
                {
                    CopyFirefoxPlugins(random.Next(1, 4));
                    string userAgent = NewTrackingId();
                    WriteFirefoxTemp(userAgent);
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.TrackignDetailsFirefox, userAgent);
                    RecordObfuscation(Browsers.MozillaFirefox, userAgent);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        #endregion

        #region Restore

        /// <summary>
        /// Removes every token under Post Platform, so IE sends its own user agent again.
        /// </summary>
        public void IERestoreToDefault()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(IEUserAgentKey, true))
                {
                    if (key != null)
                    {
                        foreach (string name in key.GetValueNames())
                        {
                            key.DeleteValue(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Edge's fingerprint is the session fonts: they go once no other browser is protected.
        /// </summary>
        public void EdgeRestoreToDefault()
        {
            try
            {
                var flags = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValues(new[] { ConfigKey.GlobalFGChangesIE, ConfigKey.GlobalFGChangesCH, ConfigKey.GlobalFGChangesFF, ConfigKey.GlobalFGChangesOPERA });
                if (flags == null || !flags.Any(f => f.Value?.Trim().ToLower() == "true"))
                {
                    FontsRestoreToDefault();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Chrome and Opera share one UA_Intercept row: switching Chrome off restores it only when
        /// Opera is off too; the exit, which restores every browser, passes false.
        /// </summary>
        public void ChromeRestoreToDefault(bool keepWhileOperaIsOn = true)
        {
            RestoreChromiumUserAgent(ConfigKey.GlobalFGChangesOPERA, keepWhileOperaIsOn);
        }

        /// <summary>
        /// Restores the shared UA_Intercept row, when switching Opera off only if Chrome is off too.
        /// </summary>
        public void OperaRestoreToDefault(bool keepWhileChromeIsOn = true)
        {
            RestoreChromiumUserAgent(ConfigKey.GlobalFGChangesCH, keepWhileChromeIsOn);
        }

        /// <summary>
        /// FirefoxTemp.txt gets an empty user agent with IsUAAuto "True", and the plug-in DLLs
        /// copied from FF_PluginPath are deleted from Firefox's plug-in folder.
        /// </summary>
        public void FirefoxRestoreToDefault()
        {
            try
            {
                if (File.Exists(FirefoxTempPath()))
                {
                    WriteFirefoxTemp(string.Empty);
                }
                DeleteCopiedFirefoxPlugins();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Unloads the fonts named in FontList (from Fonts_Path) and empties FontList.
        /// </summary>
        public void FontsRestoreToDefault()
        {
            try
            {
                var config = PrivacyCore.PrivacyCore.Instance.ConfigHelper;
                string folder = FontFolder();
                foreach (string font in (config.GetValue("FontList") ?? string.Empty).Split(',').Where(f => f.Trim().Length > 0))
                {
                    UnloadFont(Path.Combine(folder, font.Trim()));
                }
                config.UpdateValueByKey("FontList", string.Empty);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Chrome unpacks an installed extension into a folder named by its ID under a profile's
        /// Extensions folder.
        /// </summary>
        public bool IsChromeExtensionInstalled(string extensionId)
        {
            return IsChromiumExtensionInstalled(BrowserPaths.ChromeUserData, extensionId, true);
        }

        public bool IsOperaExtensionInstalled(string extensionId)
        {
            return IsChromiumExtensionInstalled(BrowserPaths.OperaProfile, extensionId, false);
        }

        /// <summary>
        /// Installed in the default profile: as extensions\&lt;id&gt;.xpi (or an unpacked folder),
        /// or listed in extensions.json.
        /// </summary>
        public bool IsFirefoxExtensionInstalled(string extensionId)
        {
            try
            {
                string profile = BrowserPaths.FirefoxProfile();
                if (profile == null || string.IsNullOrWhiteSpace(extensionId))
                {
                    return false;
                }
                string extensions = Path.Combine(profile, "extensions");
                if (File.Exists(Path.Combine(extensions, extensionId + ".xpi")) || Directory.Exists(Path.Combine(extensions, extensionId)))
                {
                    return true;
                }
                string json = Path.Combine(profile, "extensions.json");
                return File.Exists(json) && File.ReadAllText(json).Contains("\"" + extensionId + "\"");
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Opens Chrome at the extension's store page.
        /// </summary>
        public void OpenChromeWithExtensionPage()
        {
            try
            {
                string chrome = new[]
                {
                    @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe",
                    @"C:\Program Files\Google\Chrome\Application\chrome.exe",
                    Environment.GetEnvironmentVariable("CHROME_PATH")
                }.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p) && File.Exists(p));
                if (chrome == null)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe"))
                    {
                        chrome = key?.GetValue(null) as string;
                    }
                }
                Process.Start(chrome, GalveVel.ModelHelper.Constants.ConfigKey.ChromeExtensionPath);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Opens Firefox's add-ons page, where a copied extension waits to be allowed.
        /// </summary>
        public void OpenFirefoxWithExtensionPage()
        {
            try
            {
                string firefox = File.Exists(@"C:\Program Files (x86)\Mozilla Firefox\firefox.exe") ? @"C:\Program Files (x86)\Mozilla Firefox\firefox.exe" : @"C:\Program Files\Mozilla Firefox\firefox.exe";
                Process.Start(firefox, "about:addons");
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Opens the shipped Opera extension package (EllaLio_Opera.nex), which Opera offers to
        /// install.
        /// </summary>
        public void OpenOperaWithExtensionPage()
        {
            try
            {
                Process.Start(Path.Combine(BrowserPaths.SupportFolder, "OperaExtension", "EllaLio_Opera.nex"));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Copies the extension package (a file, or every file of a folder) into the default
        /// profile's extensions folder; a single package is named &lt;extension id&gt;.xpi, the
        /// name Firefox loads it by.
        /// </summary>
        public void InstallFirefoxExtensionByCopyXPI(string xpiPath)
        {
            try
            {
                string profile = BrowserPaths.FirefoxProfile();
                if (profile == null || string.IsNullOrWhiteSpace(xpiPath))
                {
                    return;
                }
                string extensions = Path.Combine(profile, "extensions");
                Directory.CreateDirectory(extensions);
                if (Directory.Exists(xpiPath))
                {
                    foreach (string file in Directory.GetFiles(xpiPath))
                    {
                        File.Copy(file, Path.Combine(extensions, Path.GetFileName(file)), true);
                    }
                }
                else if (File.Exists(xpiPath))
                {
                    string name = PrivacyCore.PrivacyCore.Instance.BrowserHelper.GetBrowserExtensionId(Browsers.MozillaFirefox) + ".xpi";
                    File.Copy(xpiPath, Path.Combine(extensions, name), true);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        private bool IsChromiumExtensionInstalled(string root, string extensionId, bool userData)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(extensionId) || !Directory.Exists(root))
                {
                    return false;
                }
                IEnumerable<string> profiles = userData ? Directory.GetDirectories(root) : new[] { root };
                return profiles.Any(p => Directory.Exists(Path.Combine(p, "Extensions", extensionId)));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                return false;
            }
        }

        #endregion

        #region User agent row, Firefox files, fonts

        /// <summary>
        /// IE sends the values under Post Platform with its user agent: the old ones go and the
        /// tracking ID is written as the one token (data "IEAK").
        /// </summary>
        private static void SetIEUserAgent(string token)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(IEUserAgentKey))
            {
                foreach (string name in key.GetValueNames())
                {
                    key.DeleteValue(name);
                }
                key.SetValue(token, "IEAK");
            }
        }

        /// <summary>
        /// Adds the new tracking ID to the obfuscation history (the Reports tab's fingerprint
        /// changes); TrackingHelper.UpdateLastTrackerCount later books its blocked trackers.
        /// </summary>
        private static void RecordObfuscation(Browsers browser, string trackingId)
        {
            try
            {
                using (var connection = new SqlCeConnection(GalveVel.ModelHelper.Helper.GetConnectionString()))
                using (var command = new SqlCeCommand("INSERT INTO [ObfuscationHistory] ([Browser], [TrackingID], [TrackerCount], [Epoch]) VALUES (@browser, @trackingId, 0, @epoch)", connection))
                {
                    command.Parameters.AddWithValue("@browser", browser.String());
                    command.Parameters.AddWithValue("@trackingId", trackingId);
                    command.Parameters.AddWithValue("@epoch", DateTime.Now.LocalToEpochNoNull());
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Eight random letters or digits, a dash and the current minute, e.g. "aB3dE9xZ-42".
        /// </summary>
        private string NewTrackingId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, 8).Select(i => chars[random.Next(chars.Length)]).ToArray()) + "-" + DateTime.Now.Minute;
        }

        /// <summary>
        /// For a Chromium browser whose extension is installed: a new user agent in UA_Intercept
        /// (or userAgent, already written there), stored as its tracking ID and in the history.
        /// Returns the user agent; null when the extension is missing and nothing changed.
        /// </summary>
        private string ObfuscateChromium(Browsers browser, bool extensionInstalled, string trackingIdKey, string userAgent)
        {
            if (!extensionInstalled)
            {
                return null;
            }
            userAgent = userAgent ?? InjectChromiumUserAgent();
            PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(trackingIdKey, userAgent);
            RecordObfuscation(browser, userAgent);
            return userAgent;
        }

        /// <summary>
        /// New user agent (IsManualUA false), then 1 to 3 distinct plug-in numbers out of 1-9 with
        /// IsRestore and IsManual cleared; returns the user agent.
        /// </summary>
        private string InjectChromiumUserAgent()
        {
            var uaHelper = new MiroTra.UA_InterceptHelper();
            string userAgent = NewTrackingId();
            string plugins = string.Join(" ,", Enumerable.Range(1, 9).OrderBy(i => random.Next()).Take(random.Next(1, 4)));
            uaHelper.Insert(userAgent, plugins, false, false, false);
            return userAgent;
        }

        /// <summary>
        /// The default: no user agent and IsRestore true; plug-ins and manual flags stay. With
        /// keepWhileOtherIsOn, left as it is while the other browser reading the row (its
        /// GlobalFGChanges key given) is on.
        /// </summary>
        private void RestoreChromiumUserAgent(string otherBrowserKey, bool keepWhileOtherIsOn)
        {
            try
            {
                if (keepWhileOtherIsOn && PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue(otherBrowserKey)?.Trim().ToLower() == "true")
                {
                    return;
                }
                var uaHelper = new MiroTra.UA_InterceptHelper();
                var row = uaHelper.SelectData();
                uaHelper.Insert(string.Empty, row.Plugins, true, row.IsManual, row.IsManualUA);
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// &lt;parent of TEMP&gt;\Ellalio\EllaLioFiles\FirefoxTemp.txt, which the Firefox
        /// extension reads.
        /// </summary>
        private static string FirefoxTempPath()
        {
            return Path.Combine(BrowserPaths.LocalAppData, "Ellalio", "EllaLioFiles", "FirefoxTemp.txt");
        }

        private static void WriteFirefoxTemp(string userAgent)
        {
            string path = FirefoxTempPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(new MiroTra.FirefoxSupportFile { UA = userAgent, IsUAAuto = "True" }));
        }

        private static string FirefoxPluginFolder()
        {
            return Path.Combine(BrowserPaths.RoamingAppData, "Mozilla", "Plugins");
        }

        private static List<string> SourcePlugins()
        {
            string source = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue("FF_PluginPath");
            if (string.IsNullOrWhiteSpace(source) || !Directory.Exists(source))
            {
                return new List<string>();
            }
            return Directory.GetFiles(source, "*.dll", SearchOption.AllDirectories).ToList();
        }

        private void CopyFirefoxPlugins(int count)
        {
            List<string> sources = SourcePlugins();
            if (sources.Count == 0)
            {
                return;
            }
            DeleteCopiedFirefoxPlugins();
            string target = FirefoxPluginFolder();
            Directory.CreateDirectory(target);
            foreach (string dll in sources.OrderBy(s => random.Next()).Take(count))
            {
                File.Copy(dll, Path.Combine(target, Path.GetFileName(dll)), true);
            }
        }

        /// <summary>
        /// Deletes from Firefox's plug-in folder only the DLLs named like one shipped in
        /// FF_PluginPath.
        /// </summary>
        private static void DeleteCopiedFirefoxPlugins()
        {
            string target = FirefoxPluginFolder();
            if (!Directory.Exists(target))
            {
                return;
            }
            var shipped = new HashSet<string>(SourcePlugins().Select(Path.GetFileName), StringComparer.OrdinalIgnoreCase);
            foreach (string dll in Directory.GetFiles(target, "*.dll", SearchOption.AllDirectories).Where(d => shipped.Contains(Path.GetFileName(d))))
            {
                File.Delete(dll);
            }
        }

        private static string FontFolder()
        {
            string source = PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue("Fonts_Path");
            return string.IsNullOrWhiteSpace(source) ? string.Empty : new Uri(source).LocalPath;
        }

        /// <summary>
        /// Replaces the session fonts: the ones in FontList are unloaded, 1 to 5 other .ttf files
        /// of Fonts_Path are loaded (gdi32), and FontList names those that loaded.
        /// </summary>
        private void InstallFonts()
        {
            try
            {
                string folder = FontFolder();
                if (folder.Length == 0 || !Directory.Exists(folder))
                {
                    return;
                }
                FontsRestoreToDefault();
                var loaded = new List<string>();
                foreach (string font in Directory.GetFiles(folder, "*.ttf").OrderBy(f => random.Next()).Take(random.Next(1, 6)))
                {
                    try
                    {
                        if (AddFontResource(font) != 0)
                        {
                            loaded.Add(Path.GetFileName(font));
                        }
                    }
                    catch (Exception ex)
                    {
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, font);
                    }
                }
                PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey("FontList", string.Join(",", loaded));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        private static void UnloadFont(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    RemoveFontResource(path);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, path);
            }
        }

        #endregion
    }
}
