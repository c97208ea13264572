using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Priroto.EllaLio.Helper;
using PrivacyCore.Models;
using PrivacyCore.Models.Enum;
using BrowserKeys = GalveVel.ModelHelper.Constants.BrowserKeys;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The browsers on this machine: which are installed (from the registry), which is the
    /// default, their extension ids, whether they run, closing them, and opening a page.
    /// </summary>
    public class BrowserHelper
    {
        /// <summary>
        /// What identifies each browser: its program file, its process names and the ProgIds
        /// Windows names it by as the http handler.
        /// </summary>
        private class Known
        {
            public Browsers Browser;
            public string Exe;
            public string[] Processes;
            public string[] ProgIds;
        }

        private static readonly Known[] KnownBrowsers =
        {
            new Known { Browser = Browsers.InternetExplorer, Exe = "iexplore.exe", Processes = new[] { "iexplore" }, ProgIds = new[] { BrowserKeys.IE } },
            new Known { Browser = Browsers.GoogleChrome, Exe = "chrome.exe", Processes = new[] { "chrome" }, ProgIds = new[] { BrowserKeys.Google } },
            new Known { Browser = Browsers.MozillaFirefox, Exe = "firefox.exe", Processes = new[] { "firefox" }, ProgIds = new[] { BrowserKeys.Firefox } },
            new Known { Browser = Browsers.MicrosoftEdge, Exe = "msedge.exe", Processes = new[] { "msedge", "MicrosoftEdge" }, ProgIds = new[] { BrowserKeys.Edge, "MSEdgeHTM" } },
            new Known { Browser = Browsers.Opera, Exe = "opera.exe", Processes = new[] { "opera" }, ProgIds = new[] { BrowserKeys.Opera } }
        };

        /// <summary>
        /// The installed browsers in the order IE, Chrome, Firefox, Edge, Opera; current is the
        /// default browser among them, or null.
        /// </summary>
        public List<BrowserDetails> GetBrowsers(out BrowserDetails current)
        {
            current = null;
            List<BrowserDetails> browsers = new List<BrowserDetails>();
            try
            {
                string progId = DefaultProgId();
                foreach (Known known in KnownBrowsers)
                {
                    string path = FindProgram(known.Exe);
                    if (path == null)
                    {
                        continue;
                    }
                    BrowserDetails details = new BrowserDetails
                    {
                        Browser = known.Browser,
                        Path = path,
                        IsDefault = progId != null && known.ProgIds.Any(p => progId.StartsWith(p, StringComparison.OrdinalIgnoreCase))
                    };
                    if (details.IsDefault)
                    {
                        current = details;
                    }
                    browsers.Add(details);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "BrowserHelper => GetBrowsers");
            }
            return browsers;
        }

        /// <summary>
        /// The id of the program's extension in the browser's store; "" for a browser without
        /// one (Internet Explorer).
        /// </summary>
        public string GetBrowserExtensionId(Browsers browser)
        {
            switch (browser)
            {
                case Browsers.GoogleChrome:
                    return ConfigKey.ChromeExtensionID;
                case Browsers.MozillaFirefox:
                    return ConfigKey.FirefoxExtensionID;
                case Browsers.MicrosoftEdge:
                    return ConfigKey.EdgeExtensionID;
                case Browsers.Opera:
                    return ConfigKey.OperaExtensionID;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// True when the browser runs; path is then its program file (or its process name where
        /// the file cannot be read), else "".
        /// </summary>
        public bool IsBrowserAlreadyRunning(Browsers browser, out string path)
        {
            path = string.Empty;
            try
            {
                Known known = KnownBrowsers.First(k => k.Browser == browser);
                foreach (string name in known.Processes)
                {
                    Process[] running = Process.GetProcessesByName(name);
                    try
                    {
                        if (running.Length == 0)
                        {
                            continue;
                        }
                        path = name;
                        try
                        {
                            path = running[0].MainModule.FileName;
                        }
                        catch (Exception ex)
                        {
                            NLogHelper.Logger?.Warn(ex, "BrowserHelper => IsBrowserAlreadyRunning");
                        }
                        return true;
                    }
                    finally
                    {
                        foreach (Process process in running)
                        {
                            process.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "BrowserHelper => IsBrowserAlreadyRunning");
            }
            return false;
        }

        /// <summary>
        /// Asks every window of the browser named by a path or process name to close, and ends
        /// what is still running five seconds later.
        /// </summary>
        public void ShutdownBrowserProcess(string path)
        {
            try
            {
                string name = Path.GetFileNameWithoutExtension((path ?? string.Empty).Trim());
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    try
                    {
                        process.CloseMainWindow();
                        if (!process.WaitForExit(5000))
                        {
                            process.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        NLogHelper.Logger?.Warn(ex, "BrowserHelper => ShutdownBrowserProcess");
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "BrowserHelper => ShutdownBrowserProcess");
            }
        }

        /// <summary>
        /// The program's Firefox extension file: the one CONFIG FF_Extn_File names, else the
        /// newest .xpi under the program's folder; "" when there is none.
        /// </summary>
        public string GetFirefoxExtensionPath()
        {
            try
            {
                string configured = global::PrivacyCore.PrivacyCore.Instance.ConfigHelper.GetValue("FF_Extn_File");
                if (!string.IsNullOrWhiteSpace(configured) && File.Exists(configured))
                {
                    return configured;
                }
                return new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory)
                    .GetFiles("*.xpi", SearchOption.AllDirectories)
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .Select(f => f.FullName)
                    .FirstOrDefault() ?? string.Empty;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "BrowserHelper => GetFirefoxExtensionPath");
                return string.Empty;
            }
        }

        /// <summary>
        /// Opens a web address in the default browser. Only http and https addresses are opened,
        /// so a page cannot make the program start a local file. False when nothing was opened.
        /// </summary>
        public bool LaunchBrowserForSearch(string url)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate((url ?? string.Empty).Trim(), UriKind.Absolute, out uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    NLogHelper.Logger?.Warn("BrowserHelper => LaunchBrowserForSearch: not a web address: " + url);
                    return false;
                }
                using (Process.Start(new ProcessStartInfo(uri.AbsoluteUri) { UseShellExecute = true }))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "BrowserHelper => LaunchBrowserForSearch");
                return false;
            }
        }

        /// <summary>
        /// The ProgId of the user's http handler, or null.
        /// </summary>
        private static string DefaultProgId()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GalveVel.ModelHelper.Constants.RegistryPath.DefaultBrowserPath))
            {
                return Convert.ToString(key?.GetValue("ProgId"));
            }
        }

        /// <summary>
        /// The program file a browser registered: its App Paths entry, else the open command of
        /// its StartMenuInternet entry; null when it is not installed.
        /// </summary>
        private static string FindProgram(string exe)
        {
            foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exe))
                {
                    string path = Convert.ToString(key?.GetValue(null)).Trim('"');
                    if (path.Length > 0)
                    {
                        return path;
                    }
                }
            }
            string stem = Path.GetFileNameWithoutExtension(exe);
            foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                foreach (string clients in new[] { @"SOFTWARE\Clients\StartMenuInternet", @"SOFTWARE\WOW6432Node\Clients\StartMenuInternet" })
                {
                    using (RegistryKey key = root.OpenSubKey(clients))
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        foreach (string name in key.GetSubKeyNames())
                        {
                            using (RegistryKey command = key.OpenSubKey(name + @"\shell\open\command"))
                            {
                                string line = Convert.ToString(command?.GetValue(null));
                                string path = line.StartsWith("\"") ? line.Split('"')[1] : line.Split(' ')[0];
                                if (path.Length > 0 && path.IndexOf(stem, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    return path;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
