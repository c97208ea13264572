/*
 * Runs the main window's timed background work and its teardown, and every handler catches and
 * logs its own exceptions through Helper.WriteLogEntries. Dispatcher timers drive the connecting
 * animation, randomly spaced user-agent changes, tracking notifications, a watchdog that
 * relaunches the filter executable, and periodic font swaps. The set of installed fonts lives in
 * the comma-separated FontList setting, which the font methods read, append to and cut entries
 * from, while lstInstalledfonts mirrors it through BindFonts. Closing the window only hides it;
 * CloseEllaLio does the real exit by stopping helper processes and the VPN, calling Restore to
 * undo fonts and browser changes, then shutting the application down. Cookie-age display, window
 * dragging, dialogs and launching a search in a running or registered browser are handled here
 * too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalveVel;
using GalveVel.ModelHelper;
using Microsoft.Win32;
using System.Management;
using System.Configuration;
using System.ComponentModel;
using System.Collections;
using Hardcodet.Wpf.TaskbarNotification;
using System.Data.SqlServerCe;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// On each tick, advances the status through a four-step ellipsis cycle and keeps the
        /// protection label in step: one dot, two dots, three dots, no dots, then one dot again. It
        /// also turns the activating image by 45 degrees.
        /// </summary>
        private void dTVPNConnecting_Pop(object sender, EventArgs e)
        {
            try
            {
                // Any text outside the cycle, such as the status left by an earlier state, falls
                // into the else branch and restarts at one dot.
                if (txtVPNStatus.Text == "Connecting...")
                {
                    txtVPNStatus.Text = "Connecting";
                    lblVPNProtection.Text = "Configuring VPN Protection";
                }
                else if (txtVPNStatus.Text == "Connecting..")
                {
                    txtVPNStatus.Text = "Connecting...";
                    lblVPNProtection.Text = "Configuring VPN Protection...";
                }
                else if (txtVPNStatus.Text == "Connecting.")
                {
                    txtVPNStatus.Text = "Connecting..";
                    lblVPNProtection.Text = "Configuring VPN Protection..";
                }
                else
                {
                    txtVPNStatus.Text = "Connecting.";
                    lblVPNProtection.Text = "Configuring VPN Protection.";
                }

                // Applies the stored angle before incrementing it, so the first tick shows the
                // starting value and the increment takes effect on the next tick.
                imgVPNActivating.RenderTransform.SetCurrentValue(RotateTransform.AngleProperty, imgVpnActivatingRotation);

                imgVpnActivatingRotation = imgVpnActivatingRotation + 45;

                // Keeps the angle in the range 0 to 315. For example, 315 + 45 = 360 wraps to 0,
                // so eight ticks make one full turn.
                if (imgVpnActivatingRotation >= 360)
                {
                    imgVpnActivatingRotation = imgVpnActivatingRotation - 360;
                }

            }
            catch (Exception ioe) { Helper.WriteLogEntries(ioe, "dTVPNConnecting_Pop"); }
        }
    

        /// <summary>
        /// Starts dTSettings with a minute interval taken from SetRandomTimer. The tick handler
        /// draws a new value on every run, so the gap between user-agent changes varies.
        /// </summary>
        public void StratTrackingTimer(int Interval)
        {
            try
            {
                // Each call adds one more subscription, so a second call would make every tick run
                // dTSettings_Tick twice.
                dTSettings.Tick += new EventHandler(dTSettings_Tick);
                dTSettings.Interval = TimeSpan.FromMinutes(SetRandomTimer());
                dTSettings.Start();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "StratTrackingTimer"); }
        }

        public void StratNetFilterFTimer(int IntervalMin, int IntervalSec)
        {
            try
            {
                dTSettingsNF.Tick += new EventHandler(dTSettingsNF_Write);
                // TimeSpan normalizes seconds past 59. For example, (0, 1, 90) is a 2 minute 30
                // second interval.
                dTSettingsNF.Interval = new TimeSpan(0, IntervalMin, IntervalSec);
                dTSettingsNF.Start();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "StratNetFilterFTimer"); }
        }

        /// <summary>
        /// Tick handler for dTSettingsNF that only forwards to Write_Notify and logs failures under
        /// its own name.
        /// </summary>
        private void dTSettingsNF_Write(object sender, EventArgs e) 
        {
            try
            {
                Write_Notify();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "dTSettingsNF_Write"); }
        }
        
        /// <summary>
        /// Starts a ten-minute watchdog whose tick relaunches the filter executable when the
        /// feature is enabled and no instance is running.
        /// </summary>
        public void StartNetfilterCheck()
        {
            try
            {
                dTCheckNetfilter.Tick += new EventHandler(dTCheckNetfilter_Write);
                dTCheckNetfilter.Interval = new TimeSpan(0,10,0);
                dTCheckNetfilter.Start();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "StartNetfilterCheck"); }
        }
        private void dTCheckNetfilter_Write(object sender, EventArgs e)
        {
            try
            {
                // The switch is read on every tick, so toggling the setting takes effect at the
                // next check without restarting the timer. Text other than true or false makes
                // Convert.ToBoolean throw, and the catch logs it.
                bool GlobalFGChangesNetFilter = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesNetFilter"));

                if (GlobalFGChangesNetFilter)
                {
                    // GetProcessesByName takes the process name without the .exe extension; an
                    // empty array means no instance is running.
                    System.Diagnostics.Process[] runningprocess = System.Diagnostics.Process.GetProcessesByName("EllaLioFilter");

                    if (runningprocess.Length == 0)
                    {
                        string netfilterpath = configKeyHelper.GetAppValue("NetfilterExe");
                        // Starts whatever path the NetfilterExe setting holds. An empty or missing
                        // path makes Process.Start throw, which is logged, and the next check ten
                        // minutes later tries again.
                        System.Diagnostics.Process.Start(netfilterpath);
                    }
                }

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "dTCheckNetfilter_Write"); }
        }
        /// <summary>
        /// Event of the dTSettings timer
        /// Controls the flow of control for the setting Tab e.g Auto Useragent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dTSettings_Tick(object sender, EventArgs e)
        {
            try
            {
                // Asks WPF to re-evaluate command CanExecute states, because the work below
                // changes state without the user input that would normally trigger a requery.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                // Sets the next interval before running StartAll, so the following tick uses a
                // freshly drawn random value.
                dTSettings.Interval = TimeSpan.FromMinutes(SetRandomTimer());
                StartAll();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "dTSettings_Tick"); }
        }
        /// <summary>
        /// Calls all user agent changers and their respective notifyme functions
        /// </summary>
        public void StartAll()
        {
            try
            {
                // Each flag is read fresh on every run. GlobalFGTimeInterval is parsed as well, so
                // a non-numeric value throws here and skips the whole run.
                bool GlobalFGChangesIE = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesIE"));
                bool GlobalFGChangesFF = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesFF"));
                bool GlobalFGChangesCH = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesCH"));
                int GlobalFGTimeInterval = Convert.ToInt32(configKeyHelper.GetAppValue("GlobalFGTimeInterval"));

                // A browser is changed only when it was detected (its Is...Available flag) and its
                // user setting is on.
                if (IsIEAvailable && GlobalFGChangesIE) { ieHelper.ChangeUserAgentIE(); }
                if (IsFFAvailable && GlobalFGChangesFF)
                {
                    // Firefox is changed only when its extension is installed. Otherwise the
                    // feature is switched off in three places: the local flag used by the final
                    // check, the stored setting, and the toggle of any open settings window.
                    if (ffHelper.Is_FF_Extn_Install())
                    {
                        ffHelper.AutoUpdateFF();
                    }
                    else
                    {
                        GlobalFGChangesFF = false;
                        configKeyHelper.Update("GlobalFGChangesFF", "false");
                        // Matches the exact window type, so an open settings dialog shows the
                        // switched-off toggle at once.
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == typeof(settings))
                            {
                                (window as settings).tglFF.IsChecked = false;
                            }
                        }
                        GetBrowserDetails();
                    }
                }
                if (IsCHAvailable && GlobalFGChangesCH)
                {
                    // Same rule for Chrome: without its extension, the feature is turned off
                    // locally, in configuration and in any open settings window.
                    if (Is_Chrme_Extension())
                    {
                        chromeHelper.StartChromeWorking();
                    }
                    else
                    {
                        GlobalFGChangesCH = false;
                        configKeyHelper.Update("GlobalFGChangesCH", "false");
                       foreach (Window window in Application.Current.Windows)
                       {
                           if (window.GetType() == typeof(settings))
                           {
                               (window as settings).tglCH.IsChecked = false;
                           }
                       }
                       GetBrowserDetails();
                    }
                }

                // Notifies only when at least one browser was actually processed. The local flags
                // cleared above exclude a browser that lacked its extension, so Firefox without
                // its extension, with Chrome and IE off, produces no notification.
                if (((IsCHAvailable && GlobalFGChangesCH) || (IsFFAvailable && GlobalFGChangesFF)||(IsIEAvailable && GlobalFGChangesIE)))
                {
                    // Passing true makes NotifyMe also insert an activity entry before it
                    // refreshes the tabs.
                    NotifyMe(changeMessage,true);//Added 13-09-2013 Only Display the notification for Insertion
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "StartAll"); }
        }

        /// <summary>
        /// Replaces the fonts installed last time with a new random set of .ttf files from the
        /// Fonts_Path folder. The count argument is always replaced by a random value from 1 to 5,
        /// because Random.Next excludes its upper bound, lowered to the number of .ttf files in
        /// the folder when there are fewer.
        /// </summary>
        private bool InstallFonts(int count)
        {
            IsFontInstalltionStarted = true;
            string fontsFolder = configKeyHelper.GetAppValue("Fonts_Path");
            string directoryPath = new Uri(fontsFolder).LocalPath;
            List<string> fileList = new List<string>();
            var fonts_Inst_App = "";
            // Caps the random count at the number of .ttf files so the loop below can find enough
            // distinct names. A draw of 4 with only 2 files gives 2, and an empty folder gives 0,
            // so nothing is picked.
            count=GenearateRandomNbr(1,6);
            count = Math.Min(count, Directory.GetFiles(directoryPath, "*.ttf").Length);


            // Draws random files until count distinct names are collected. A repeated name hits
            // continue without decrementing, so the loop simply draws again.
            while (count > 0)
            {
                var fileName = getrandomfileFont(directoryPath);
                // Compares bare file names, not full paths, against the names already picked.
                if (!fileList.Contains(System.IO.Path.GetFileName(fileName)))
                {
                    fileList.Add(System.IO.Path.GetFileName(fileName));

                    // Builds a comma-joined string of the picks, such as a.ttf,b.ttf.
                    // AddFontsSettingsTab builds its own list from fileList.
                    if (fonts_Inst_App != "")
                    {
                        fonts_Inst_App = fonts_Inst_App + "," + System.IO.Path.GetFileName(fileName);
                    }
                    else
                    {
                        fonts_Inst_App = System.IO.Path.GetFileName(fileName);
                    }
                }
                else
                {
                    continue;
                }
                count--;
            }



            // Before the new picks are added, unloads every font listed in lstInstalledfonts,
            // which mirrors FontList from the previous round.
            if (lstInstalledfonts.Items.Count > 0)
            {
                foreach (var item in lstInstalledfonts.Items)
                {
                    try
                    {
                        if (lstInstalledfonts.Items.Count > 0)
                        {
                            // Pauses 120 ms before each removal on the calling thread, so removing
                            // five fonts blocks for about 0.6 s.
                            Thread.Sleep(120);
                            var fontPath = System.IO.Path.Combine(directoryPath, item.ToString());
                            if (File.Exists(fontPath))
                            {
                                // RemoveFontResource returns nonzero on success. Once the file
                                // exists, the entry is dropped from FontList in every branch,
                                // success or failure, so the setting keeps no font this pass tried
                                // to unload.
                                result = Priroto.ModelHelper.FontHelper.RemoveFontResource(fontPath);
                                if (result != 0)
                                {
                                    RemoveFromAppConfig(item.ToString());
                                }
                                else
                                {
                                    int errorCode = Marshal.GetLastWin32Error();
                                    if (errorCode != 0)
                                    {
                                        RemoveFromAppConfig(item.ToString());
                                    }
                                    else
                                        RemoveFromAppConfig(item.ToString());
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while handling one item is logged, and the entry is still
                        // dropped from FontList; the loop then continues with the next item.
                        Helper.WriteLogEntries(ex, "InstallFonts");
                        RemoveFromAppConfig(item.ToString());
                    }
                }
            }

            try
            {
                // Loads the new picks and records them. A failure here is logged and does not
                // change the return value.
                AddFontsSettingsTab(directoryPath, fileList);
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "InstallFonts"); }
            // The result is true on every path that reaches the end.
            return true;
        }

        /// <summary>
        /// Calls AddFontResource for each chosen file and collects only those that returned nonzero
        /// (loaded). It then appends them to FontList and rebinds the list box from the setting.
        /// </summary>
        public void AddFontsSettingsTab(string directoryPath, List<string> FileNames)
        {
            try
            {
            var fonts_Inst_App = "";

            foreach (string fontName in FileNames)
            {
                string fontPath = System.IO.Path.Combine(directoryPath, fontName);
                result = Priroto.ModelHelper.FontHelper.AddFontResource(fontPath);
                if (result != 0)
                {
                    if (fonts_Inst_App != "")
                    {
                        fonts_Inst_App = fonts_Inst_App + "," + fontName;
                    }
                    else
                    {
                        fonts_Inst_App = fontName;
                    }

                }
            }
            // With no font loaded, an empty string is appended. FontList "a.ttf" then becomes
            // "a.ttf,", and BindFonts skips the empty piece.
            WriteToAppConfig(fonts_Inst_App);
            BindFonts();
          }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "AddFontsSettingsTab"); }
        }
        /// <summary>
        /// Random.Next returns a value from Min up to, but not including, Max. If Min is greater
        /// than Max, Next throws and the catch returns 1.
        /// </summary>
        public int GenearateRandomNbr(int Min, int Max)
        {
            try
            {
                Random randomNumber = new Random();
                int fonts_Count = randomNumber.Next(Min, Max);
                return fonts_Count;
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "GenearateRandomNbr"); return 1; }
        }


        /// <summary>
        /// Lists the folder's .ttf files on every call and returns the full path of one chosen
        /// uniformly at random.
        /// </summary>
        private string getrandomfileFont(string path)
        {
            try
            {
                ArrayList fileNames = new ArrayList();

                System.IO.DirectoryInfo ParentDir = new System.IO.DirectoryInfo(path);
                System.IO.FileInfo[] FilesInDir = ParentDir.GetFiles("*.ttf");
                foreach (System.IO.FileInfo file in FilesInDir)
                {
                    fileNames.Add(file.FullName);
                }
                Random random = new Random();
                // With no files, Next(0, 0) returns 0 and the index throws, so the catch logs it
                // and returns an empty string.
                int randomNumber = random.Next(0, fileNames.Count);
                return fileNames[randomNumber].ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "getrandomfileFont");
                return "";
            }
        }

        /// <summary>
        /// Removes the installed fonts and clears the fonts list
        /// </summary>
        public void RestoreFonts()
        {
            // Uses the same unload pass as InstallFonts, but with only an outer catch. An
            // exception on any item ends the loop, and the list box is then not cleared.
            try
            {
                var fontsFolder = configKeyHelper.GetAppValue("Fonts_Path");
                string directoryPath = new Uri(fontsFolder).LocalPath;


                if (lstInstalledfonts.Items.Count > 0)
                {
                    foreach (var item in lstInstalledfonts.Items)
                    {


                        // The 120 ms pause runs before each item, including items whose file no
                        // longer exists.
                        Thread.Sleep(120);
                        var fontPath = System.IO.Path.Combine(directoryPath, item.ToString());
                        if (File.Exists(fontPath))
                        {

                            result = RemoveFontResource(fontPath);
                            if (result != 0)
                            {
                                RemoveFromAppConfig(item.ToString());
                            }
                            else
                            {
                                int errorCode = Marshal.GetLastWin32Error();
                                if (errorCode != 0)
                                {
                                    RemoveFromAppConfig(item.ToString());
                                }
                                else
                                    RemoveFromAppConfig(item.ToString());
                            }
                        }
                    }

                }
                // Clears the list only after the foreach, because changing Items while enumerating
                // them would invalidate the enumerator.
                lstInstalledfonts.Items.Clear();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnRestoreFFFonts_Click");
            }
        }


        /// <summary>
        /// Cuts a single entry out of the comma-separated FontList setting, located with a plain
        /// substring search.
        /// </summary>
        public void RemoveFromAppConfig(string fontName)
        {
            try
            {
                string fonts = configKeyHelper.GetAppValue("FontList");
                // IndexOf matches substrings, so the first place fontName appears anywhere in the
                // list is the one removed.
                var indexOfFont = fonts.IndexOf(fontName);
                var indexOfNextFont = fonts.IndexOf(',', indexOfFont + 1);
                string fontList = string.Empty;

                // The earlier IndexOf with a start of indexOfFont + 1 is still valid when the name
                // is absent, because -1 + 1 starts the search at 0.
                if (indexOfFont < 0) return;

                // For "a.ttf,b.ttf,c.ttf": removing a.ttf cuts "a.ttf," and gives "b.ttf,c.ttf";
                // removing b.ttf cuts "b.ttf," and gives "a.ttf,c.ttf". Removing c.ttf finds no
                // later comma, so the text is truncated from the comma before it, giving
                // "a.ttf,b.ttf". A list with no comma holds only this entry and becomes empty.
                if (fonts.Contains(","))
                {
                    if (indexOfNextFont < 0)
                        fontList = fonts.Remove(indexOfFont > 0 ? indexOfFont - 1 : indexOfFont);
                    else
                        fontList = fonts.Remove(indexOfFont, (indexOfNextFont + 1) - indexOfFont);
                }
                else
                    fontList = "";

                configKeyHelper.Update("FontList", fontList);
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "RemoveFromAppConfig"); }
        }


        /// <summary>
        /// Binding for fonts tab
        /// </summary>
        public void BindFonts()
        {
            try
            {
                
                // Clears first so repeated calls do not duplicate rows. The list is then rebuilt
                // entirely from FontList.
                lstInstalledfonts.Items.Clear();
                var arrfonts = ReadFromAppConfig();
                if (arrfonts != null)
                { 
                for (int i = 0; i < arrfonts.Count(); i++)
                {
                    // Skips the empty pieces that doubled or trailing commas leave after Split.
                    if(!string.IsNullOrEmpty(arrfonts[i]))
                    lstInstalledfonts.Items.Add(System.IO.Path.GetFileName(arrfonts[i]));
                }
              }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "BindFonts"); }
        }

        /// <summary>
        /// Writes to localsettings
        /// fontName : A comma separated list of fonts to be added to localsettings
        /// </summary>
        /// <param name="fontName"></param>
        public void WriteToAppConfig(string fontName)
        {
            try
            {
                // Appends and never replaces. FontList "a.ttf" plus "b.ttf,c.ttf" becomes
                // "a.ttf,b.ttf,c.ttf".
                string fonts = configKeyHelper.GetAppValue("FontList");
                if (fonts != "")
                    configKeyHelper.Update("FontList", fonts + "," + fontName);
                else
                    configKeyHelper.Update("FontList", fontName);
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "WriteToAppConfig"); }
        }
        /// <summary>
        /// Collection of FireFox Font To be displayed on fonts tab
        /// </summary>
        /// <returns></returns>
        public string[] ReadFromAppConfig()
        {
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                string fonts = configKeyHelper.GetAppValue("FontList");

                string[] contents = null;

                // A missing or empty FontList yields null rather than an empty array, and the
                // callers check for null.
                if (!string.IsNullOrEmpty(fonts))
                    contents = fonts.Split(',');
                return contents;
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "ReadFromAppConfig"); return null; }
        }


        /// <summary>
        /// a. Start Timer & Call FF Font Changer
        /// </summary>    
        public void AutoInstallFonts(int Interval)
        {

            try
            {
                // Every 25 minutes the handler swaps the installed font set through InstallFonts.
                // As with the other starters, each call adds one more subscription.
                dTSettingsFont.Tick += new EventHandler(dTSettingsFont_Tick_FFFonts);
                dTSettingsFont.Interval = new TimeSpan(0, 25, 0);
                dTSettingsFont.Start();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "AutoInstallFonts"); }
        }

        /// <summary>
        /// b. Callback of Timer 
        /// Change FF Fonts at specific intervals.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dTSettingsFont_Tick_FFFonts(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();

                InstallFonts(5);

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "dTSettingsFont_Tick_FFFonts"); }
        }


     


        public void Write_Notify()
        {
            try
            {
                // GetTrackingCount runs before the flag check below. The tracking list is re-read
                // only while its tab is selected, so hidden tabs are not reloaded.
                GetTrackingCount();
                if (tbTrackingAttempts.IsSelected)
                    ReadTrackingEntries();

                // A balloon is shown only when IsTrackingvaluechanged is set, and the message text
                // comes from the PotentialTrackingAttemptDetected app setting.
                if (IsTrackingvaluechanged)
                {
                    string message = Convert.ToString(ConfigurationManager.AppSettings["PotentialTrackingAttemptDetected"]);
                    NotifyMeForTracking(message);
                }

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "Write_Notify"); }
        }

        public void NotifyMe(string message,bool Ischanged)
        {
            try
            {
                bool IsFingerprintNotify = Convert.ToBoolean(configKeyHelper.GetAppValue("IsFingerprintNotify"));
                // When Ischanged is true, inserts an entry stamped with the current time before
                // the tabs are refreshed, so a refreshed tab already contains it.
                if (Ischanged) ellaLioEntriesHelper.Insert(DateTime.Now, "", "");//Added 13-09-2013 if a setting settings are rflecting string.empty for for timing fields.

                if (tbFingerPrintRec.IsSelected)
                ReadFingerprintEntries();

                if (tbAllActivity.IsSelected)
                    ReadAllActivity(); //Added 14-04-2014 To read the all activity list 

                // Only the balloon depends on IsFingerprintNotify; the entry insert and tab
                // refresh happen either way.
                if (IsFingerprintNotify)
                {
                    // Looks up the tray icon from the window's resources on every notification.
                    notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                    notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Info);
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "NotifyMe"); }
        }

        public void NotifyMeForTracking(string message)
        {
            try
            {
                // Unlike NotifyMe, inserts no entry here. It refreshes the all-activity tab when
                // that tab is selected and shows the balloon when IsTrackingNotify is on.
                bool IsTrackingNotify = Convert.ToBoolean(configKeyHelper.GetAppValue("IsTrackingNotify"));
                if (tbAllActivity.IsSelected)
                    ReadAllActivity(); //Added 14-04-2014 To read the all activity list 
                if (IsTrackingNotify)
                {
                    notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                    notifyIcon.ShowBalloonTip("EllaLio", message, BalloonIcon.Info);
                }

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "NotifyMeForTracking"); }
        }

        /// <summary>
        /// Closing is cancelled so the window only hides to the tray. The real exit goes through
        /// CloseEllaLio, which calls Application.Shutdown.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;
                // Sets WindowState to Minimized before hiding, so the window keeps that state
                // until code changes it.
                WindowState = WindowState.Minimized;
                this.Hide();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "Window_Closing"); }
        }

        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Every path clears all three list views before reloading, so rows from another
                // sub-tab never remain. Leaving the tracking tab clears them without reloading.
                if (tabTrackingActivity.IsSelected)
                {
                    if (tbAllActivity.IsSelected)
                    {
                        listViewFG.Items.Clear();
                        listViewEllaLio.Items.Clear();
                        listViewAllAtivity.Items.Clear();
                        ReadAllActivity();
                    }
                    if (tbTrackingAttempts.IsSelected)
                    {
                        listViewFG.Items.Clear();
                        listViewEllaLio.Items.Clear();
                        listViewAllAtivity.Items.Clear();
                        ReadTrackingEntries();
                    }

                    if (tbFingerPrintRec.IsSelected)
                    {
                        listViewFG.Items.Clear();
                        listViewEllaLio.Items.Clear();
                        listViewAllAtivity.Items.Clear();
                        ReadFingerprintEntries();
                    }
                }
                else
                {
                    listViewFG.Items.Clear();
                    listViewEllaLio.Items.Clear();
                    listViewAllAtivity.Items.Clear();
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "TabControl_SelectionChanged"); }
        }

        public void StopEleckey()
        {
            try
            {
                System.Diagnostics.Process[] myprocesses = System.Diagnostics.Process.GetProcessesByName("Ekag20nt");
                foreach (System.Diagnostics.Process myprocess in myprocesses)
                {
                    // Kills every process with that name. If one has already exited, Kill throws,
                    // which ends the loop and is logged.
                    myprocess.Kill();
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "StopEleckey"); }
        
        }
        
        public void StopUpdateShield()
        {
            try
            {
                System.Diagnostics.Process[] myprocesses = System.Diagnostics.Process.GetProcessesByName("UpdShld10");
                foreach (System.Diagnostics.Process myprocess in myprocesses)
                {
                    myprocess.Kill();
                    // Writes a marker entry to the log through the exception logger for each
                    // process killed.
                    Helper.WriteLogEntries(new Exception(), "UpdShld kill");
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "StopUpdateShield"); }
        
        }


        /// <summary>
        /// Restore Methods
        /// 1. Remove installed fonts
        /// 2. Stop Timers
        /// 3. Restore IE, Chrome and FireFox user agents
        /// </summary>
        public void RestoreTrialEnd()
        {
            try
            {
                // The local ConfigKeyHelper shadows the field for the folder lookup below;
                // RemoveFromAppConfig still uses the field.
                Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
                // Stops the font timer first, so no later tick installs a new set after this
                // cleanup.
                dTSettingsFont.Stop();  

                ///////Font DELETE
                string fontsFolder = configKeyHelper.GetAppValue("Fonts_Path");
                string[] contents = ReadFromAppConfig();
                if (contents != null)
                {

                    {
                        List<string> arrlistFonts = new List<string>();
                        arrlistFonts = contents.ToList();
                        if (arrlistFonts.Count > 0)
                        {

                            foreach (string items in arrlistFonts)
                            {
                                Thread.Sleep(120);
                                var fontPath = System.IO.Path.Combine(fontsFolder, items.ToString());
                                if (File.Exists(fontPath))
                                {

                                    result = RemoveFontResource(fontPath);
                                    // Here an entry leaves FontList only when unloading succeeds.
                                    // A failed unload or a missing file keeps it listed, so a
                                    // later restore can try it again.
                                    if (result != 0)
                                    {
                                        RemoveFromAppConfig(items.ToString());
                                    }
                                }
                            }

                        }
                    }
                }

                // After the fonts, stops the remaining timers and asks each browser helper to put
                // its defaults back.
                dTSettings.Stop();
                StopNFTimer();
                ieHelper.deleteAllUseragentsForIE();
                chromeHelper.RestoreDefautlCh();
                ffHelper.RestoreDefaultFF();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "RestoreTrialEnd"); }
        }
 
        /// <summary>
        /// Restore Methods
        /// 1. Remove installed fonts
        /// 2. Stop Timers
        /// 3. Restore IE, Chrome and FireFox user agents
        /// 4. Stop the key and update services
        /// </summary>
        public void Restore()
        {
            try
            {
                // Runs the same sequence as RestoreTrialEnd and then also stops the two helper
                // processes.
                Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
                dTSettingsFont.Stop();

                ///////Font DELETE
                string fontsFolder = configKeyHelper.GetAppValue("Fonts_Path");
                string[] contents = ReadFromAppConfig();
                if (contents != null)
                {

                    {
                        List<string> arrlistFonts = new List<string>();
                        arrlistFonts = contents.ToList();
                        if (arrlistFonts.Count > 0)
                        {

                            foreach (string items in arrlistFonts)
                            {
                                Thread.Sleep(120);
                                var fontPath = System.IO.Path.Combine(fontsFolder, items.ToString());
                                if (File.Exists(fontPath))
                                {

                                    result = RemoveFontResource(fontPath);
                                    if (result != 0)
                                    {
                                        RemoveFromAppConfig(items.ToString());

                                    }

                                }
                            }

                        }
                    }
                }

                dTSettings.Stop();
                StopNFTimer();
                ieHelper.deleteAllUseragentsForIE();
                chromeHelper.RestoreDefautlCh();
                ffHelper.RestoreDefaultFF();
                // Stops the two helper processes after all browser restores have been requested.
                StopEleckey();
                StopUpdateShield();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "Restore"); }
        }

        

        private void UpdateCookiesCleared()
        {
            try
            {
                string strTimeLastCleared = configKeyHelper.GetAppValue("CookiesLastCleared");
                TimeSpan duration = new TimeSpan();
                DateTime now = DateTime.Now;
                int DaysAgo = 0;
                // The setting holds either the literal "Never" or a date string that
                // Convert.ToDateTime parses using the current culture. An unparsable value throws,
                // and the text stays unchanged.
                if (strTimeLastCleared == "Never")
                {
                    txtCookiesLastCleared.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFF0015"));
                    txtCookiesLastCleared.Text = "You have never cleared cookies!";
                }

                else
                {
                    DateTime lastCleared = Convert.ToDateTime(strTimeLastCleared);
                    duration = now - lastCleared;
                    // Days counts whole elapsed days, truncated. For example, 47 hours gives 1 ("1
                    // day ago") and 23 hours gives 0 ("today").
                    DaysAgo = duration.Days;
                    if (DaysAgo == 1)
                        txtCookiesLastCleared.Text = "Last cleared " + DaysAgo.ToString() + " day ago";
                    else if (DaysAgo == 0)
                        txtCookiesLastCleared.Text = "Last cleared today" ;
                    else
                        txtCookiesLastCleared.Text = "Last cleared " + DaysAgo.ToString() + " days ago";

                    // The brush follows the exact duration, not DaysAgo: under 72 hours, under 168
                    // hours (7 days), or older, which uses the same brush as the never-cleared
                    // case. For example, 80 hours reads "3 days ago" with the middle brush.
                    if (duration < TimeSpan.FromHours(72))
                        txtCookiesLastCleared.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF05AB0D"));
                    else if (duration < TimeSpan.FromHours(168))
                        txtCookiesLastCleared.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFDF200"));
                    else
                        txtCookiesLastCleared.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFF0015"));
                }

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "UpdateCookiesCleared"); }
        }

       /// <summary>
       /// event to drag the window
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // pressed, and the catch logs it.
                this.DragMove();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "Window_MouseLeftButtonDown"); }
        }

       /// <summary>
       /// function for close app
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        private void close(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close raises Window_Closing, which cancels it, so this button only hides the
                // window to the tray.
                Close();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "close"); }
        }

        public void CloseEllaLio()
        {
           
            try
            {
                // Kc and Uc are used only when they are set.
                if (Kc != null)
                    Kc.CloseKeySrv(0);
                if (Uc != null)
                    Uc.CloseUpdateSrv();

                StopEleckey();
                StopUpdateShield();

                //deactivate shield
                vpnDeactivating = true;
                // The activation flags are set before the connecting timer stops and vpnDeactivate
                // runs.
                vpnActivating = false;
                dTVPNConnecting.Stop();
                vpnDeactivate();
                // Blocks the UI thread for three seconds before looking for the vpnctrl process.
                System.Threading.Thread.Sleep(3000);  //adding delay for shield to close  
               //also kill vpnctrl process
                System.Diagnostics.Process[] runningprocesses = System.Diagnostics.Process.GetProcessesByName("vpnctrl");
                if (runningprocesses.Length != 0)
                {
                    // Kills only the first matching vpnctrl process.
                    runningprocesses[0].Kill();
                }
                // Restore also calls StopEleckey and StopUpdateShield, so those run a second time
                // on exit.
                Restore();
                // Shutdown is requested only after Restore has undone the font and browser
                // changes.
                Application.Current.Shutdown();
                Close();

            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "CloseEllaLio"); }
        }

        public void CloseVpnCtrl()
        {
            try
            {
                // When vpnNetworkState equals 4, deactivates the VPN first and waits five seconds
                // before killing vpnctrl.
                if (vpnNetworkState == 4)
                {

                    // Dispatcher.Invoke runs the call on the window's UI thread and blocks until
                    // it finishes, so this method can be called from another thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        deactivateRestoreVPN();
                    }));
                    System.Threading.Thread.Sleep(5000);
                }

                System.Diagnostics.Process[] runningprocesses = System.Diagnostics.Process.GetProcessesByName("vpnctrl");
                if (runningprocesses.Length != 0)
                {
                    runningprocesses[0].Kill();
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "CloseVpnCtrl"); }
        }
        /// <summary>
        /// sttings button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog is modal and blocks until the settings window closes. Setting Owner
                // keeps the dialog above the main window.
                settings Settings = new settings(this);
                Settings.Owner = this;
                Settings.ShowDialog();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "btnSetting_Click"); }
        }

        /// <summary>
        /// support button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSupport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Support objSupport = new Support();
                objSupport.Owner = this;
                // Show is modeless, so every click opens another Support window.
                objSupport.Show();
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "btnSupport_Click"); }
        }

        /// <summary>
        /// search duckduck go
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string search = txtSearchQuery.Text;
                
                string parameterElement = "?q=";
                // Percent-encodes the query and then turns encoded spaces into plus signs. For
                // example, "cats & dogs" becomes "cats+%26+dogs".
                search = Uri.EscapeDataString(search).Replace("%20", "+");
                LaunchBrowserForSearch(parameterElement + search);
                txtSearchQuery.Text = "";
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "btnSearchNow_Click"); }
        }

        /// <summary>
        /// method for duckduck go search page
        /// </summary>
        /// <param name="urlParameter"></param>
        public void LaunchBrowserForSearch(string urlParameter)
        {
            try
            {
                // Tries targets in a fixed order and stops at the first one started: a running
                // iexplore, a running chrome, a running firefox, the registered http handler, then
                // iexplore, chrome and firefox from App Paths.
                bool success = false;
                string googleUrl = "https://duckduckgo.com/" + urlParameter;
                // The default value of this key is usually a quoted executable path followed by
                // arguments.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                string paramstring = null;
                if (regKey != null)
                {
                    paramstring = (string)regKey.GetValue(null);
                    regKey.Close();
                }
                // Splitting on quotes puts the path at index 1. For example, "\"C:\b\x.exe\" --
                // \"%1\"" splits into "", the path, " -- ", "%1" and "". An unquoted value yields
                // one piece and is skipped below.
                char[] delimiters = { '"' };
                // Split the string using the specified delimiters, placing the results in an array
                string[] browserPath = paramstring != null ? paramstring.Split(delimiters) : new string[0];

                //Open IE
                System.Diagnostics.Process[] pname1 = System.Diagnostics.Process.GetProcessesByName("iexplore");
                // success is set before the COM calls, so an exception in them ends the method
                // through the catch rather than falling through to the other browsers.
                if (pname1.Length > 0 && !success)
                {
                    success = true;
                    SHDocVw.ShellWindows shellWindows =
                    (SHDocVw.ShellWindows)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39")));

                    if (shellWindows.Count > 0)
                    {
                        SHDocVw.InternetExplorer ieApp = shellWindows.Item(0);
                        openNewInternetExplorerTab(ref ieApp, googleUrl);
                    }
                    else
                    {
                        var dealTab = openNewInternetExplorerInstance(googleUrl);
                    }
                }

               //Open Chrome
                System.Diagnostics.Process[] pname2 = System.Diagnostics.Process.GetProcessesByName("chrome");
                if (pname2.Length > 0 && !success)
                {
                    // Passing just the executable name relies on shell execution to resolve it to
                    // an installed path.
                    System.Diagnostics.Process.Start("chrome.exe", googleUrl);
                    success = true;
                }

                //Open FireFox
                System.Diagnostics.Process[] pname3 = System.Diagnostics.Process.GetProcessesByName("firefox");
                if (pname3.Length > 0 && !success)
                {
                    System.Diagnostics.Process.Start("firefox.exe", googleUrl);
                    success = true;
                }

                // Reached only when none of the three browsers is running; starts the registered
                // handler's path with the search URL.
                if (paramstring != null && browserPath.Length > 1 && !success)
                {
                    System.Diagnostics.Process.Start(browserPath[1], googleUrl);
                    success = true;
                }

                if (!success)
                {
                    // Last resort: reads each browser's App Paths default value. Absent keys leave
                    // their path null, and those browsers are skipped.
                    RegistryKey chromeKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe");
                    RegistryKey firefoxKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\firefox.exe");
                    RegistryKey iexploreKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\IEXPLORE.EXE");

                    string IExplorePath = null;
                    string chromePath = null;
                    string firefoxPath = null;
                    if (chromeKey != null)
                    {
                        chromePath = (string)chromeKey.GetValue(null);
                        chromeKey.Close();
                    }
                    if (firefoxKey != null)
                    {
                        firefoxPath = (string)firefoxKey.GetValue(null);
                        firefoxKey.Close();
                    }
                    if (iexploreKey != null)
                    {
                        IExplorePath = (string)iexploreKey.GetValue(null);
                        iexploreKey.Close();
                    }

                    if (IExplorePath != null && !success)
                    {
                        System.Diagnostics.Process.Start(IExplorePath, googleUrl);
                        success = true;

                    }
                    if (chromePath != null && !success)
                    {
                        System.Diagnostics.Process.Start(chromePath, googleUrl);
                        success = true;

                    }
                    if (firefoxPath != null && !success)
                    {
                        System.Diagnostics.Process.Start(firefoxPath, googleUrl);
                        success = true;

                    }
                }
            }
            catch (Exception ex) { Helper.WriteLogEntries(ex, "LaunchBrowserForSearch"); }
        }

        public static bool CheckForInternetConnection()
        {
            try
            {
                // Returns true only when a request to the fixed site opens a response stream,
                // which is disposed at once. Any exception, such as a DNS failure, timeout or HTTP
                // error, is returned as false, and the call blocks until it completes.
                using (var client = new WebClient())
                {
                    using (client.OpenRead("http://www.google.com"))
                        return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
