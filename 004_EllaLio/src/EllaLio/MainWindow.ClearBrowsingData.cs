/*
 * Opens web pages in a browser, opens per-browser clearing dialogs, and clears cookies on a timer.
 * LaunchBrowserToURL picks an executable from the registry or from running processes, and the link
 * buttons share it. ClearCookiesScheduled reads whether scheduling is enabled and the interval in
 * hours, wires ClearCookies to dTClearCookieSchedule and updates the status indicators. On each
 * tick, ClearCookies clears every browser whose schedule flag is "true" and whose executable is
 * not running, writes the time to config and raises a counter in the registry. DeleteFolderAndFile
 * and ClearFolder do the deleting and remove files but keep folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using GalveVel;
using Ekc;
using Priroto.ModelHelper;
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Windows.Threading;
using System.ServiceProcess;
using System.Management;
using System.IO.Pipes;
using GalveVel.ModelHelper;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Interop;
using System.Windows.Input;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Browser Buttons
        /// <summary>
        /// Tries launchers in a fixed order and stops at the first one that starts: the registered
        /// http open command, then a running iexplore, firefox or chrome process, then the App
        /// Paths entries under HKLM. The launched flag stops later steps from opening a second
        /// window. If nothing matches, the method returns with no message to the user, and any
        /// exception is only logged.
        /// </summary>
        private void LaunchBrowserToURL(string launchURL)
        {
            try
            {
                bool launched = false;

                // find default browser...
                Microsoft.Win32.RegistryKey HttpOpen = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                string DefaultBrowserKeyLocation = null;
                // The default value of this key is the command line used for http links. A missing
                // key leaves the location null and skips this first launcher.
                if (HttpOpen != null)
                {
                    DefaultBrowserKeyLocation = (string)HttpOpen.GetValue(null);
                    HttpOpen.Close();
                }
                // The command is split on double quotes so that a quoted executable path lands at
                // index 1. For example, "C:\B\b.exe" -- "%1" splits into an empty string,
                // C:\B\b.exe, " -- ", %1 and an empty string. An unquoted command gives a single
                // element, so this step is skipped.
                string[] split = DefaultBrowserKeyLocation != null ? DefaultBrowserKeyLocation.Split('"') : new string[0];
                if (DefaultBrowserKeyLocation != null && split.Length > 1)
                {
                    // The URL is passed as the whole argument list, so the rest of the registered
                    // command line, such as its %1 placeholder, is not used.
                    Process.Start(split[1], launchURL);
                    launched = true;
                }

                // If not found, try explorer...
                Process[] IExplorer = Process.GetProcessesByName("iexplore");
                // This step only tries browsers that are already running. GetProcessesByName
                // matches the process name without the .exe extension.
                if (IExplorer.Length > 0 && !launched)  // if we still don't know...
                {
                    Process.Start("iexplore.exe", launchURL);
                    launched = true;
                }

                // try firefox...
                Process[] Firefox = Process.GetProcessesByName("firefox");
                if (Firefox.Length > 0 && !launched)   // if we still don't know...
                {
                    Process.Start("firefox.exe", launchURL);
                    launched = true;
                }

                // try chrome...
                Process[] Chrome = Process.GetProcessesByName("chrome");
                if (Chrome.Length > 0 && !launched)   // if we still don't know...
                {
                    Process.Start("chrome.exe", launchURL);
                    launched = true;
                }

                // This is the last resort, reached when no handler was found and none of the three
                // browsers is running. It looks up the installed paths registered under App Paths.
                if (!launched)
                {
                    Microsoft.Win32.RegistryKey ChromeGlobal = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                    Microsoft.Win32.RegistryKey FFGlobal = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                    Microsoft.Win32.RegistryKey IEGlobal = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE");

                    string chromeLocation = null;
                    string FFlocation = null;
                    string IElocation = null;

                    if (ChromeGlobal != null)
                    {
                        // The default value of an App Paths key holds the full path of the
                        // executable.
                        chromeLocation = (string)ChromeGlobal.GetValue(null);
                        ChromeGlobal.Close();
                    }
                    if (FFGlobal != null)
                    {
                        FFlocation = (string)FFGlobal.GetValue(null);
                        FFGlobal.Close();
                    }
                    if (IEGlobal != null)
                    {
                        IElocation = (string)IEGlobal.GetValue(null);
                        IEGlobal.Close();
                    }

                    // The launch order here is iexplore, then chrome, then firefox, which differs
                    // from the order in which the keys are read. Only the first non-null path is
                    // used.
                    if (IElocation != null && !launched)
                    {
                        Process.Start(IElocation, launchURL);
                        launched = true;
                    }
                    if (chromeLocation != null && !launched)
                    {
                        Process.Start(chromeLocation, launchURL);
                        launched = true;
                    }
                    if (FFlocation != null && !launched)
                    {
                        Process.Start(FFlocation, launchURL);
                        launched = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
            }
        }

        /// <summary>
        /// Each link button passes a fixed URL to LaunchBrowserToURL. That method catches its own
        /// exceptions, so this outer catch only sees failures outside that call.
        /// </summary>
        private void btnDuckDuckGoPrivacy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string launchURL = "https://duckduckgo.com/privacy";
                LaunchBrowserToURL(launchURL);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
            }
        }

        /// <summary>
        /// Opens the activation page through the same fallback chain of browser launchers.
        /// </summary>
        private void btnClickToActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string launchURL = "https://www.vendor.example/secure-store/activate-now.html";
                LaunchBrowserToURL(launchURL);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnClickToActivate_Click");
            }
        }

        private void btnDigitalFingerprint_Click1(object sender, RoutedEventArgs e)
        {
            try
            {
                string launchURL = "https://www.vendor.example/what-is-a-fingerprint.html";
                LaunchBrowserToURL(launchURL);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
            }
        }

        private void btnDigitalFingerprint_Click2(object sender, RoutedEventArgs e)
        {
            try
            {
                string launchURL = "https://www.vendor.example/why-clear-history.html";
                LaunchBrowserToURL(launchURL);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnGotoSetting_Click");
            }
        }
        #endregion

        /// <summary>
        /// Shows the TrialExpired dialog modally. ShowDialog returns a nullable bool, so the body
        /// runs only on an explicit true result, not on false or null. On success it hides the
        /// button and stops the dTTrialExp timer. It calls RestoreOnActivation only when
        /// trialExpiredInitiated is set.
        /// </summary>
        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            TrialExpired TEXP = new TrialExpired(Kc, Aa);
            TEXP.Owner = this;
            var texpResult = TEXP.ShowDialog();
            if (texpResult == true)
            {
                btnActivate.Visibility = Visibility.Collapsed;
                dTTrialExp.Stop();
                if (trialExpiredInitiated)
                {
                    RestoreOnActivation();
                }
            }
        }

        #region Clear Browser Cookies Buttons

        /// <summary>
        /// Each browser button opens ClearBrowsingHistory with its own selector, 1 to 5, and
        /// ClearCookies passes the same values in its branches. ShowDialog blocks until the dialog
        /// closes. UpdateCookiesCleared then runs whatever the dialog result was.
        /// </summary>
        private void btnClearIE_Click(object sender, RoutedEventArgs e)
        {
            ClearBrowsingHistory Cbh = new ClearBrowsingHistory(1);
            Cbh.Owner = this;
            Cbh.ShowDialog();
            UpdateCookiesCleared();
        }

        private void btnClearChrome_Click(object sender, RoutedEventArgs e)
        {
            ClearBrowsingHistory Cbh = new ClearBrowsingHistory(2);
            Cbh.Owner = this;
            Cbh.ShowDialog();
            UpdateCookiesCleared();
        }

        private void btnClearFF_Click(object sender, RoutedEventArgs e)
        {
            ClearBrowsingHistory Cbh = new ClearBrowsingHistory(3);
            Cbh.Owner = this;
            Cbh.ShowDialog();
            UpdateCookiesCleared();
        }

        private void btnClearEdge_Click(object sender, RoutedEventArgs e)
        {
            ClearBrowsingHistory Cbh = new ClearBrowsingHistory(4);
            Cbh.Owner = this;
            Cbh.ShowDialog();
            UpdateCookiesCleared();
        }

        private void btnClearOpera_Click(object sender, RoutedEventArgs e)
        {
            ClearBrowsingHistory Cbh = new ClearBrowsingHistory(5);
            Cbh.Owner = this;
            Cbh.ShowDialog();
            UpdateCookiesCleared();
        }
        #endregion

        #region Start/Stop Clear Cookies Schedule

        /// <summary>
        /// Sends folders to ClearFolder and single files to File.Delete. File.Delete does not throw
        /// when the file is absent, while a missing folder makes GetFiles throw. That failure and
        /// any other are logged here rather than passed to the caller.
        /// </summary>
        public void DeleteFolderAndFile(string path, bool IsFolder)
        {
            try
            {
                if (IsFolder)
                    ClearFolder(new DirectoryInfo(path));
                else File.Delete(path);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "DeleteFolderAndFile");
            }
        }

        /// <summary>
        /// Recursively deletes every file in the tree but leaves the folders in place. A file that
        /// cannot be deleted, for example a locked one, is skipped silently so the rest are still
        /// tried. Errors from listing a folder are not caught here. They reach the handler in
        /// DeleteFolderAndFile, which ends the rest of the walk.
        /// </summary>
        private void ClearFolder(DirectoryInfo folder)
        {
            foreach (FileInfo file in folder.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                {
                }
            }

            foreach (DirectoryInfo subfolder in folder.GetDirectories())
            {
                ClearFolder(subfolder);
            }
        }

        /// <summary>
        /// Tick handler for the schedule timer. FilePaths is gathered once at the start and checked
        /// against each browser's executable name. A running browser gets a warning balloon instead
        /// of a clear, so it is tried again on the next tick. Each browser has its own try block,
        /// so a failure in one is logged and the next one still runs.
        /// </summary>
        private void ClearCookies(object sender, EventArgs e)
        {
            HashSet<string> FilePaths = ProcessFileNameFinderClass.GetAllRunningProcessFilePaths();
            string cookieFile = " ";

            //windows explorer
            try
            {
                // The setting must equal the exact string "true", so any other value, including
                // "True", leaves this browser unscheduled.
                if (configKeyHelper.GetAppValue("ScheduleClearCookiesIE") == "true")
                {
                    if (FilePaths.Contains("iexplore.exe"))
                    {
                        string message = "EllaLio cannot clear cookies while Internet Explorer is running. Cookies will be cleared at the next possible interval.";
                        // The tray icon resource is looked up again on each warning and stored in
                        // the notifyIcon field.
                        notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                        notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Warning);
                    }
                    else
                    {
                        ClearBrowsingHistory Cbh = new ClearBrowsingHistory(1);
                        Cbh.DeleteFolderAndFileIE(System.Environment.GetFolderPath(Environment.SpecialFolder.Cookies), true);

                        // With TEMP at its default ...\AppData\Local\Temp, temp is
                        // ...\AppData\Local. Its parent plus \Roaming gives
                        // ...\AppData\Roaming\Microsoft\Windows\Cookies. A TEMP in another
                        // location yields a different path.
                        string temp = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                        cookieFile = Directory.GetParent(temp).FullName + "\\Roaming\\Microsoft\\Windows\\Cookies";
                        Cbh.DeleteFolderAndFileIE(cookieFile, true);
                        // Runs the InetCpl.cpl routine through rundll32 and waits for it. Because
                        // the handler runs on the timer's dispatcher thread, the window stays
                        // unresponsive until the process exits.
                        System.Diagnostics.Process process = System.Diagnostics.Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess 2");
                        process.WaitForExit();

                        // update config.sdf
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());

                        // The counter is stored as a string under this HKCU key, which is opened
                        // writable. A missing value reads as null, which Convert.ToInt32 turns
                        // into 0, so the first clear stores "1". A stored "5" becomes "6".
                        // CookiesLastCleared is written before this step, so the timestamp is kept
                        // even if the registry step throws.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion", true);
                        int cookJacksClear = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookJacksClear >= 0)
                        {
                            cookJacksClear++;
                            key.SetValue("TotalCookieClears", cookJacksClear.ToString());
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScheduleClearCookiesIE");
            }


            //chrome
            try
            {
                if (configKeyHelper.GetAppValue("ScheduleClearCookiesCH") == "true")
                {

                    if (FilePaths.Contains("chrome.exe"))
                    {
                        string message = "EllaLio cannot clear cookies while Google Chrome is running. Cookies will be cleared at the next possible interval.";
                        notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                        notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Warning);
                    }
                    else
                    {
                        // path is the parent of TEMP, ...\AppData\Local by default, and the Chrome
                        // user data folder is addressed under it.
                        var path = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                        cookieFile = path + "\\Google\\Chrome\\User Data\\Safe Browsing Cookies-journal";
                        DeleteFolderAndFile(cookieFile, true);

                        ClearBrowsingHistory Cbh = new ClearBrowsingHistory(2);
                        // The main cookie clearing is handed to ChomeHTTPCookieClear. The journal
                        // file of the Default profile is then removed as a single file.
                        Cbh.ChomeHTTPCookieClear();

                        cookieFile = path + "\\Google\\Chrome\\User Data\\Default\\Cookies-journal";
                        DeleteFolderAndFile(cookieFile, false);


                        // update config.sdf
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());


                        RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion", true);
                        int cookJacksClear = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookJacksClear >= 0)
                        {
                            cookJacksClear++;
                            key.SetValue("TotalCookieClears", cookJacksClear.ToString());
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScheduleClearCookiesICH");
            }


            //firefox
            try
            {
                if (configKeyHelper.GetAppValue("ScheduleClearCookiesFF") == "true")
                {
                    if (FilePaths.Contains("firefox.exe"))
                    {
                        string message = "EllaLio cannot clear cookies while Mozilla Firefox is running. Cookies will be cleared at the next possible interval.";
                        notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                        notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Warning);
                    }
                    else
                    {
                        ClearBrowsingHistory Cbh = new ClearBrowsingHistory(3);

                        // The profile value is split on '/' and element 1 is used as the folder
                        // name under Mozilla\firefox\Profiles in Roaming AppData. If the value
                        // were Profiles/ab12.default, the folder would be ab12.default. A value
                        // without '/' makes index 1 throw, and the catch below logs it.
                        string profileRow1 = ffHelper.ReadFirefoxProfile();
                        string[] arrProfileRow = profileRow1.Split('/');
                        string roamingFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string MozillaFolder = System.IO.Path.Combine(roamingFolder, @"Mozilla");
                        string firefoxFolder = System.IO.Path.Combine(MozillaFolder, @"firefox");
                        string profileFolder = System.IO.Path.Combine(firefoxFolder, @"Profiles");
                        cookieFile = System.IO.Path.Combine(profileFolder, arrProfileRow[1]);
                        // The cookies.sqlite path is wrapped in a "Data Source=" connection string
                        // before it is passed to DeleteFFCookiesDB.
                        Cbh.DeleteFFCookiesDB("Data Source=" + cookieFile + "\\cookies.sqlite");

                        // update config.sdf
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());

                        RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion", true);
                        int cookJacksClear = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookJacksClear >= 0)
                        {
                            cookJacksClear++;
                            key.SetValue("TotalCookieClears", cookJacksClear.ToString());
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScheduleClearCookiesIFF");
            }


            //edge
            try
            {
                if (configKeyHelper.GetAppValue("ScheduleClearCookiesEdge") == "true")
                {

                    // When MicrosoftEdge.exe is not running, this branch empties the Cookies
                    // special folder and then three Cookies folders inside the Edge package under
                    // LocalAppData.
                    if (FilePaths.Contains("MicrosoftEdge.exe"))
                    {
                        string message = "EllaLio cannot clear cookies while Microsoft Edge is running. Cookies will be cleared at the next possible interval.";
                        notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                        notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Warning);
                    }
                    else
                    {
                        DeleteFolderAndFile(Environment.GetFolderPath(Environment.SpecialFolder.Cookies), true);

                        string localFilePath = System.Environment.GetEnvironmentVariable("LocalAppData");
                        string edgeCookiePath = localFilePath + @"\Packages\Microsoft.MicrosoftEdge_8wekyb3d8bbwe";

                        cookieFile = edgeCookiePath + @"\AC\#!001\MicrosoftEdge\Cookies";
                        DeleteFolderAndFile(cookieFile, true);

                        cookieFile = edgeCookiePath + @"\AC\#!002\MicrosoftEdge\Cookies";
                        DeleteFolderAndFile(cookieFile, true);

                        cookieFile = edgeCookiePath + @"\AC\MicrosoftEdge\Cookies";
                        DeleteFolderAndFile(cookieFile, true);

                        // update config.sdf
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());

                        RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion", true);
                        int cookJacksClear = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookJacksClear >= 0)
                        {
                            cookJacksClear++;
                            key.SetValue("TotalCookieClears", cookJacksClear.ToString());
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScheduleClearCookiesEdge");
            }


            //opera
            try
            {
                if (configKeyHelper.GetAppValue("ScheduleClearCookiesOpera") == "true")
                {
                    if (FilePaths.Contains("opera.exe"))
                    {
                        string message = "EllaLio cannot clear cookies while Opera is running. Cookies will be cleared at the next possible interval.";
                        notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                        notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Warning);
                    }
                    else
                    {
                        ClearBrowsingHistory Cbh = new ClearBrowsingHistory(5);
                        // Opera's clearing is left entirely to OperaHTTPCookieClear. This branch
                        // only adds the timestamp and the counter.
                        Cbh.OperaHTTPCookieClear();

                        // update config.sdf
                        configKeyHelper.Update("CookiesLastCleared", DateTime.Now.ToString());

                        RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion", true);
                        int cookJacksClear = Convert.ToInt32(key.GetValue("TotalCookieClears"));
                        if (cookJacksClear >= 0)
                        {
                            cookJacksClear++;
                            key.SetValue("TotalCookieClears", cookJacksClear.ToString());
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScheduleClearCookiesOpera");
            }


            // reinitialize time remaining value after clearing cookies
            try
            {
                // Runs on every tick, even when every browser branch was skipped.
                UpdateCookiesCleared();

                //Flash Cookies
                var path = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                // Deletes, as a single file, whatever path cookieFile last held from the browser
                // sections above.
                DeleteFolderAndFile(cookieFile, false);

                // SharedObjects
                cookieFile = path + "\\Google\\Chrome\\User Data\\Default\\Pepper Data\\Shockwave Flash\\WritableRoot\\#SharedObjects";
                // Shared-object folders under the Chrome profile and under Roaming AppData are
                // emptied file by file. A missing folder is logged inside DeleteFolderAndFile and
                // does not stop the next step.
                DeleteFolderAndFile(cookieFile, true);


                // clearing FlashCookies first attempt 
                cookieFile = Directory.GetParent(path).FullName + "\\Roaming\\Macromedia\\Flash Player\\#SharedObjects";
                // With a default TEMP, Directory.GetParent(path) is ...\AppData, so this path
                // resolves under ...\AppData\Roaming.
                DeleteFolderAndFile(cookieFile, true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ScheduleClearCookiesFlashCookies");
            }
        }

        /// <summary>
        /// Reads EnabledSchedCookieClearing and then either starts or stops dTClearCookieSchedule,
        /// switching the four status elements to match. Convert.ToBoolean accepts "true" in any
        /// letter case and maps null to false. Any other text throws and is only logged, leaving
        /// the timer and the indicators as they were.
        /// </summary>
        public void ClearCookiesScheduled()
        {
            try
            {
                Boolean isScheduledCookieClearingEnabled = Convert.ToBoolean(configKeyHelper.GetAppValue("EnabledSchedCookieClearing"));
                // Sets the WinForms busy cursor. This method never resets it.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
                if (isScheduledCookieClearingEnabled)
                {
                    // The interval is in whole hours: a value of "6" becomes TimeSpan(6, 0, 0),
                    // which is six hours. A non-numeric value throws before the timer is touched.
                    int interval = int.Parse(configKeyHelper.GetAppValue("ClearCookiesInterval"));

                    // Removing the handler before adding it keeps a single ClearCookies
                    // subscription when this method runs again, for example after the whitelist
                    // dialog closes. Removing a handler that was never added does nothing.
                    dTClearCookieSchedule.Tick -= new EventHandler(ClearCookies);
                    dTClearCookieSchedule.Tick += new EventHandler(ClearCookies);
                    dTClearCookieSchedule.Interval = new TimeSpan(interval, 0, 0);
                    // The first tick comes one interval after the timer starts, not at once.
                    dTClearCookieSchedule.Start();

                    SCCRunning.Visibility = Visibility.Visible;
                    SCCNotset.Visibility = Visibility.Hidden;
                    SCCRunGreen.Visibility = Visibility.Visible;
                    SCCRunRed.Visibility = Visibility.Hidden;
                }
                else if (!isScheduledCookieClearingEnabled)
                {
                    // Stopping leaves the Tick subscription in place. The remove-then-add step
                    // above reuses it if scheduling is turned on again.
                    dTClearCookieSchedule.Stop();
                    SCCRunning.Visibility = Visibility.Hidden;
                    SCCNotset.Visibility = Visibility.Visible;
                    SCCRunGreen.Visibility = Visibility.Hidden;
                    SCCRunRed.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ClearCookiesScheduled");
            }
        }

        /// <summary>
        /// Makes sure the whitelist file exists under ...\AppData\Local\Ellalio\EllaLioFiles. If
        /// the folder is missing, CreateText throws and the error is only logged.
        /// </summary>
        public void CheckCookieWhielist()
        {
            var path = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
            try
            {
                if (!File.Exists(path + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt"))
                {
                    // CreateText returns an open writer. Closing it at once leaves an empty file
                    // and releases the file handle.
                    File.CreateText(path + "\\Ellalio\\EllaLioFiles\\CookieWhitelist.txt").Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "CheckCookieWhielist");
            }
        }
        #endregion

        /// <summary>
        /// Creates the whitelist file if it is missing, then shows the whitelist dialog modally.
        /// ListView_Open runs only after the dialog has closed. A true result re-applies the
        /// schedule through ClearCookiesScheduled.
        /// </summary>
        private void btnWhitelist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckCookieWhielist();
                WhitelistSetting ws = new WhitelistSetting(this);
                ws.Owner = this;
                var whiteResult = ws.ShowDialog();
                ws.ListView_Open();
                if (whiteResult == true)
                {
                    ClearCookiesScheduled();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnWhitelist_Click");
            }
        }

    }
}
