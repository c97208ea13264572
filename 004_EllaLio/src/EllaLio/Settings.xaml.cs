using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Configuration;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Data.SqlServerCe;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Priroto.ModelHelper;
using UA_InterceptHelper = MiroTra.UA_InterceptHelper;
using UA_Intercept = MiroTra.UA_Intercept;
using Hardcodet.Wpf.TaskbarNotification;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Documents;
using System.Security.Principal;
using System.Text.RegularExpressions;

using System.IO;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;
using System.Threading;
using GalveVel;
using GalveVel.ModelHelper;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class settings : Window
    {

        MainWindow ellaLiopage;
        System.Windows.Controls.ListView listTrakingAttempt;

        /// <summary>
        /// Declares gdi32's AddFontResource, which adds the fonts in a file to the system font
        /// table and returns how many fonts it added; zero means failure, and AddFontsSettingsTab
        /// treats any nonzero result as success.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "AddFontResource", CharSet = CharSet.Auto)]
        public static extern int AddFontResource(string lpFileName);

        /// <summary>
        /// RemoveFontResourceW undoes AddFontResource for the same file path. SetLastError = true
        /// is what lets Marshal.GetLastWin32Error return the failure code after a zero result.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceW", SetLastError = true)]
        public static extern int RemoveFontResource([In, MarshalAs(UnmanagedType.LPWStr)]string lpFileName);


        /// <summary>
        /// MainWindow handed to the constructor. It supplies the browser availability flags, the
        /// not-installed markers and the version text, and it owns the timers, the font restore and
        /// the notifications that this window triggers.
        /// </summary>
        MainWindow UniMainWindow;
            
            private System.Windows.Threading.DispatcherTimer dTSettings = new System.Windows.Threading.DispatcherTimer();
            /// <summary>
            /// Timer for the filter log check. AutoNetFilterStart sets its interval in whole
            /// minutes, and each tick runs Write_Notify.
            /// </summary>
            private System.Windows.Threading.DispatcherTimer dTSettingsNF = new System.Windows.Threading.DispatcherTimer();
        private bool isAutoTimerStarted = false;
        private bool IsFontInstalltionStarted = false;
        /// <summary>
        /// Balloon-tip icon, looked up from the "NotifyIcon" resource each time NotifyMeForTracking
        /// shows a message.
        /// </summary>
        public TaskbarIcon notifyIcon;
        /// <summary>
        /// True while this window has no active IE changes. tglIE_Checked clears it, and
        /// tglIE_Unchecked restores only when it is false. The five browser flags together gate
        /// StopFonts, while IsNFStop plays the same role for the filter toggle only.
        /// </summary>
        private bool IsIEStop = true;
        private bool IsFFStop = true;
        private bool IsCHStop = true;
        private bool IsNFStop = true;
        private bool IsOperaStop = true;
        private bool IsEdgeStop = true;
        /// <summary>
        /// Minutes read from the AutoUpdateInMin app setting in the constructor. The browser
        /// handlers store it as GlobalFGTimeInterval, and tglFF_Checked passes it to
        /// AutoFireFoInjectSettings.
        /// </summary>
        int AutoUpdateInMin = 0;
        /// <summary>
        /// Last return value of AddFontResource or RemoveFontResource; nonzero means the GDI call
        /// succeeded.
        /// </summary>
        private int result = -1;
        /// <summary>
        /// Text of the "active" field last found by Is_FireFox_ExtnEnable for the extension. It
        /// keeps its value between calls, so a later call that finds no matching add-on reuses the
        /// earlier value.
        /// </summary>
        String FireFoxExtnStatus = "";
        Priroto.ModelHelper.ConfigKeyHelper configKeyHelper = new Priroto.ModelHelper.ConfigKeyHelper();
        /// <summary>
        /// Font rotation timer. AutoInstallFonts sets its interval in minutes, and each tick calls
        /// InstallFonts.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dTSettingsFont = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Access to the stored UA_Intercept record shared by Chrome and Opera. SelectData reads
        /// the current values, and Insert writes a new set of UA, plugins, restore and manual
        /// flags.
        /// </summary>
        private UA_InterceptHelper ua_InterceptHelper = new UA_InterceptHelper();
        /// <summary>
        /// Supplies the fingerprint, activity and filter log lists that are bound to the
        /// MainWindow's list views, and the raw filter log text that Write_Notify splits.
        /// </summary>
        private EllaLioEntriesHelper ellaLioEntriesHelper = new EllaLioEntriesHelper();
        private TrackedDigitalPrint trackedDigitalPrint = new TrackedDigitalPrint();
        private bool IsStrtedWorking = false;
        private bool First_PluginWrite = true;
        private bool FireFox_File_Write = true;

        /// <summary>
        /// Builds the window from the MainWindow it is given. The interval setting is parsed,
        /// stored toggle and checkbox values are loaded, browsers the MainWindow marks as not
        /// installed get a relabelled, dimmed toggle, and the version labels are copied.
        /// UniMainWindow must be assigned before LoadGlobalFGChangesValue, which reads its
        /// availability flags. Any exception is logged and skips every later step, leaving the
        /// window partly filled. Examples are a missing AutoUpdateInMin key, where ToString throws
        /// on null, or a non-numeric value, where Convert throws.
        /// </summary>
        public settings(MainWindow mainWindow)
        {
            try
            {
                
                InitializeComponent();
                UniMainWindow = mainWindow;
                AutoUpdateInMin = Convert.ToInt32(ConfigurationManager.AppSettings["AutoUpdateInMin"].ToString());
                LoadGlobalFGChangesValue();
                LoadSettingsValue();
                // The MainWindow's not-installed markers, not the Is*Available flags used
                // elsewhere, decide which toggles get the "(not installed)" text and 0.6 opacity.
                if (UniMainWindow.IE_NotInstalled.Visibility == System.Windows.Visibility.Visible)
                {
                    tglIE.Content = "Internet Explorer (not installed)";
                        tglIE.Opacity = .6;
                }
                if (UniMainWindow.Chrome_NotInstalled.Visibility == System.Windows.Visibility.Visible)
                {
                    tglCH.Content = "Google Chrome (not installed)";
                        tglCH.Opacity = .6;
                }
                if (UniMainWindow.Firefox_NotInstalled.Visibility == System.Windows.Visibility.Visible)
                {
                    tglFF.Content = "Mozilla Firefox (not installed)";
                        tglFF.Opacity = .6;
                }
                if (UniMainWindow.Edge_NotInstalled.Visibility == System.Windows.Visibility.Visible)
                {
                    tglEdge.Content = "Microsoft Edge (not installed)";
                        tglEdge.Opacity = .6;
                }
                if (UniMainWindow.Opera_NotInstalled.Visibility == System.Windows.Visibility.Visible)
                {
                    tglOpera.Content = "Opera (not installed)";
                        tglOpera.Opacity = .6;
                }
                // Version, next-version and last-update text are copied once, so these labels do
                // not follow later changes on the MainWindow.
                lblVersion.Text = UniMainWindow.thisVersion;
                lblNextVersionValue.Text = UniMainWindow.nextVersion;
                lblLastUpdated.Text = UniMainWindow.lastUpdated;
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "settings_MainWindow");
            }
        }

        /// <summary>
        /// Lets the user drag the window from any point that reaches this left-button press.
        /// DragMove requires the left button to be down, which holds inside this event.
        /// </summary>
        private void Setting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets each browser toggle from its GlobalFGChanges* app value, but only for browsers the
        /// MainWindow reports as available; an unavailable browser's toggle keeps its XAML state.
        /// The filter toggle is always set. Convert.ToBoolean accepts "true" or "false" in any case
        /// and throws on other text, which is logged and leaves the remaining toggles unset.
        /// </summary>
        public void LoadGlobalFGChangesValue()
        {
            try
            {
                if (UniMainWindow.IsIEAvailable)
                {
                    bool IE = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesIE"));
                    tglIE.IsChecked = IE;
                }
                if (UniMainWindow.IsFFAvailable)
                {
                    bool FF = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesFF"));
                    tglFF.IsChecked = FF;
                }
                if (UniMainWindow.IsCHAvailable)
                {
                    bool CH = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesCH"));
                    tglCH.IsChecked = CH;
                }
                if (UniMainWindow.IsOperaAvailable)
                {
                    bool Opera = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesOPERA"));
                    tglOpera.IsChecked = Opera;
                }
                if (UniMainWindow.IsEdgeAvailable)
                {
                    bool Edge = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesEDGE"));
                    tglEdge.IsChecked = Edge;
                }
                bool Netfilter = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesNetFilter"));
                // The interval is parsed before the filter toggle is set, so a non-numeric
                // GlobalFGTimeInterval throws and leaves that toggle unchanged.
                int GlobalFGTimeInterval = Convert.ToInt32(configKeyHelper.GetAppValue("GlobalFGTimeInterval"));
                tglNetFilter.IsChecked = Netfilter;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "LoadGlobalFGChangesValue");
            }
        }

        private void btnCloseSetting_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Turns IE changes on. IsIEStop is cleared first whether or not any work follows, so a
        /// later uncheck in this window takes the restore path. Work happens only when
        /// GlobalFGChangesIE is stored as false and IE is available. The flag and the interval are
        /// persisted, browser details are refreshed, the fingerprint timer starts, a new user agent
        /// goes to the registry, the font timer starts and a notification is shown. When the stored
        /// flag is already true, nothing else happens.
        /// </summary>
        private void tglIE_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
                bool GlobalFGChangesIE = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesIE"));
                IsIEStop = false;
                if (!GlobalFGChangesIE)
                {
                    if (UniMainWindow.IsIEAvailable)
                    {
                        configKeyHelper.Update("GlobalFGChangesIE", "true");
                        configKeyHelper.Update("GlobalFGTimeInterval", AutoUpdateInMin.ToString());
                        UniMainWindow.GetBrowserDetails();
                        try
                        {
                            // "Eastern Standard Time" is a Windows zone ID. FindSystemTimeZoneById
                            // throws TimeZoneNotFoundException when the zone is absent, and the
                            // inner catch logs it. In that case GlobalFGChangesIE is already
                            // stored as true while no timer was started and no user agent was
                            // written.
                            DateTime utc = DateTime.Now.ToUniversalTime();
                            TimeZoneInfo estZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                            DateTime estTime = TimeZoneInfo.ConvertTimeFromUtc(utc, estZone);
                            DateTime datesixmonth = estTime.AddSeconds(AutoUpdateInMin);
                            int IntervalInSeconds = Convert.ToInt32(AutoUpdateInMin) * 60;

                            UniMainWindow.StartFGTimer();
                            string str = GenerateRandomUACustomString();
                            // The IE user agent is the 8-character random string, a spaced dash
                            // and the Eastern-time minute. For example, "aB3dE9kZ" at 14:07 gives
                            // "aB3dE9kZ - 7". The Chrome and Firefox paths use a dash without
                            // spaces and the local minute.
                            ChangeUserAgentIE(str + " - " + estTime.Minute.ToString());
                            DateTime dt = estTime.AddSeconds(IntervalInSeconds);
                            string StrubbleDay = dt.ToString("MM/dd/yyyy HH:mm:ss.fff",
                                System.Globalization.CultureInfo.InvariantCulture);
                            UniMainWindow.StartFontTimer();
                            UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintChanged"]), true);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "tglIE_Checked");
                        }
                    }
                }
                
                // Both the normal path and the outer catch put the cursor back to Default. The
                // inner catch needs no reset because execution continues to this line after it.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            }
            catch (Exception ex)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Helper.WriteLogEntries(ex, "tglIE_Checked");
            }
        }

        /// <summary>
        /// Returns a value from Min up to but not including Max, so (1, 6) yields 1 to 5 and (1, 4)
        /// yields 1 to 3. If Min is greater than Max, Random.Next throws; that is logged and 0 is
        /// returned, which callers then use as a count of nothing to install.
        /// </summary>
        public int GenearateRandomNbr(int Min , int Max)
        {
            try
            {
                Random binNum = new Random();
                int bn = binNum.Next(Min, Max);
                return bn;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GenearateRandomNbr");
                return 0;
            }
        }

      

        /// <summary>
        /// Returns the full path of one .ttf file in the folder, picked uniformly. A missing folder
        /// makes GetFiles throw, and an empty folder makes files[0] throw because Next(0, 0)
        /// returns 0. Both cases are logged and return "". Only the ".ttf" pattern is used, so
        /// other font file types are never chosen.
        /// </summary>
        private string getrandomfileFont(string path)
        {
            try
            {
                ArrayList files = new ArrayList();
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] fa = di.GetFiles("*.ttf");
                foreach (FileInfo f in fa)
                {
                    files.Add(f.FullName);
                }
                Random r = new Random();
                int index = r.Next(0, files.Count);
                return files[index].ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "getrandomfileFont");
                return "";
            }
        }

        /// <summary>
        /// Cuts one name out of the comma-separated FontList value by position. For
        /// "a.ttf,b.ttf,c.ttf", removing "b.ttf" finds s = 6 and the next comma t = 11, and
        /// Remove(6, 6) leaves "a.ttf,c.ttf". Removing "c.ttf" finds s = 12 and t = -1, and
        /// Remove(11) leaves "a.ttf,b.ttf". If the name is absent, s is -1 in a list with commas,
        /// Remove throws, and the error is logged with FontList unchanged.
        /// </summary>
        public void RemoveFromAppConfig(string fontName)
        {
            try
            {
                string fontPath = configKeyHelper.GetAppValue("FontList");
                int s = fontPath.IndexOf(fontName);
                int t = fontPath.IndexOf(',', s + 1);
                String text = string.Empty;
                // A list without any comma holds a single entry, so it is cleared outright.
                // The last entry has no comma after it, so the comma before it is removed.
                if (fontPath.Contains(","))
                    text = t < 0 ? fontPath.Remove(s - 1) : fontPath.Remove(s, (t + 1) - s);
                else
                    text = "";
                configKeyHelper.Update("FontList", text);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RemoveFromAppConfig");
            }
        }

       
        /// <summary>
        /// Swaps the registered font set. It draws 1 to 5 distinct .ttf names from the Fonts_Path
        /// folder, then unregisters every font currently shown in lstInstalledfonts and drops each
        /// from FontList. Finally AddFontsSettingsTab registers the new picks, appends them to
        /// FontList and rebuilds the list. The method returns false only when an exception escapes,
        /// such as a missing folder or an unusable Fonts_Path.
        /// </summary>
        private bool InstallFonts(int count)
        {
            try
            {
                IsFontInstalltionStarted = true;
                var source = configKeyHelper.GetAppValue("Fonts_Path");
                var DirPath = new Uri(source).LocalPath;

                List<string> copiedFontName = new List<string>();

                string fontsStr = "";

                int NumberOfFontsToInstall = GenearateRandomNbr(1, 6);
                // Duplicates are redrawn without decrementing, so the count is first capped at the
                // number of .ttf files in Fonts_Path.
                NumberOfFontsToInstall = Math.Min(NumberOfFontsToInstall, new DirectoryInfo(DirPath).GetFiles("*.ttf").Length);
                // Each pass keeps a pick only if its file name is new, so the loop runs until the
                // capped count of distinct names is reached. With 3 files and a draw of 5, the cap
                // stops it at 3 instead of waiting for a fourth name that can never appear.
                while (NumberOfFontsToInstall > 0)
                {
                    var FileOrDirectoryName = getrandomfileFont(DirPath);
                    if (!copiedFontName.Contains(Path.GetFileName(FileOrDirectoryName)))
                    {
                        copiedFontName.Add(Path.GetFileName(FileOrDirectoryName));
                        if (fontsStr != "")
                        {
                            fontsStr = fontsStr + "," + Path.GetFileName(FileOrDirectoryName);
                        }
                        else
                        {
                            fontsStr = Path.GetFileName(FileOrDirectoryName);
                        }
                    }
                    else
                    {
                        continue;
                    }
                    NumberOfFontsToInstall--;
                }
                // Old fonts are removed after the new names are chosen but before those are
                // registered. A name that is picked again is therefore first unregistered and then
                // registered afresh.
                if (lstInstalledfonts.Items.Count > 0)
                {
                    foreach (var font in lstInstalledfonts.Items)
                    {
                        try
                        {
                            if (lstInstalledfonts.Items.Count > 0)
                            {
                                // Each removal waits 120 ms on the calling thread. When this runs
                                // from the timer tick on the dispatcher, the UI is held for 120 ms
                                // per listed font.
                                System.Threading.Thread.Sleep(120);
                                var fontIsntPath = Path.Combine(DirPath, font.ToString());
                                // A listed font whose file is no longer in Fonts_Path skips
                                // removal, so its name stays in FontList and reappears after
                                // BindFonts.
                                if (File.Exists(fontIsntPath))
                                {

                                    // FontList loses the name whatever RemoveFontResource returns.
                                    // Every branch below, and the catch, calls
                                    // RemoveFromAppConfig, so a font that GDI did not remove is no
                                    // longer tracked.
                                    result = settings.RemoveFontResource(fontIsntPath);
                                    if (result != 0)
                                    {
                                        RemoveFromAppConfig(font.ToString());
                                    }
                                    else
                                    {
                                        int errCode = Marshal.GetLastWin32Error();
                                        if (errCode != 0)
                                        {
                                            RemoveFromAppConfig(font.ToString());
                                        }
                                        else
                                            RemoveFromAppConfig(font.ToString());
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteLogEntries(ex, "InstallFonts");
                            RemoveFromAppConfig(font.ToString());
                        }
                    }
                }

                // Only file names are passed on. AddFontsSettingsTab rebuilds full paths from
                // DirPath, the same folder the names were drawn from.
                AddFontsSettingsTab(DirPath, copiedFontName);

                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InstallFonts");
                return false;
            }
        }
        /// <summary>
        /// Registers each named file from the folder with AddFontResource and appends the names
        /// that succeeded, comma-joined, to FontList, then rebuilds lstInstalledfonts from
        /// FontList. A name whose registration fails is dropped without a log entry. When none
        /// succeed, an empty string goes to WriteToAppConfig, and any empty entry that produces is
        /// skipped by BindFonts. BindFonts reads FontList, so it must run after the write.
        /// </summary>
        public void AddFontsSettingsTab(string directoryPath, List<string> FileNames)
        {
            try
            {
                String fontsStr = "";
                foreach (var FileOrDirectoryName in FileNames)
                {
                    var filePath = Path.Combine(directoryPath, FileOrDirectoryName);
                    result = settings.AddFontResource(filePath);
                    if (result != 0)
                    {
                        if (fontsStr != "")
                        {
                            fontsStr = fontsStr + "," + FileOrDirectoryName;
                        }
                        else
                        {
                            fontsStr = FileOrDirectoryName;
                        }
                    }
                    else
                    {
                        int errCode = Marshal.GetLastWin32Error();
                        if (errCode != 0)
                        {
                        }
                    }
                }

                WriteToAppConfig(fontsStr);
                BindFonts();
            }
            catch (Exception ex)
            {
                 Helper.WriteLogEntries(ex, "AddFontsSettingsTab");
            }
        }

        /// <summary>
        /// Makes lstInstalledfonts mirror FontList. The list is cleared, then each non-empty entry
        /// is added by file name only, so an entry stored as a full path shows as its name. A null
        /// from ReadFromAppConfig, meaning FontList is empty or unreadable, leaves the list empty.
        /// InstallFonts and RestoreFonts read this list to decide which fonts to unregister.
        /// </summary>
        public void BindFonts()
        {
            try
            {
                lstInstalledfonts.Items.Clear();
                var fonts = ReadFromAppConfig();
                if (fonts != null)
                {
                    for (int i = 0; i < fonts.Count(); i++)
                    {
                        if (!string.IsNullOrEmpty(fonts[i]))
                            lstInstalledfonts.Items.Add(Path.GetFileName(fonts[i]));
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "BindFonts");
            }
        }

        /// <summary>
        /// Appends a name, or a comma-joined group of names, to FontList. For example, "a.ttf" plus
        /// "b.ttf,c.ttf" becomes "a.ttf,b.ttf,c.ttf", and an empty FontList simply becomes the new
        /// text. No duplicate check is made, so callers must not pass a name that is already
        /// listed.
        /// </summary>
        public void WriteToAppConfig(string fontName)
        {
            try
            {
                var filesName = configKeyHelper.GetAppValue("FontList");
                if (filesName != "")
                    configKeyHelper.Update("FontList", filesName + "," + fontName);
                else
                    configKeyHelper.Update("FontList", fontName);
            }
            catch (Exception e)
            {
                Helper.WriteLogEntries(e, "WriteToAppConfig");
            }
        }

        /// <summary>
        /// Returns FontList split on commas, or null when the value is null or empty; errors are
        /// logged and also give null. Entries are not trimmed, so "a.ttf, b.ttf" yields " b.ttf"
        /// with a leading space.
        /// </summary>
        public string[] ReadFromAppConfig()
        {
            try
            {
                System.Configuration.Configuration configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var filesName = configKeyHelper.GetAppValue("FontList");
                String[] values = null;
                 if(!string.IsNullOrEmpty(filesName))
                    values = filesName.Split(',');
                return values;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReadFromAppConfig");
                return null;
            }
        }

        /// <summary>
        /// Starts font rotation every Interval minutes; TimeSpan(0, Interval, 0) is hours, minutes
        /// and seconds, so 5 means five minutes. Each call subscribes the tick handler again, so
        /// two calls would run InstallFonts twice per tick. Call it once per window.
        /// </summary>
        public void AutoInstallFonts(int Interval)
        {
            try
            {
                dTSettingsFont.Tick += dTSettingsFont_Tick_FFFonts;
                dTSettingsFont.Interval = new TimeSpan(0, Convert.ToInt32(Interval), 0);
                dTSettingsFont.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AutoInstallFonts");
            }
        }

        /// <summary>
        /// DispatcherTimer ticks run on the dispatcher thread, which is what lets InstallFonts
        /// touch lstInstalledfonts. InvalidateRequerySuggested asks WPF to re-evaluate command
        /// CanExecute states before the rotation starts.
        /// </summary>
        private void dTSettingsFont_Tick_FFFonts(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();

                InstallFonts(5);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "dTSettingsFont_Tick_FFFonts");
            }
        }

        /// <summary>
        /// Replaces the contents of the HKCU Post Platform key with a single value whose name is
        /// the given user agent text and whose data is "IEAK". All existing values are deleted
        /// first, so repeated calls never pile up entries. A missing key is created and then
        /// reopened for writing. Registry errors are logged, and a failure partway through the
        /// deletions can leave the key partly cleared.
        /// </summary>
        private void ChangeUserAgentIE(string UserAgent)
        {
            try
            {
                RegistryKey IE_Agent = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform", true);
                if (IE_Agent == null)
                {
                    IE_Agent = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform");

                    IE_Agent = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform", true);
                }
                String[] list = IE_Agent.GetValueNames();
                foreach (string Str in list)
                {
                    IE_Agent.DeleteValue(Str);
                }
                IE_Agent.SetValue(UserAgent, "IEAK");
                IE_Agent.Close();

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ChangeUserAgentIE");
            }
        }

        /// <summary>
        /// Builds 8 characters, each drawn independently from the 62 letters and digits, so a
        /// result looks like "Q7mX2pLa". The local named result hides the class field of the same
        /// name, so that field is untouched.
        /// </summary>
        private string GenerateRandomUACustomString()
        {
            try
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                var random = new Random();
                var result = new string(
                    Enumerable.Repeat(chars, 8).Select(s => s[random.Next(s.Length)]).ToArray());
                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GenerateRandomUACustomString");
                return "";
            }
        }
        /// <summary>
        /// Picks 1 to 3 plugin numbers and writes a new UA_Intercept record. The record keeps the
        /// stored UA and IsManualUA, takes the new plugin text, and writes the restore and manual
        /// flags as false. The Chrome and Opera handlers call it right after AutoInjectChrome, so
        /// the user agent written there is the one read back and kept here.
        /// </summary>
        private void WriteAutoChromePluginInfo()
        {
            try
            {
                var ChromePath = System.Convert.ToString(ConfigurationManager.AppSettings["ChromeFile"]);
                Random rand = new Random();
                int count = rand.Next(1, 4);
                string plugins = GetRandomPlugin(count);
                UA_Intercept chromeInformation = new UA_Intercept();
                chromeInformation = ua_InterceptHelper.SelectData();
                // Writing false for the restore flag clears the restore mark that RestoreDefautlCh
                // sets when the store is restored.
                ua_InterceptHelper.Insert(chromeInformation.UA, plugins, false, false, chromeInformation.IsManualUA);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "WriteAutoChromePluginInfo");
            }
        }

        /// <summary>
        /// Returns count distinct numbers from 1 to 9, each followed by " ,", with the last
        /// character cut off. For picks 4 and 7 the builder holds "4 ,7 ," and the result is "4 ,7
        /// ". Duplicates are redrawn, so count must stay at 9 or below or the loop never ends;
        /// callers pass 1 to 3. A count of 0 leaves the builder empty, Remove(-1) throws, and "" is
        /// returned.
        /// </summary>
        private string GetRandomPlugin(int count)
        {
            try
            {
                List<string> list = new List<string>();
                Random rnd = new Random();
                StringBuilder builder = new StringBuilder();
                while (count > 0)
                {
                    int e = rnd.Next(1, 10);
                    if (list.Contains(e.ToString()))
                    {
                        continue;
                    }
                    else
                    {
                        list.Add(e.ToString());
                        count--;
                    }
                }



                foreach (string nm in list)
                {
                    builder.Append(nm + " ,");
                }

                string query = builder.ToString();
                query = query.Remove(query.Length - 1);

                return query;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetRandomPlugin");
                return "";
            }
        }

        /// <summary>
        /// Writes a fresh automatic user agent to the shared Chrome and Opera store. It is the
        /// random string, a dash and the local minute, for example "aB3dE9kZ-42", with IsManualUA
        /// false. The inner catch repeats the same insert once before logging; an exception from
        /// that repeat reaches the outer catch.
        /// </summary>
        public void AutoInjectChrome()
        {
            try
            {


                string MinRandomNbr = AutoUpdateInMin.ToString();
                string str = GenerateRandomUACustomString() + "-" + DateTime.Now.Minute.ToString();
                try
                {
                    UA_Intercept chromeInformation = new UA_Intercept();
                    chromeInformation.UA = str;
                    chromeInformation.IsManualUA = false;
                    InsertUserAgentChrome(chromeInformation);
                }
                catch (Exception iex)
                {
                    UA_Intercept chromeInformation = new UA_Intercept();
                    chromeInformation.UA = str;
                    chromeInformation.IsManualUA = false;
                    InsertUserAgentChrome(chromeInformation);
                    Helper.WriteLogEntries(iex, "AutoInjectChrome");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AutoInjectChrome");
            }
        }

        /// <summary>
        /// Reads the current record with SelectData and inserts a new one that keeps the stored
        /// plugins, restore flag and manual flag. Only the UA text and IsManualUA come from the
        /// argument.
        /// </summary>
        public void InsertUserAgentChrome(UA_Intercept chromeInformation)
        {
            try
            {
                UA_Intercept getvalues = new UA_Intercept();
                getvalues = ua_InterceptHelper.SelectData();
                ua_InterceptHelper.Insert(chromeInformation.UA, getvalues.Plugins, getvalues.IsRestore, getvalues.IsManual, chromeInformation.IsManualUA);


            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Chrome_InjectToFile");
            }

        }
        /// <summary>
        /// Serializes a FirefoxFileSupport holding the user agent, with IsUAAuto as the string
        /// "True" or "False", and overwrites the whole file at GetFFFilePath with it. When the file
        /// is absent, its folder and the file are created first. Only a restore call shows a
        /// notification.
        /// </summary>
        public void FireFox_InjectToFile(string Message, bool isrestore, bool isUAAuto, string NotificationMessage)
        {
            try
            {
                FirefoxFileSupport fr = new FirefoxFileSupport();
                fr.UA = Message;
                if (isUAAuto)
                    fr.IsUAAuto = "True";
                else
                    fr.IsUAAuto = "False";
                var jsonString = JsonConvert.SerializeObject(fr);
                string t = jsonString;
                string FilePath = GetFFFilePath();
                if (File.Exists(FilePath))
                {
                    File.WriteAllText(FilePath, t);
                }
                else
                {
                    // GetFFFilePath creates a folder inside TEMP, but the file path it returns
                    // lies under TEMP's parent. This branch therefore creates the parent-side
                    // folder, without which File.Create would fail on a missing directory.
                    string directoryPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                    directoryPath += "\\Ellalio\\EllaLioFiles\\";
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    File.Create(FilePath).Dispose();
                    File.WriteAllText(FilePath, t);
                }
                if (isrestore)
                {
                    UniMainWindow.NotifyMe("User Agent Restore Successfully", false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "FireFox_InjectToFile");
            }
        }

        public string GetFFFilePath()
        {
            try
            {
                String currentPath = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                currentPath += "\\Ellalio\\EllaLioFiles\\FirefoxTemp.txt";
                if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP") + "\\Ellalio\\EllaLioFiles"))
                    Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP") + "\\Ellalio\\EllaLioFiles");

                return currentPath;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetFFFilePath");
                return "";
            }
        }
        
        
        /// <summary>
        /// Copies 1 to 3 random plugin DLLs from FF_PluginPath into the Firefox plugins folder. The
        /// count comes from GenearateRandomNbr(1, 4).
        /// </summary>
        public void StartInstallPlugin(string Notificationmessage)
        {
            try
            {

                int NumberOfPluginsToInstall = GenearateRandomNbr(1, 4);

                InstallPlugin(NumberOfPluginsToInstall, Notificationmessage);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StartInstallPlugin");
            }
        }

        /// <summary>
        /// Copies count plugins when the FF_PluginPath folder exists. Otherwise it shows a modal
        /// alert owned by this window and still returns true. False is returned only when an
        /// exception escapes.
        /// </summary>
        private bool InstallPlugin(int count, string notificationMessage)
        {
            try
            {
                var source = configKeyHelper.GetAppValue("FF_PluginPath");
                if (Directory.Exists(source))
                    CopyPluginFile(source, count);
                else
                {
                    Message message = new Message();
                    message.Owner = this;
                    message.MessageText.Text = "Source Directory does not exists";
                    message.MessageTitle.Text = "Error";
                    message.ErrorIcon.Visibility = Visibility.Collapsed;
                    message.AlertIcon.Visibility = Visibility.Visible;
                    message.InfoIcon.Visibility = Visibility.Collapsed;
                    message.btnCancel.Visibility = Visibility.Collapsed;
                    message.btnNo.Visibility = Visibility.Collapsed;
                    message.btnOK.Visibility = Visibility.Visible;
                    message.btnSubmit.Visibility = Visibility.Collapsed;
                    message.btnYes.Visibility = Visibility.Collapsed;
                    message.ShowDialog();
                }

                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InstallPlugin");
                return false;
            }
        }
        /// <summary>
        /// Same selection as getrandomfileFont, but over .dll files. It returns one full path
        /// picked uniformly, or "" after logging when the folder is missing or holds no DLL.
        /// </summary>
        private string getrandomfile(string path)
        {
            try
            {
                ArrayList files = new ArrayList();
                DirectoryInfo di = new DirectoryInfo(path);
                FileInfo[] fa = di.GetFiles("*.dll");

                foreach (FileInfo f in fa)
                {
                    files.Add(f.FullName);
                }
                Random r = new Random();
                int index = r.Next(0, files.Count);
                return files[index].ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "getrandomfile");
                return "";
            }
        }

        /// <summary>
        /// DLLs already copied from the source are deleted first, so each run leaves only the newly
        /// picked set. Duplicate picks are redrawn, so count is capped at the number of DLLs in the source.
        /// </summary>
        public void CopyPluginFile(string directoryPath, int count)
        {
            try
            {

                string appDataFolder = "";
                // ApplicationData is the roaming profile folder. The extra separator before
                // pluginsSubfolder gives a doubled backslash, as in
                // "...\Roaming\\Mozilla\Plugins", which Windows path handling reads as one
                // separator.
                appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string pluginsSubfolder = @"\Mozilla\Plugins";
                string FireFox_Plugin_Path = appDataFolder + @"\" + pluginsSubfolder;

                var sourcePath = directoryPath;
                var destinationPath = FireFox_Plugin_Path;

                if (!Directory.Exists(destinationPath))
                {
                    Directory.CreateDirectory(destinationPath);
                }

                var ext = new List<string> { ".dll" };
                // Both listings include subfolders and match a case-sensitive ".dll" suffix, so a
                // file ending in ".DLL" is not deleted by the loop below.
                var dlls = Directory.GetFiles(directoryPath, "*.*", SearchOption.AllDirectories)
                    .Where(s => ext.Any(e => s.EndsWith(e)));
                var dllfromAppData = Directory.GetFiles(FireFox_Plugin_Path, "*.*", SearchOption.AllDirectories)
                    .Where(s => ext.Any(e => s.EndsWith(e)));

                // A destination DLL is removed when its file name occurs anywhere within a source
                // path. Plugins whose names appear in no source path stay in the folder.
                foreach (String chromeDll in dllfromAppData)
                {
                    string substr = chromeDll.Substring(chromeDll.LastIndexOf("\\") + 1);
                    if (dlls.ToList().Any(x => x.Contains(substr)))
                        File.Delete(chromeDll);
                }

                List<string> copiedFontName = new List<string>();

                // The cap counts only top-level source DLLs. This matches the picks, which
                // getrandomfile also takes from the top level.
                count = Math.Min(count, new DirectoryInfo(sourcePath).GetFiles("*.dll").Length);
                while (count > 0)
                {
                    var FileOrDirectoryName = getrandomfile(sourcePath);
                    if (!copiedFontName.Contains(Path.GetFileName(FileOrDirectoryName)))
                    {
                        copiedFontName.Add(Path.GetFileName(FileOrDirectoryName));



                        string fileToBeCopied = Path.GetFileName(FileOrDirectoryName);
                        // The picked file is found again by name among the top-level source files
                        // and copied into the plugins folder with overwrite. Once it matches,
                        // fileToBeCopied changes from a bare name to the destination path.
                        if (Directory.Exists(sourcePath))
                        {
                            //Copy all the files & Replaces any files with the same name
                            foreach (string newPath in Directory.GetFiles(sourcePath))
                            {
                                string fileName = Path.GetFileName(newPath);
                                if (fileName == fileToBeCopied)
                                {
                                    fileToBeCopied = Path.Combine(FireFox_Plugin_Path, fileName);
                                    File.Copy(newPath, fileToBeCopied, true);
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine("Source path does not exist!");
                        }
                    }
                    else
                    {
                        continue;
                    }
                    count--;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "CopyFile");
            }
        }
        
        /// <summary>
        /// Writes the given text to Temp\IETemp.txt under the process's current directory, creating
        /// the folder if needed and replacing any earlier content. The location therefore depends
        /// on the working directory the app was started in.
        /// </summary>
        private void WriteOldTimeToFile(string oldTime)
        {
            try
            {
                String txtPath = Environment.CurrentDirectory + "\\Temp\\IETemp.txt";
                if (!Directory.Exists(Environment.CurrentDirectory + "\\Temp\\"))
                {
                    Directory.CreateDirectory(Environment.CurrentDirectory + "\\Temp\\");
                }
                if (File.Exists(txtPath))
                {
                    File.WriteAllText(txtPath, oldTime);
                }
                else
                {
                    File.Create(txtPath).Dispose();
                    File.WriteAllText(txtPath, oldTime);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "WriteOldTimeToFile");
            }
        }

        /// <summary>
        /// Loads the fingerprint list and the activity list and binds both to every open window
        /// whose type is exactly MainWindow. A subclass of MainWindow would not match the GetType
        /// comparison.
        /// </summary>
        public void ReadFGEntries()
        {
            try
            {
                List<String> fgList = new List<string>();
                fgList = ellaLioEntriesHelper.GetFGList();
                List<AllActivityList> AllActivityList = new List<AllActivityList>();
                AllActivityList = ellaLioEntriesHelper.GetAllActivityList();

                //For Displaying Session History log  on Home page
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {
                        (window as MainWindow).listViewFG.ItemsSource = fgList;
                        (window as MainWindow).listViewAllAtivity.ItemsSource = AllActivityList;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReadFGEntries");
            }
        }

        /// <summary>
        /// Rebinds only the activity list on open MainWindow instances, using the same exact-type
        /// match as ReadFGEntries.
        /// </summary>
        private void ReadAllActivity()
        {
            try
            {
                List<AllActivityList> AllActivityList = new List<AllActivityList>();
                AllActivityList = ellaLioEntriesHelper.GetAllActivityList();

                //For Displaying Session History log  on Home page
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {
                        (window as MainWindow).listViewAllAtivity.ItemsSource = AllActivityList;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReadAllActivity");
            }
        }

      
        /// <summary>
        /// Counts every detection through the MainWindow's IncreaseCounter, but shows the balloon
        /// tip only when IsTrackingNotify is stored as true. A missing "NotifyIcon" resource makes
        /// FindResource throw after the counter was already raised; the error is logged.
        /// </summary>
        public void NotifyMeForTracking(string message)
        {
            try
            {
                bool IsTrackingNotify = Convert.ToBoolean(configKeyHelper.GetAppValue("IsTrackingNotify"));
                UniMainWindow.IncreaseCounter();
                if (IsTrackingNotify)
                {
                    notifyIcon = (TaskbarIcon)this.FindResource("NotifyIcon");
                    notifyIcon.ShowBalloonTip("Notification", message, BalloonIcon.Info);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "NotifyMeForTracking");
            }
        }
      
        /// <summary>
        /// Turns IE changes off. When this window turned IE on, it stores false, refreshes browser
        /// details, empties the Post Platform key and notifies. StopFonts runs in every case, and
        /// it acts only if every browser is now stopped.
        /// </summary>
        private void tglIE_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsIEStop)
                {
                    configKeyHelper.Update("GlobalFGChangesIE", "false");
                    IsIEStop = true;
                    UniMainWindow.GetBrowserDetails();
                    deleteAllUseragentsForIE();
                    UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]), false);
                }
                StopFonts();
               
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglIE_Unchecked");
            }

        }

        /// <summary>
        /// Calls the MainWindow's RestoreFonts and StopAllTimers only when all five browser flags
        /// are true. IsNFStop is not part of the check, so the filter toggle's state does not
        /// affect it. The RestoreFonts called here is the MainWindow's, not the private method in
        /// this class.
        /// </summary>
        private void StopFonts()
        {
            try
            {
                if (IsIEStop && IsFFStop && IsCHStop && IsOperaStop && IsEdgeStop)
                {
                    UniMainWindow.RestoreFonts();
                    
                    UniMainWindow.StopAllTimers();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StopFonts");
            }
        }

        /// <summary>
        /// Unregisters each font shown in lstInstalledfonts that still exists in Fonts_Path and
        /// drops each name from FontList. It then clears the list and sends a restored
        /// notification. Each removal waits 120 ms. Errors are logged under the name
        /// btnRestoreFFFonts_Click.
        /// </summary>
        private void RestoreFonts()
        {
            try
            {
                String fontsStr = "";
                var source = configKeyHelper.GetAppValue("Fonts_Path");
                var DirPath = new Uri(source).LocalPath;
                if (lstInstalledfonts.Items.Count > 0)
                {
                    foreach (var font in lstInstalledfonts.Items)
                    {
                        System.Threading.Thread.Sleep(120);
                        var fontIsntPath = Path.Combine(DirPath, font.ToString());
                        if (File.Exists(fontIsntPath))
                        {

                            result = settings.RemoveFontResource(fontIsntPath);
                            if (result != 0)
                            {
                                RemoveFromAppConfig(font.ToString());
                            }
                            else
                            {
                                int errCode = Marshal.GetLastWin32Error();
                                if (errCode != 0)
                                {
                                    RemoveFromAppConfig(font.ToString());
                                }
                                RemoveFromAppConfig(font.ToString());
                            }
                        }
                    }
                }

                lstInstalledfonts.Items.Clear();
                UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]), false);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnRestoreFFFonts_Click");
            }
        }

       
        /// <summary>
        /// Opens the IE Post Platform key, or creates and reopens it, and deletes every value in
        /// it. The key itself stays in place, empty; ChangeUserAgentIE fills it again with one
        /// value.
        /// </summary>
        private void deleteAllUseragentsForIE()
        {
            try
            {
                RegistryKey IE_Agent = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform", true);
                if (IE_Agent == null)
                {
                    IE_Agent = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform");
                   
                    IE_Agent = IE_Agent = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform", true);
                }
                String[] list = IE_Agent.GetValueNames();
                foreach (string Str in list)
                {
                    IE_Agent.DeleteValue(Str);
                }
                IE_Agent.Close();

            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "deleteAllUseragentsForIE");
            }
   
        }
     
        /// <summary>
        /// Turns Firefox changes on. Work runs only when GlobalFGChangesFF is stored as false and
        /// Firefox is available: the interval and flag are stored, browser details refreshed, and
        /// the window hidden while Is_FF_Extn_Install shows its dialogs. Plugins are copied, a user
        /// agent written to the JSON file and a notification shown only when that check reports the
        /// extension ready. The fingerprint and font timers start either way. Without Firefox, an
        /// alert is shown and the toggle is cleared after OK.
        /// </summary>
        private void tglFF_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
                bool GlobalFGChangesFF = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesFF"));
                IsFFStop = false;
                if (!GlobalFGChangesFF)
                {
                    if (UniMainWindow.IsFFAvailable)
                    {
                        configKeyHelper.Update("GlobalFGTimeInterval", AutoUpdateInMin.ToString());
                        configKeyHelper.Update("GlobalFGChangesFF", "true");
                        UniMainWindow.GetBrowserDetails();
                        try
                        {
                            this.Visibility = System.Windows.Visibility.Hidden;
                            // A false result, including the one returned right after a fresh
                            // extension install, skips the plugin, user agent and notification
                            // steps for this toggle.
                            if (Is_FF_Extn_Install())
                            {
                                First_PluginWrite = true;
                                String MinRandomNbr = AutoUpdateInMin.ToString();
                                StartInstallPlugin(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintChanged"]));
                                AutoFireFoInjectSettings(AutoUpdateInMin);
                                UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintChanged"]), true);

                            }
                            this.Visibility = System.Windows.Visibility.Visible;
                            UniMainWindow.StartFGTimer();
                            UniMainWindow.StartFontTimer();
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            Helper.WriteLogEntries(ex, "tglFF_Checked");
                        }
                    }
                    else
                    {
                        Message Message;
                        Message = new Message();
                        Message.Owner = this;
                        Message.MessageText.Text = "Firefox must be installed to activate EllaLio protection. If you just installed Firefox, please restart EllaLio and try again.";
                        Message.MessageTitle.Text = "ALERT: Firefox Not Installed";
                        Message.ErrorIcon.Visibility = Visibility.Collapsed;
                        Message.AlertIcon.Visibility = Visibility.Visible;
                        Message.InfoIcon.Visibility = Visibility.Collapsed;
                        Message.btnCancel.Visibility = Visibility.Collapsed;
                        Message.btnNo.Visibility = Visibility.Collapsed;
                        Message.btnOK.Visibility = Visibility.Visible;
                        Message.btnSubmit.Visibility = Visibility.Collapsed;
                        Message.btnYes.Visibility = Visibility.Collapsed;
                        bool? result = Message.ShowDialog();
                        if (result == true)
                        {
                            tglFF.IsChecked = false;
                        }

                    }
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Helper.WriteLogEntries(ex, "tglFF_Checked");
            }
        }


        /// <summary>
        /// Writes a new automatic Firefox user agent with IsUAAuto "True" and without a restore
        /// notification. The user agent is the random string, a dash and the local minute.
        /// </summary>
        public void AutoFireFoInjectSettings(int cmbFireFoxTimeIntevalValue)
        {
            try
            {
                bool UAAUTO = true;
                String Auto_UA_Rand_Nbr = cmbFireFoxTimeIntevalValue.ToString();
                if (UAAUTO)
                {
                    string str = GenerateRandomUACustomString() + "-" + DateTime.Now.Minute.ToString();
                    FireFox_InjectToFile(str, false, true, "Fingerprint chnaged");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AutoFireFoInjectSettings");
            }
        }

        /// <summary>
        /// Reports whether the extension named by FF_Extn_File is active in a Firefox
        /// extensions.json. Single backslashes in the file text are escaped first, then the
        /// "addons" array is scanned. For each entry whose first property text contains the
        /// extension file name up to its first dot ("name.xpi" gives "name"), the "active" value is
        /// recorded. The result is false only when the recorded value is "false"; an empty status
        /// counts as enabled. A read or parse failure returns false.
        /// </summary>
        public bool Is_FireFox_ExtnEnable(string Extn_File)
        {
            try
            {
                bool IsExtnEnabled = false;
                String json = File.ReadAllText(Extn_File);
                // The pattern doubles each backslash that has no backslash on either side. A
                // Windows path written as C:\Users becomes C:\\Users and parses as an escaped
                // backslash, while an already doubled \\ is left alone.
                json = Regex.Replace(json, @"(?<!\\)  # lookbehind: Check that previous character isn't a \
    \\         # match a \
    (?!\\)     # lookahead: Check that the following character isn't a \", @"\\", RegexOptions.IgnorePatternWhitespace);
                var result = JsonConvert.DeserializeObject<dynamic>(json);
                foreach (var p in result)
                {
                    JProperty jp = (JProperty)p;
                    if (jp.Path == "addons")
                    {
                        var result1 = JsonConvert.DeserializeObject<dynamic>(jp.Value.ToString());
                        foreach (var p1 in result1)
                        {
                            // Each addons entry is cast to JObject before the inner try. An entry
                            // of another shape throws into the outer catch, ending the whole scan
                            // with false.
                            JObject jp1 = (JObject)p1;
                            String tmp = "";
                            try
                            {
                                tmp = jp1.First.ToString();
                                string[] fileSplit = Path.GetFileName(configKeyHelper.GetAppValue("FF_Extn_File")).Split('.');
                                if (tmp.Contains(fileSplit[0]))
                                {
                                    foreach (var EX_Status in jp1)
                                    {
                                        if( EX_Status.Key == "active")
                                        {
                                            FireFoxExtnStatus = EX_Status.Value.ToString();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteLogEntries(ex, "Is_FireFox_ExtnEnable");
                                String strMessage = ex.Message;
                            }

                        }
                    }
                }
                if(FireFoxExtnStatus.ToLower() == "false")
                {
                    IsExtnEnabled = false;
                }
                else
                {
                    IsExtnEnabled = true;
                }
                return IsExtnEnabled;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Is_FireFox_ExtnEnable");
                return false;
            }
        }


        /// <summary>
        /// Checks that the extension is present and enabled in the default Firefox profile and
        /// walks the user through fixing it. When a profile is found, its extensions folder is
        /// created if needed, and one of three cases follows: extension file missing, present but
        /// disabled, or present and enabled. Without a profile, the user may start Firefox to
        /// create one, after which every Firefox process is killed and the check runs again. True
        /// lets the caller go ahead with plugin and user agent changes; declining a prompt clears
        /// the Firefox toggle.
        /// </summary>
        public bool Is_FF_Extn_Install()
        {
            try
            {
                bool FireFoxStatus = false;
                var FireFoxValue = ReadFirefoxProfile();

                if (!String.IsNullOrEmpty(FireFoxValue))
                {


                    // profiles.ini stores a relative Path such as "Profiles/ab12cd.default".
                    // Splitting on '/' and taking index 1 gives the folder name under
                    // %APPDATA%\Mozilla\firefox\Profiles. A Path without '/' makes index 1 throw,
                    // which is logged and returns false.
                    String[] Default_Profile_Value = FireFoxValue.Split('/');
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    String MozillaFirefox = System.IO.Path.Combine(folder, @"Mozilla");
                    String MozillaFirefoxChild = System.IO.Path.Combine(MozillaFirefox, @"firefox");
                    String MozillaFirefoxChild1 = System.IO.Path.Combine(MozillaFirefoxChild, @"Profiles");
                    String Default_Profile = System.IO.Path.Combine(MozillaFirefoxChild1, Default_Profile_Value[1]);
                    String Default_Profile_Path = System.IO.Path.Combine(Default_Profile, @"extensions");
                    String Default_Profile_Path_json = System.IO.Path.Combine(Default_Profile, @"extensions.json");
                    // Directory Not exist
                    if (!System.IO.Directory.Exists(Default_Profile_Path))
                    {
                        System.IO.Directory.CreateDirectory(Default_Profile_Path);
                    }
                   
                    // File Not exist
                    if (!System.IO.File.Exists(System.IO.Path.Combine(Default_Profile_Path, configKeyHelper.GetAppValue("FF_Extn_File"))))
                    {

                        // After a confirmed install, FireFoxStatus stays false in both inner
                        // branches, so this call returns false and the caller waits for a later
                        // toggle to apply changes.
                        firefoxExtInstall1 Message = new firefoxExtInstall1(); ;
                        var Result = Message.ShowDialog();
                        if (Result == true)
                        {
                            ff_Extn_Install(Default_Profile);
                            if (!Is_FireFox_ExtnEnable(Default_Profile_Path_json))
                            {
                                firefoxExtInstall2 Message_ = new firefoxExtInstall2();
                                Message_.Topmost = true;
                                Message_.ShowDialog();

                            }
                            else
                            {
                                firefoxExtInstall2 Message_ = new firefoxExtInstall2();
                                Message_.Topmost = true;
                                Message_.ShowDialog();
                            }
                        }
                        else
                        //User not want to install Firefox External
                        {
                            tglFF.IsChecked = false;
                            FireFoxStatus = false;
                        }
                    }
                    else
                    {
                        if (!Is_FireFox_ExtnEnable(Default_Profile_Path_json))
                        {
                            firefoxExtInstall1 Message = new firefoxExtInstall1(); ;
                            var Result = Message.ShowDialog();
                            // In the disabled case the user is sent to about:addons to enable the
                            // extension by hand, and true is returned once the follow-up dialog
                            // closes.
                            if (Result == true)
                            {
                                // The 32-bit Program Files path is tried first. If that file is
                                // absent, the other path is started without a check, and a missing
                                // executable there makes Process.Start throw into the outer catch.
                                if (System.IO.File.Exists("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe")) System.Diagnostics.Process.Start("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe", "about:addons");
                                else System.Diagnostics.Process.Start("C:\\Program Files\\Mozilla Firefox\\firefox.exe", "about:addons");
                                
                                firefoxExtInstall2 Message_ = new firefoxExtInstall2();
                                Message_.Topmost = true;
                                Message_.ShowDialog();
                                FireFoxStatus = true;
                            }
                            else
                            //User not want to install Firefox External
                            {
                                tglFF.IsChecked = false;
                                FireFoxStatus = false;
                            }

                        }
                        else
                        {
                            FireFoxStatus = true;
                        }
                    }

                }
                else
                {
                    // Profiler Not Found message
                    Message Message = new Message();
                    Message.Owner = this;
                    Message.MessageText.Text = "Firefox's default profile is not set, Do you want to set it now?";
                    Message.MessageTitle.Text = "Alert";
                    Message.ErrorIcon.Visibility = Visibility.Collapsed;
                    Message.AlertIcon.Visibility = Visibility.Visible;
                    Message.InfoIcon.Visibility = Visibility.Collapsed;
                    Message.btnCancel.Visibility = Visibility.Collapsed;
                    Message.btnNo.Visibility = Visibility.Visible;
                    Message.btnOK.Visibility = Visibility.Collapsed;
                    Message.btnSubmit.Visibility = Visibility.Collapsed;
                    Message.btnYes.Visibility = Visibility.Visible;
                    var Result = Message.ShowDialog();
                    if (Result == true)
                    {
                        // Open Firefox 
                        if (System.IO.File.Exists("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe")) System.Diagnostics.Process.Start("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe");
                        else System.Diagnostics.Process.Start("C:\\Program Files\\Mozilla Firefox\\firefox.exe");

                        Message Message_ = new Message();
                        Message_.MessageText.Text = "Profile Is Set continue to Extension Installation";
                        Message_.MessageTitle.Text = "Alert";
                        Message_.ErrorIcon.Visibility = Visibility.Collapsed;
                        Message_.AlertIcon.Visibility = Visibility.Visible;
                        Message_.InfoIcon.Visibility = Visibility.Collapsed;
                        Message_.btnCancel.Visibility = Visibility.Collapsed;
                        Message_.btnNo.Visibility = Visibility.Visible;
                        Message_.btnOK.Visibility = Visibility.Collapsed;
                        Message_.btnSubmit.Visibility = Visibility.Collapsed;
                        Message_.btnYes.Visibility = Visibility.Visible;
                        var Result_ = Message_.ShowDialog();
                        if (Result_ == true)
                        {
                            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcesses();
                            foreach (System.Diagnostics.Process proc in procs)
                            {
                                // Process names come without ".exe", and ToLower makes the match
                                // case-insensitive. The result of the nested Is_FF_Extn_Install
                                // call is discarded, so this path returns false.
                                if (proc.ProcessName.ToLower() == "firefox")
                                    proc.Kill();
                            }
                            Is_FF_Extn_Install();
                        }
                        
                    }
                    else
                    {
                        // User Want to finish Firefox Profile Settings
                        tglFF.IsChecked = false;
                    }
                    
                }
                return FireFoxStatus;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Is_FF_Extn_Install");
                return false;
            }
        }
        /// <summary>
        /// Installs the extension into the given profile folder. Every file from
        /// EllaLio\Support\FireFoxExtension under the parent of TEMP is copied into the profile's
        /// extensions folder with overwrite. A hand-built add-on entry is then spliced into
        /// extensions.json, and Firefox is killed and restarted on about:addons. If the support
        /// folder holds no file, an error dialog is shown and nothing is written. extensions.json
        /// must already exist, since it is read before any copy.
        /// </summary>
        public void ff_Extn_Install(string Default_Profile_Path)
            {
                try
                {
                    String Default_Profile_Path_extensions = System.IO.Path.Combine(Default_Profile_Path, @"extensions");
                    String Default_Profile_Path_json = System.IO.Path.Combine(Default_Profile_Path, @"extensions.json");
                    String json = File.ReadAllText(Default_Profile_Path_json);
                    Boolean Flag = false;
                    var files = Directory.GetFiles(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName+ "\\EllaLio\\Support\\FireFoxExtension");
                    String FirefoxExtnPath = "";
                    String Final_Path = "";
                    foreach (var file in files)
                    {
                        FirefoxExtnPath = Path.GetFileName(file);
                        Final_Path = Path.Combine(Default_Profile_Path_extensions, FirefoxExtnPath);
                        File.Copy(file, Final_Path, true);
                        Flag = true;
                    }
                    if (Flag)
                    {
                        // The new entry is placed in front of the last ']' in the file. For
                        // {"addons":[{}]} that bracket is at 13 of 15, so part1 is {"addons":[{}
                        // and part2 is ]}, giving {"addons":[{},{...}]}. Text with no ']' makes
                        // Substring throw, which is logged with the file unchanged.
                        var Lengh_Json_txt = json.Length;
                        var end_bracket = json.LastIndexOf(']');
                        var Find_valid_length = Lengh_Json_txt - end_bracket;
                        var Substring_index = json.Length - Find_valid_length;
                        var part1 = json.Substring(0, (json.Length - Find_valid_length));
                        var part2 = json.Substring(Substring_index, (Lengh_Json_txt - Substring_index));
                        StringBuilder builder = new StringBuilder();
                        // The entry's id is the FF_Extn_File name in braces, and descriptor and
                        // sourceURI point at that file in the profile's extensions folder. The
                        // install and update dates are the current local time as
                        // yyyyMMddHHmmssffff.
                        builder.Append("{ \"id\":");
                        builder.Append("\"");
                        builder.Append("{" + Path.GetFileName(configKeyHelper.GetAppValue("FF_Extn_File")) + "}");
                        builder.Append("\"");

                        builder.Append(@",""syncGUID"":""QLoNbLXNzfAJ"",""location"":""app-profile"",""version"":""0.1"",""type"":""extension"",""internalName"":null,""updateURL"":null,");
                        builder.Append(@"""updateKey"":null,""optionsURL"":null,""optionsType"":null,""aboutURL"":null,""iconURL"":null,""icon64URL"":null,");

                        builder.Append(@"""defaultLocale"":{""name"":""EllaLio"",""description"":""a basic add-on"",""creator"":null,""homepageURL"":null},""visible"":true,""active"":true,""userDisabled"":false,");
                        builder.Append(@"""appDisabled"":false,""descriptor"":""");
                        builder.Append(System.IO.Path.Combine(Default_Profile_Path_extensions, configKeyHelper.GetAppValue("FF_Extn_File")));
                        builder.Append(@""",""installDate"":");
                        builder.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                        builder.Append(@",""updateDate"":");
                        builder.Append(DateTime.Now.ToString("yyyyMMddHHmmssffff"));
                        builder.Append(@",""applyBackgroundUpdates"":1,""bootstrap"":true, ""size"":19495,");
                        builder.Append(@"""sourceURI"":""");
                        builder.Append("file:///" + System.IO.Path.Combine(Default_Profile_Path_extensions, configKeyHelper.GetAppValue("FF_Extn_File")));
                        builder.Append(@""",""releaseNotesURI"":null,""softDisabled"":false,""foreignInstall"":false,""hasBinaryComponents"":false,""strictCompatibility"":false,""locales"":[],");
                        builder.Append(@"""targetApplications"":[{""id"":""{ec8030f7-c20a-464f-9b0e-13a3a9e97384}"",""minVersion"":""26.0"",""maxVersion"":""30.0""}],""targetPlatforms"":[],""multiprocessCompatible"":false}");
                      
                        var data2 = builder.ToString();
                        var data2Length = data2.Length;


                    var data3 = part1 + "," + data2 + part2;
                        File.WriteAllText(Default_Profile_Path_json, data3);
                    
                    // Firefox is killed before the relaunch, so about:addons opens in a newly
                    // started process after extensions.json was rewritten.
                    System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcesses();
                        foreach (System.Diagnostics.Process proc in procs)
                        {
                            if (proc.ProcessName.ToLower() == "firefox")
                                proc.Kill();
                        }
                        if (System.IO.File.Exists("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe")) System.Diagnostics.Process.Start("C:\\Program Files (x86)\\Mozilla Firefox\\firefox.exe", "about:addons");
                        else System.Diagnostics.Process.Start("C:\\Program Files\\Mozilla Firefox\\firefox.exe", "about:addons");
                    }
                    else
                    {
                        Message message = new Message();
                        message.Owner = this;
                        message.MessageText.Text = "EXTN  ERROR";
                        message.MessageTitle.Text = "Error";
                        message.ErrorIcon.Visibility = Visibility.Visible;
                        message.AlertIcon.Visibility = Visibility.Collapsed;
                        message.InfoIcon.Visibility = Visibility.Collapsed;
                        message.btnCancel.Visibility = Visibility.Collapsed;
                        message.btnNo.Visibility = Visibility.Collapsed;
                        message.btnOK.Visibility = Visibility.Visible;
                        message.btnSubmit.Visibility = Visibility.Collapsed;
                        message.btnYes.Visibility = Visibility.Collapsed;
                        message.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "ff_Extn_Install");
                }
           
        }
        /// <summary>
        /// Reads %APPDATA%\Mozilla\firefox\profiles.ini and returns the Path of a profile section,
        /// or "" when none matches or reading fails. With more than two sections, only sections
        /// whose name contains "Profile" and that have a Default key count. With two or fewer, any
        /// such section's Path is taken. Each match overwrites the previous one, so the last
        /// matching section wins.
        /// </summary>
        public String ReadFirefoxProfile()
        {
            try
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                String MozillaFirefox = System.IO.Path.Combine(folder, @"Mozilla");
                String MozillaFirefoxChild = System.IO.Path.Combine(MozillaFirefox, @"firefox");
                String ProfilesIni = System.IO.Path.Combine(MozillaFirefoxChild, @"profiles.ini");

                FireFox_Profile_Itt.FireFox_Profile ini = new FireFox_Profile_Itt.FireFox_Profile(ProfilesIni);
                String profileValue = "";
                var sections = ini.GetSectionNames();
                if (sections != null)
                {
                    if (sections.Count() > 2)
                    {
                        foreach (var section in sections)
                        {
                            if (section.Contains("Profile"))
                            {
                                var keys = ini.GetEntryNames(section);
                                if (keys != null)
                                {
                                    if (keys.Contains("Default"))
                                    {
                                        foreach (var key in keys)
                                        {
                                            if (key == "Path")
                                            {
                                                profileValue = System.Convert.ToString(ini.GetEntryValue(section, key));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var section in sections)
                        {
                            if (section.Contains("Profile"))
                            {
                                var keys = ini.GetEntryNames(section);
                                if (keys != null)
                                {
                                    
                                        foreach (var key in keys)
                                        {
                                            if (key == "Path")
                                            {
                                                profileValue = System.Convert.ToString(ini.GetEntryValue(section, key));
                                                
                                            }
                                        }
                                    
                                }
                            }
                        }
                    }
                }
                return profileValue;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReadFirefoxProfile");
                return "";
            }
        }
        /// <summary>
        /// Turns Firefox changes off. When this window turned Firefox on, it stores false,
        /// refreshes browser details, resets the JSON file, removes the copied plugins and
        /// notifies. StopFonts runs in every case.
        /// </summary>
        private void tglFF_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsFFStop)
                {
                    configKeyHelper.Update("GlobalFGChangesFF", "false");
                    IsFFStop = true;
                    UniMainWindow.GetBrowserDetails();
                    RestoreDefaultFF();
                    UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]), true);
                }
                StopFonts();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglFF_Unchecked");
            }
        }

        /// <summary>
        /// Writes an empty user agent with IsUAAuto "True" to the Firefox file, but only if the
        /// file already exists. It then deletes every DLL in the Firefox plugins folder whose name
        /// occurs in a path under FF_PluginPath. A missing FF_PluginPath makes GetFiles throw after
        /// the JSON was written; that is logged and the plugins stay.
        /// </summary>
        private void RestoreDefaultFF()
        {
            try
            {
                FirefoxFileSupport fr = new FirefoxFileSupport();
                fr.UA = "";
                fr.IsUAAuto = "True";
                var jsonString = JsonConvert.SerializeObject(fr);
                string t = jsonString;
                FireFox_File_Write = false;
                string FilePath = GetFFFilePath();
                if (File.Exists(FilePath))
                {
                    File.WriteAllText(FilePath, t);
                }
                try
                {
                    String PluginPath = configKeyHelper.GetAppValue("FF_PluginPath");
                    string userProfileFolder = "";
                    userProfileFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    // On a default profile layout, this is the same Roaming\Mozilla\Plugins folder
                    // that CopyPluginFile reaches through ApplicationData, built here from the
                    // user profile root.
                    string pluginsSubfolder = @"\AppData\Roaming\Mozilla\Plugins";
                    string FireFox_Plugin_Path = userProfileFolder + @"\" + pluginsSubfolder;
                    if (Directory.Exists(FireFox_Plugin_Path))
                    {

                        var ext = new List<string> { ".dll" };
                        var dlls = Directory.GetFiles(PluginPath, "*.*", SearchOption.AllDirectories)
                            .Where(s => ext.Any(e => s.EndsWith(e)));
                        var dllfromAppData = Directory.GetFiles(FireFox_Plugin_Path, "*.*", SearchOption.AllDirectories)
                            .Where(s => ext.Any(e => s.EndsWith(e)));

                        foreach (String firefoxDll in dllfromAppData)
                        {
                            string substr = firefoxDll.Substring(firefoxDll.LastIndexOf("\\") + 1);
                            if (dlls.ToList().Any(x => x.Contains(substr)))
                                File.Delete(firefoxDll);
                        }
                    }
                    else
                    {
                        Console.WriteLine("Source path does not exist!");
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteLogEntries(ex, "btnRestoreFFPlugin_Click");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnRestoreFFPlugin_Click");
            }
        }
      
        /// <summary>
        /// Turns Chrome changes on when GlobalFGChangesCH is stored as false and Chrome is
        /// available. While the window is hidden, the MainWindow checks the Chrome extension. If it
        /// is present, a new user agent and then a new plugin list are written to the shared store
        /// and a notification is shown. The font and fingerprint timers start whether or not the
        /// extension was found. Without Chrome, an alert is shown and the toggle is cleared after
        /// OK.
        /// </summary>
        private void tglCH_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
                bool GlobalFGChangesCH = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesCH"));
                IsCHStop = false;
                if (!GlobalFGChangesCH)
                {
                    if (UniMainWindow.IsCHAvailable)
                    {
                        configKeyHelper.Update("GlobalFGTimeInterval", AutoUpdateInMin.ToString());
                        configKeyHelper.Update("GlobalFGChangesCH", "true");
                        UniMainWindow.GetBrowserDetails();
                        this.Visibility = System.Windows.Visibility.Hidden;
                        bool isInstalled = UniMainWindow.Is_Chrme_Extension();
                        this.Visibility = System.Windows.Visibility.Visible;
                        if (isInstalled)
                        {
                            // The user agent must be written before WriteAutoChromePluginInfo,
                            // which reads the record back and keeps its UA while replacing the
                            // plugins.
                            AutoInjectChrome();
                            WriteAutoChromePluginInfo();
                            UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintChanged"]), true);
                        }
                        UniMainWindow.StartFontTimer();
                        UniMainWindow.StartFGTimer();
                    }
                    else
                    {
                        Message Message;
                        Message = new Message();
                        Message.Owner = this;
                        Message.MessageText.Text = "Google Chrome must be installed to activate EllaLio protection for the browser. If you just installed Chrome, please restart EllaLio and try again.";
                        Message.MessageTitle.Text = "Alert: Chrome Is Not installed";
                        Message.ErrorIcon.Visibility = Visibility.Collapsed;
                        Message.AlertIcon.Visibility = Visibility.Visible;
                        Message.InfoIcon.Visibility = Visibility.Collapsed;
                        Message.btnCancel.Visibility = Visibility.Collapsed;
                        Message.btnNo.Visibility = Visibility.Collapsed;
                        Message.btnOK.Visibility = Visibility.Visible;
                        Message.btnSubmit.Visibility = Visibility.Collapsed;
                        Message.btnYes.Visibility = Visibility.Collapsed;
                        bool? result = Message.ShowDialog();
                        if (result == true)
                        {
                            tglCH.IsChecked = false;
                        }

                    }
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCH_Checked");
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

       
        /// <summary>
        /// Always stores false and sets IsCHStop. The shared Chrome and Opera store is restored
        /// only when Chrome was on in this window and Opera is not active, because Opera's changes
        /// live in the same store and would be cleared too.
        /// </summary>
        private void tglCH_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsCHStop && IsOperaStop)
                {
                    configKeyHelper.Update("GlobalFGChangesCH", "false");
                    IsCHStop = true;
                    UniMainWindow.GetBrowserDetails();
                    RestoreDefautlCh();

                }
                else
                {
                    configKeyHelper.Update("GlobalFGChangesCH", "false");
                    IsCHStop = true;
                    UniMainWindow.GetBrowserDetails();

                }
                StopFonts();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglCH_Unchecked");
            }
        }

        /// <summary>
        /// Turns Opera changes on. Full setup (user agent, plugins, timers) runs only when neither
        /// Opera nor Chrome is stored as on, because both share one store. With one of them already
        /// on and Opera available, only the Opera flag is stored and the extension is checked. If
        /// Opera is unavailable, an alert is shown. In the first branch the toggle is cleared after
        /// OK; in the second it is cleared whatever the dialog returns.
        /// </summary>
        private void tglOpera_Checked(object sender, RoutedEventArgs e)
        {

            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
                bool GlobalFGChangesOPERA = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesOPERA"));
                bool GlobalFGChangesCH = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesCH"));
                IsOperaStop = false;
                if (!GlobalFGChangesOPERA && !GlobalFGChangesCH)
                {
                    if (UniMainWindow.IsOperaAvailable)
                    {
                        configKeyHelper.Update("GlobalFGTimeInterval", AutoUpdateInMin.ToString());
                        configKeyHelper.Update("GlobalFGChangesOPERA", "true");
                        UniMainWindow.GetBrowserDetails();
                        this.Visibility = System.Windows.Visibility.Hidden;
                        bool isInstalled = UniMainWindow.Is_Opera_Extension();
                        this.Visibility = System.Windows.Visibility.Visible;
                        if (isInstalled)
                        {
                            AutoInjectChrome();
                            WriteAutoChromePluginInfo();
                            UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintChanged"]), true);
                        }
                        UniMainWindow.StartFontTimer();
                        UniMainWindow.StartFGTimer();
                    }
                    else
                    {
                        Message Message;
                        Message = new Message();
                        Message.Owner = this;
                        Message.MessageText.Text = "Opera must be installed to activate EllaLio protection for the browser. If you just installed Opera, please restart EllaLio and try again.";
                        Message.MessageTitle.Text = "Alert: Opera Is Not installed";
                        Message.ErrorIcon.Visibility = Visibility.Collapsed;
                        Message.AlertIcon.Visibility = Visibility.Visible;
                        Message.InfoIcon.Visibility = Visibility.Collapsed;
                        Message.btnCancel.Visibility = Visibility.Collapsed;
                        Message.btnNo.Visibility = Visibility.Collapsed;
                        Message.btnOK.Visibility = Visibility.Visible;
                        Message.btnSubmit.Visibility = Visibility.Collapsed;
                        Message.btnYes.Visibility = Visibility.Collapsed;
                        bool? result = Message.ShowDialog();
                        if (result == true)
                        {
                            tglOpera.IsChecked = false;
                        }

                    }
                }
                else if (!UniMainWindow.IsOperaAvailable)
                {
                    Message Message;
                    Message = new Message();
                    Message.Owner = this;
                    Message.MessageText.Text = "Opera must be installed to activate EllaLio protection for the browser. If you just installed Opera, please restart EllaLio and try again.";
                    Message.MessageTitle.Text = "Alert: Opera Is Not Installed";
                    Message.ErrorIcon.Visibility = Visibility.Collapsed;
                    Message.AlertIcon.Visibility = Visibility.Visible;
                    Message.InfoIcon.Visibility = Visibility.Collapsed;
                    Message.btnCancel.Visibility = Visibility.Collapsed;
                    Message.btnNo.Visibility = Visibility.Collapsed;
                    Message.btnOK.Visibility = Visibility.Visible;
                    Message.btnSubmit.Visibility = Visibility.Collapsed;
                    Message.btnYes.Visibility = Visibility.Collapsed;
                    bool? result = Message.ShowDialog();
                    tglOpera.IsChecked = false;
                }
                else
                {
                    // Here the shared store keeps the user agent and plugins already written. Only
                    // the Opera flag and the extension check are updated.
                    configKeyHelper.Update("GlobalFGChangesOPERA", "true");
                    this.Visibility = System.Windows.Visibility.Hidden;
                    UniMainWindow.Is_Opera_Extension();
                    this.Visibility = System.Windows.Visibility.Visible;
                    UniMainWindow.GetBrowserDetails();

                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglOpera_Checked");
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Always stores the Opera flag as false. IsOperaStop is set and the shared store restored
        /// only when Opera was on in this window and Chrome is not active. StopFonts and a details
        /// refresh follow in every case.
        /// </summary>
        private void tglOpera_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("GlobalFGChangesOPERA", "false");
                if (!IsOperaStop && IsCHStop)
                {
                    IsOperaStop = true;
                    RestoreDefautlCh();
                }
                StopFonts();
                UniMainWindow.GetBrowserDetails();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglOpera_Unchecked");
            }
        }

        /// <summary>
        /// Turns Edge changes on by storing GlobalFGChangesEDGE and refreshing browser details; no
        /// user agent, plugin or timer work is done for Edge. Clearing IsEdgeStop still keeps
        /// StopFonts from acting until Edge is turned off. Without Edge, an alert is shown and the
        /// toggle is always cleared.
        /// </summary>
        private void tglEdge_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.AppStarting;
                bool GlobalFGChangesEDGE = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesEDGE"));
                bool GlobalFGChangesIE = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesIE"));
                IsEdgeStop = false;
                if (!GlobalFGChangesEDGE)
                {
                    if (UniMainWindow.IsEdgeAvailable)
                    {
                        configKeyHelper.Update("GlobalFGChangesEDGE","true");
                        UniMainWindow.GetBrowserDetails();
                    }
                    else if (!UniMainWindow.IsEdgeAvailable)
                    {
                        Message Message;
                        Message = new Message();
                        Message.Owner = this;
                        Message.MessageText.Text = "Edge must be installed to activate EllaLio protection for the browser. If you just installed Edge, please restart EllaLio and try again.";
                        Message.MessageTitle.Text = "Alert: Edge Is Not installed";
                        Message.ErrorIcon.Visibility = Visibility.Collapsed;
                        Message.AlertIcon.Visibility = Visibility.Visible;
                        Message.InfoIcon.Visibility = Visibility.Collapsed;
                        Message.btnCancel.Visibility = Visibility.Collapsed;
                        Message.btnNo.Visibility = Visibility.Collapsed;
                        Message.btnOK.Visibility = Visibility.Visible;
                        Message.btnSubmit.Visibility = Visibility.Collapsed;
                        Message.btnYes.Visibility = Visibility.Collapsed;
                        bool? result = Message.ShowDialog();
                        tglEdge.IsChecked = false;
                    }

                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Helper.WriteLogEntries(ex, "tglEdge_Checked");
            }

        }

      

        /// <summary>
        /// Always stores false, but IsEdgeStop returns to true only when IE is not active in this
        /// window, so while IE is on StopFonts still counts Edge as running. Browser details are
        /// refreshed again afterwards in every case. Errors are logged under the IE handler's name.
        /// </summary>
        private void tglEdge_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                configKeyHelper.Update("GlobalFGChangesEDGE", "false");
                if (!IsEdgeStop && IsIEStop)
                {
                    IsEdgeStop = true;
                    UniMainWindow.GetBrowserDetails();
                }
                StopFonts();
                UniMainWindow.GetBrowserDetails();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglIE_Unchecked");
            }
        }

        /// <summary>
        /// Restores Chrome and Opera in two steps against the shared store. First a record with an
        /// empty user agent is written, keeping the stored plugins and flags. Then the record is
        /// read back and written again with the restore flag set, since the PR text "true" converts
        /// to true. Each step's catch logs and repeats the step once. A final notification follows
        /// the one sent by Chrome_InjectToFile1.
        /// </summary>
        private void RestoreDefautlCh()
        {
            try
            {
                UA_Intercept chromeInformation = new UA_Intercept();
                chromeInformation.UA = "";
                // The user agent is cleared first because the second step copies the stored UA,
                // which by then is empty.
                Chrome_InjectToFile1(chromeInformation, System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RestoreDefautlCh");
                UA_Intercept chromeInformation = new UA_Intercept();
                chromeInformation.UA = "";
                Chrome_InjectToFile1(chromeInformation, System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]));
            }
            try
            {
                ChromeInformation inner_chromeInformation = new ChromeInformation();
                inner_chromeInformation.PR = "true";
                UA_Intercept Inner_chromeInformation = new UA_Intercept();
                Inner_chromeInformation = ua_InterceptHelper.SelectData();
                ua_InterceptHelper.Insert(Inner_chromeInformation.UA, Inner_chromeInformation.Plugins, Convert.ToBoolean(inner_chromeInformation.PR), Inner_chromeInformation.IsManual, Inner_chromeInformation.IsManualUA);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RestoreDefautlCh");
                ChromeInformation inner_chromeInformation = new ChromeInformation();
                inner_chromeInformation.PR = "true";
                UA_Intercept Inner_chromeInformation = new UA_Intercept();
                Inner_chromeInformation = ua_InterceptHelper.SelectData();
                ua_InterceptHelper.Insert(Inner_chromeInformation.UA, Inner_chromeInformation.Plugins, Convert.ToBoolean(inner_chromeInformation.PR), Inner_chromeInformation.IsManual, Inner_chromeInformation.IsManualUA);
            }
            UniMainWindow.NotifyMe(System.Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]), false);
        }
        /// <summary>
        /// Writes the given user agent into the shared store, keeping the stored plugins, restore
        /// flag and manual flag, then shows the given text as a notification. Only the UA text and
        /// IsManualUA come from the argument.
        /// </summary>
        public void Chrome_InjectToFile1(UA_Intercept chromeInformation, string NorificationMsg)
        {
            try
            {
                UA_Intercept getvalues = new UA_Intercept();
                getvalues = ua_InterceptHelper.SelectData();
                ua_InterceptHelper.Insert(chromeInformation.UA, getvalues.Plugins, getvalues.IsRestore, getvalues.IsManual, chromeInformation.IsManualUA);
                UniMainWindow.NotifyMe(NorificationMsg, true);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Chrome_InjectToFile");
            }
        }

        /// <summary>
        /// Turns the filter on when GlobalFGChangesNetFilter is stored as false: the flag is
        /// stored, the filter process is started if needed, and the MainWindow's filter timer
        /// starts. IsNFStop is cleared first in every case, so a later uncheck stops the filter.
        /// </summary>
        private void tglNetFilter_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                IsNFStop = false;
                bool GlobalFGChangesNetFilter = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesNetFilter"));
                // Starts the filter only when no EllaLioFilter process is running, so a second
                // copy is never launched.
                if (!GlobalFGChangesNetFilter )
                {
                    configKeyHelper.Update("GlobalFGChangesNetFilter", "true");
                    // GetProcessesByName matches the process name without the ".exe" extension.
                    Process[] myEllaLioFilterList = System.Diagnostics.Process.GetProcessesByName("EllaLioFilter");
                    if (myEllaLioFilterList.Count() <= 0)
                    {
                        StartNetfilter();
                    }
                    // The MainWindow timer starts even when a filter process was already running
                    // and none was launched.
                    UniMainWindow.StartNFTimer();

                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglNetFilter_Checked");
            }

        }
        /// <summary>
        /// Starts the executable named by the NetfilterExe app value. A missing or invalid path
        /// makes Process.Start throw, which is logged, while the flag stays stored as true.
        /// </summary>
        public void StartNetfilter()
        {
            try
            {
                System.Diagnostics.Process.Start(configKeyHelper.GetAppValue("NetfilterExe"));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StartNetfilter");
            }
        }
        /// <summary>
        /// Starts this window's own filter log timer at interval minutes. As with AutoInstallFonts,
        /// each call adds another Tick subscription, so call it once.
        /// </summary>
        public void AutoNetFilterStart(int interval)
        {
            try
            {


                dTSettingsNF.Tick += dTSettingsNF_Write;
                dTSettingsNF.Interval = new TimeSpan(0, interval, 0);
                dTSettingsNF.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AutoNetFilterStart");
            }
        }

       

        /// <summary>
        /// Each tick runs Write_Notify on the dispatcher thread, which it needs because it rebinds
        /// list views on the MainWindow.
        /// </summary>
        private void dTSettingsNF_Write(object sender, EventArgs e)
        {
            try
            {


                Write_Notify();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "dTSettingsNF_Write");
            }
        }

        

        /// <summary>
        /// Loads the filter log entries and binds them to listViewEllaLio on every open MainWindow,
        /// using an exact type match.
        /// </summary>
        private void ReadLogEntries()
        {
            try
            {
                List<EllaLioList> trackEntries = new List<EllaLioList>();
                trackEntries = ellaLioEntriesHelper.GetEllaLioList();

                //For Displaying Session History log  on Home page
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {
                        (window as MainWindow).listViewEllaLio.ItemsSource = trackEntries;
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteLogEntries(ex, "ReadLogEntries");
            }
        }
        /// <summary>
        /// Returns listViewEllaLio from the last open window whose type is exactly MainWindow, or
        /// null when there is none. Callers that use the result directly then throw, and the error
        /// lands in their own catch.
        /// </summary>
        public System.Windows.Controls.ListBox GetListViewFromMainPage()
        {
            System.Windows.Controls.ListBox list = null;
            try
            {
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType() == typeof(MainWindow))
                    {
                        list = (window as MainWindow).listViewEllaLio;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "GetListViewFromMainPage");
            }
            return list;
        }
      


        /// <summary>
        /// Reports new filter log entries. The MainWindow list is rebound first so it reflects the
        /// current log, then the log text is split and compared with the saved EllaLioValue. When
        /// the saved entry is found in the list, its index is the count reported: index 3 gives "3
        /// Potential FingerPrint Detected", and index 0 reports nothing. When it is not found,
        /// every split piece counts. On the first run, with nothing saved, no message is shown.
        /// </summary>
        public void Write_Notify()
        {
            try
            {

                ReadLogEntries();
                String Notify_message = ellaLioEntriesHelper.Select();
                // The filter log is split on "***" with empty pieces dropped. Value[0] is stored
                // as EllaLioValue so that the next tick can tell which entries are new.
                string[] Value = Notify_message.Split(new string[] { "***" }, StringSplitOptions.RemoveEmptyEntries);
                // EllaLioValue holds the first log piece saved by the previous call; empty means
                // nothing has been saved yet.
                string NotificationLogValue = (configKeyHelper.GetAppValue("EllaLioValue"));
                int countNotification = 0;
                if (Value.Count() > 0)
                {
                    if (!string.IsNullOrEmpty(NotificationLogValue))
                    {

                        if (GetListViewFromMainPage().Items.Contains(NotificationLogValue))
                        {
                            countNotification = GetListViewFromMainPage().Items.IndexOf(NotificationLogValue);
                            if (countNotification > 0)
                            {
                                String strMsg = countNotification.ToString() + " Potential FingerPrint Detected";
                                NotifyMeForTracking(strMsg);
                            }
                        }
                        else
                        {
                            String strMsg = Value.Count().ToString() + " Potential FingerPrint Detected";
                            NotifyMeForTracking(strMsg);
                        }
  
                    }
                    // The marker is saved only when the split produced at least one piece, so an
                    // empty log keeps the previous marker.
                    configKeyHelper.Update("EllaLioValue",Convert.ToString(Value[0]));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Write_Notify");
            }
        }

     
        /// <summary>
        /// Stops the filter only if it was turned on through this window. The MainWindow's filter
        /// timer stops, the flag is stored as false, and any running EllaLioFilter processes are
        /// killed.
        /// </summary>
        private void tglNetFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsNFStop)
                {
                    IsNFStop = true;
                    UniMainWindow.StopNFTimer();
                    configKeyHelper.Update("GlobalFGChangesNetFilter", "false");
                    Process[] myEllaLioFilterList = System.Diagnostics.Process.GetProcessesByName("EllaLioFilter");
                    if (myEllaLioFilterList.Count() > 0)
                    {
                        StopNetfilter();
                    }
                }
            }

            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "tglNetFilter_Unchecked");
            }
        }
        /// <summary>
        /// Kills every process named EllaLioFilter. An exception from one Kill ends the loop and is
        /// logged, so processes later in the array keep running.
        /// </summary>
        public void StopNetfilter()
        {
            try
            {
                Process[] myEllaLioFilterList = System.Diagnostics.Process.GetProcessesByName("EllaLioFilter");
                foreach (var myEllaLioFilter in myEllaLioFilterList)
                {
                    myEllaLioFilter.Kill();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StopNetfilter");
            }

        }

        /// <summary>
        /// Stores the checkbox state as "True" or "False" and reloads every settings checkbox from
        /// the stored values. The reload gives this box the state it already has, so this handler
        /// is not raised again.
        /// </summary>
        private void chkFGnotify_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var SetFGNotify = chkFGnotify.IsChecked;
                configKeyHelper.Update("IsFingerprintNotify", Convert.ToString(SetFGNotify));
                LoadSettingsValue();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chkFGnotify_Checked");
            }
        }

        /// <summary>
        /// Sets the notification and boot checkboxes from their stored values. All four values are
        /// parsed before any box is set, so one value that Convert.ToBoolean rejects leaves every
        /// box as it was.
        /// </summary>
        public void LoadSettingsValue()
        {
            try
            {
                bool FingerprintNotify = Convert.ToBoolean(configKeyHelper.GetAppValue("IsFingerprintNotify"));
                bool TrackingNotify = Convert.ToBoolean(configKeyHelper.GetAppValue("IsTrackingNotify"));
                bool MinimizedAtStart = Convert.ToBoolean(configKeyHelper.GetAppValue("MinimizedAtStart"));
                bool StartonOSBoot = Convert.ToBoolean(configKeyHelper.GetAppValue("startEllaLioAtBoot"));
                chkFGnotify.IsChecked = FingerprintNotify;
                chkTrackingnotify.IsChecked = TrackingNotify;
                chkStartOnOSBoot.IsChecked = StartonOSBoot;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "LoadSettingsValue");
            }
        }

        /// <summary>
        /// Same as chkFGnotify_Checked but for IsTrackingNotify, which NotifyMeForTracking checks
        /// before showing a balloon tip.
        /// </summary>
        private void chkTrackingnotify_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var SetTrackingNotify = chkTrackingnotify.IsChecked;
                configKeyHelper.Update("IsTrackingNotify", Convert.ToString(SetTrackingNotify));
                LoadSettingsValue();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chkTrackingnotify_Checked");
            }
        }


        /// <summary>
        /// Forwards the click to the MainWindow's update handler with the same sender and
        /// arguments. Errors are logged under btnSubmitReport_Click.
        /// </summary>
        public void btnSettingsUpdateSoftware_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UniMainWindow.btnUpdateSoftware_Click(sender, e);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "btnSubmitReport_Click");
            }
        }

        /// <summary>
        /// Registers the boot task only when startEllaLioAtBoot is not stored as exactly "true".
        /// The comparison is case-sensitive, so a stored "True" runs schtasks again. The "runas"
        /// verb asks for elevation, and declining the prompt makes Start throw, which skips storing
        /// true.
        /// </summary>
        private void chkStartOnOSBoot_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                String startEllaLioAtBootPrevvalue = configKeyHelper.GetAppValue("startEllaLioAtBoot");
                if (startEllaLioAtBootPrevvalue != "true")
                {
                    Process p = new Process();
                    // Creates the boot task from EllaLioStart.xml in the current directory, with
                    // elevation. /f replaces any task already there.
                    p.StartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = "schtasks.exe",
                        Verb = "runas",
                        Arguments = "/create /xml \"" + Directory.GetCurrentDirectory() + "\\EllaLioStart.xml\" /TN \\Microsoft\\Windows\\EllaLio\\EllaLioStart /f"

                    };
                    // Start returns without waiting for schtasks, so true is stored even if the
                    // task creation itself later fails.
                    p.Start();
                    configKeyHelper.Update("startEllaLioAtBoot", "true");
                    LoadSettingsValue();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chkStartOnOSBoot_Checked");
            }


        }

        /// <summary>
        /// Deletes the boot task through an elevated cmd /C schtasks /delete, where /f skips the
        /// confirmation, and then stores false. Unlike the checked handler, it does not consult the
        /// stored value first, so it runs on every uncheck. Declining elevation makes Start throw,
        /// leaving the stored value unchanged.
        /// </summary>
        private void chkStartOnOSBoot_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                Process p = new Process();
                p.StartInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = "cmd.exe",
                    Verb = "runas",
                    Arguments = "/C schtasks /delete /TN \\Microsoft\\Windows\\EllaLio\\EllaLioStart /f"
                };
                p.Start();
                configKeyHelper.Update("startEllaLioAtBoot", "false");
                LoadSettingsValue();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "chkStartOnOSBoot_UnChecked");
            }
        }
    }
}
