/*
 * Handles browser-extension setup and the recurring timers of the main window. Is_Chrme_Extension
 * and Is_Opera_Extension check whether the extension is present and active. When it is not, they
 * walk the user through two dialogs, open the browser on the right target, and clear the matching
 * toggle in any open settings window when the user backs out. LoadGlobalFGChangesValue reads the
 * per-browser flags from configKeyHelper and calls those checks. It writes a flag back as "false"
 * when its extension fails, then starts the helper workers and timers. The remaining methods arm
 * window timers: a trial check that reschedules itself, a warning balloon, a cookie count refresh,
 * VPN list polling and a one-second connecting timer.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GalveVel.ModelHelper;
using Hardcodet.Wpf.TaskbarNotification;
using System.Diagnostics;
using System.Runtime.InteropServices;
using EllaLio;
using System.Windows.Threading;
using System.Management;
using Ekc;
using Priroto.ModelHelper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EllaLio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Extension

        /// <summary>
        /// Returns false only when the user declines the first dialog. It stays true when the
        /// extension is already installed and enabled, when the user accepts, and when an exception
        /// is caught and logged before the decline branch runs. A second dialog that returns false
        /// unchecks the settings toggle but leaves the result true. The two outer branches follow
        /// the same two-dialog flow and differ in what Chrome is opened on.
        /// </summary>
        public bool Is_Chrme_Extension()
        {
            // Starts true so that the installed-and-enabled path, which assigns nothing, reports
            // success.
            bool Is_ChExt_Install = true;
            try
            {
                // Not installed: after the user accepts, Chrome is launched with the configured
                // ChromeExtensionPath value as its command-line argument.
                if (!IS_ChromeExtensionInstall())
                {
                    chromeExtInstall1 ChmSt = new chromeExtInstall1();
                    ChmSt.Owner = this;
                    bool? dg = ChmSt.ShowDialog();

                    // A null result (dialog closed without a DialogResult) and false both take the
                    // decline branch below.
                    if (dg.HasValue && dg.Value)
                    {
                        Is_ChExt_Install = true;

                        // Chrome's executable is probed in order: the 32-bit Program Files folder,
                        // the 64-bit one, the CHROME_PATH environment variable, and finally the
                        // default value of the App Paths registry entry for chrome.exe.
                        if (File.Exists("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe"))
                        {
                            Process.Start("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe", configKeyHelper.GetAppValue("ChromeExtensionPath"));
                        }
                        else if (File.Exists("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe"))
                        {
                            Process.Start("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe", configKeyHelper.GetAppValue("ChromeExtensionPath"));
                        }
                        else if (Environment.GetEnvironmentVariable("CHROME_PATH") != null)
                        {
                            string path = Environment.GetEnvironmentVariable("CHROME_PATH");
                            Process.Start(path, configKeyHelper.GetAppValue("ChromeExtensionPath"));
                        }
                        else
                        {
                            // Last fallback; the unnamed default value of an App Paths key holds
                            // the full path of the executable.
                            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\chrome.exe");
                            string path = (string)key.GetValue(null);
                            Process.Start(path, configKeyHelper.GetAppValue("ChromeExtensionPath"));

                            key.Close();
                        }

                        // Topmost keeps this follow-up dialog above the browser window that was
                        // just started.
                        chromeExtInstall2 CkOp2 = new chromeExtInstall2();
                        CkOp2.Owner = this;
                        CkOp2.Topmost = true;

                        bool? dg1 = CkOp2.ShowDialog();
                        // Only an explicit false unchecks the toggle; true or null leaves the
                        // settings window as it is.
                        if (dg1.HasValue && !dg1.Value)
                        {
                            // The settings window may or may not be open, so every application
                            // window is scanned and each one of exactly that type gets its Chrome
                            // toggle cleared.
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window.GetType() == (typeof(settings)))
                                {
                                    (window as settings).tglCH.IsChecked = false;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Declined: the result becomes false and the Chrome toggle is cleared so
                        // the settings UI matches the refusal.
                        Is_ChExt_Install = false;
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == (typeof(settings)))
                            {
                                (window as settings).tglCH.IsChecked = false;
                            }
                        }
                    }
                }
                else
                {
                    // Installed but not enabled: the same two-dialog flow, but Chrome is opened on
                    // the extension's web store page instead of the configured path.
                    if (!Is_ChromeExtensionEnabled())
                    {
                        chromeExtInstall1 ChmSt = new chromeExtInstall1();
                        ChmSt.Owner = this;
                        bool? dg = ChmSt.ShowDialog();

                        if (dg.HasValue && dg.Value)
                        {
                            Is_ChExt_Install = true;

                            // Only two locations are tried in this branch; when the 32-bit path is
                            // absent the 64-bit path is started without checking that it exists.
                            if (File.Exists("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe"))
                            {
                                Process.Start("C:\\Program Files (x86)\\Google\\Chrome\\Application\\chrome.exe", "https://chrome.google.com/webstore/detail/ellalio/mpfenjafnlicmamjnpoohobgpmldkpoj");
                            }
                            else
                            {
                                Process.Start("C:\\Program Files\\Google\\Chrome\\Application\\chrome.exe", "https://chrome.google.com/webstore/detail/ellalio/mpfenjafnlicmamjnpoohobgpmldkpoj");
                            }

                            chromeExtInstall2 CkOp2 = new chromeExtInstall2();
                            CkOp2.Owner = this;
                            bool? dg1 = CkOp2.ShowDialog();
                            if (dg1.HasValue && !dg1.Value)
                            {
                                foreach (Window window in Application.Current.Windows)
                                {
                                    if (window.GetType() == (typeof(settings)))
                                    {
                                        (window as settings).tglCH.IsChecked = false;
                                    }
                                }
                            }

                        }
                        else
                        {
                            Is_ChExt_Install = false;
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window.GetType() == (typeof(settings)))
                                {
                                    (window as settings).tglCH.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The returned value is whatever was set when the exception hit, which is still
                // true unless a decline branch already ran.
                Helper.WriteLogEntries(ex, "Is_Chrme_Extension");
            }

            return Is_ChExt_Install;
        }

        /// <summary>
        /// Treats the extension as installed when at least one directory named after the extension
        /// ID exists at any depth under the Opera Stable Extensions folder of the roaming profile.
        /// </summary>
        public bool IS_OperaExtensionInstall()
        {
            try
            {
                bool IsInstalled = false;
                string extID = "mfbjcdohfhoadoikhklnohplghokcfpi";

                string[] filesOpera;
                if (IsWindowsXPMachine)
                {
                    filesOpera = Directory.GetDirectories(Environment.GetEnvironmentVariable("appdata") + "\\Opera Software\\Opera Stable\\Extensions", extID, SearchOption.AllDirectories);
                }
                else
                {
                    filesOpera = Directory.GetDirectories(Environment.GetEnvironmentVariable("appdata") + "\\\\Opera Software\\Opera Stable\\Extensions", extID, SearchOption.AllDirectories);
                }

                // Any match at all, even one, counts; the number of matches is not used further.
                if (filesOpera.Length > 0)
                {
                    IsInstalled = true;
                }

                return IsInstalled;
            }
            catch (Exception)
            {
                // A missing Extensions folder makes GetDirectories throw, so that case and any
                // other failure report not installed.
                return false;
            }

        }

        /// <summary>
        /// Reads Opera's Preferences JSON and walks from extensions to settings to the entry for
        /// the extension ID and then to its state; the extension counts as enabled only when state
        /// is exactly "1".
        /// </summary>
        public bool Is_OperaExtensionEnabled()
        {
            bool Is_Enb = false;

            string extID = "mfbjcdohfhoadoikhklnohplghokcfpi";
            try
            {
                string BasePath;
                string BasePath1 = "";
                string prefpath = "";
                if (IsWindowsXPMachine)
                {
                    BasePath1 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Opera Software\\Opera Stable";
                    prefpath = BasePath1 + "\\Preferences";
                }
                else
                {
                    BasePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    BasePath1 = BasePath + "\\Opera Software\\Opera Stable";
                    prefpath = System.IO.Path.Combine(BasePath1, "Preferences");
                }
                // A missing or unreadable Preferences file throws here; the exception is logged
                // and the method returns false.
                var operaText = File.ReadAllText(prefpath);
                dynamic array = JsonConvert.DeserializeObject(operaText);

                // Each level is re-parsed from its own JSON text, so JProperty.Path on the fresh
                // root is just the property name, which is why plain name comparisons such as
                // "extensions" and "state" work at every depth.
                foreach (JProperty p in array)
                {
                    
                    if (p.Path == "extensions")
                    {
                        dynamic extension = JsonConvert.DeserializeObject(p.Value.ToString());
                        foreach (JProperty e in extension)
                        {
                            if (e.Path == "settings")
                            {
                                dynamic extensionsettings = JsonConvert.DeserializeObject(e.Value.ToString());
                                foreach (JProperty es in extensionsettings)
                                {
                                    // Property names are lower-cased before comparison; the ID
                                    // constant is already lower case.
                                    if (es.Path.ToString().ToLower() == extID )
                                    {
                                        dynamic tefi = JsonConvert.DeserializeObject(es.Value.ToString());
                                        foreach(JProperty ef in tefi)
                                        {
                                            if(ef.Path == "state" )
                                            {
                                                // Any other state value, or no state property at
                                                // all, leaves the result false.
                                                if(ef.Value.ToString()=="1" )
                                                {
                                                    Is_Enb = true;
                                                }
                                                break;
                                            }
                                        }

                                        // The breaks end each level's loop after the first
                                        // property with the wanted name, so later properties are
                                        // never examined.
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
                
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "Is_OperaExtensionEnabled");
            }

            return Is_Enb;
        }

        /// <summary>
        /// Same shape as Is_Chrme_Extension: it returns false only when the user declines the first
        /// dialog, and the second dialog only decides whether the Opera toggle in the settings
        /// window is cleared. The extension package is opened by passing its .nex file to
        /// Process.Start, which leaves it to the shell's file association.
        /// </summary>
        public bool Is_Opera_Extension()
        {
            bool Is_ChExt_Install = true;
            try
            {
                // The package is looked for under the local application data folder first.
                string tempDir = Environment.GetEnvironmentVariable("localappdata");
                string batpath = tempDir + "\\EllaLio\\Support\\OperaExtension\\installEllaLioExtOpera.bat";
                string nexpath = tempDir + "\\EllaLio\\Support\\OperaExtension\\EllaLio_Opera.nex";
                if (!File.Exists(nexpath))
                {
                    // If it is not there, the path under the parent of the TEMP folder is used
                    // without checking it again; a missing file then makes Process.Start throw,
                    // and the exception is logged.
                    nexpath = System.IO.Directory.GetParent(Environment.GetEnvironmentVariable("temp")) + "\\EllaLio\\Support\\OperaExtension\\EllaLio_Opera.nex";
                }

                if (!IS_OperaExtensionInstall())
                {
                    operaExtInstall1 ChmSt = new operaExtInstall1();
                    ChmSt.Owner = this;
                    bool? dg = ChmSt.ShowDialog();

                    if (dg.HasValue && dg.Value)
                    {
                        Is_ChExt_Install = true;

                        ProcessStartInfo startInfo = new ProcessStartInfo(batpath);
                        startInfo.CreateNoWindow = true;
                        startInfo.UseShellExecute = true;

                        // Opening the .nex package is the install step the first dialog asked the
                        // user to accept.
                        Process.Start(nexpath);

                        operaExtInstall2 CkOp2 = new operaExtInstall2();
                        CkOp2.Owner = this;
                        CkOp2.Topmost = true;

                        bool? dg1 = CkOp2.ShowDialog();
                        if (dg1.HasValue && !dg1.Value)
                        {
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window.GetType() == (typeof(settings)))
                                {
                                    (window as settings).tglOpera.IsChecked = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        Is_ChExt_Install = false;
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == (typeof(settings)))
                            {
                                (window as settings).tglOpera.IsChecked = false;
                            }
                        }
                    }
                }
                else
                {
                    // Installed but disabled: opening the package again is the step offered to
                    // enable it.
                    if (!Is_OperaExtensionEnabled())
                    {
                        operaExtInstall1 ChmSt = new operaExtInstall1();
                        ChmSt.Owner = this;
                        bool? dg = ChmSt.ShowDialog();

                        if (dg.HasValue && dg.Value)
                        {
                            Is_ChExt_Install = true;

                            Process.Start(nexpath);

                            operaExtInstall2 CkOp2 = new operaExtInstall2();
                            CkOp2.Owner = this;
                            CkOp2.Topmost = true;

                            bool? dg1 = CkOp2.ShowDialog();
                            if (dg1.HasValue && !dg1.Value)
                            {
                                foreach (Window window in Application.Current.Windows)
                                {
                                    if (window.GetType() == (typeof(settings)))
                                    {
                                        (window as settings).tglOpera.IsChecked = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Is_ChExt_Install = false;
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window.GetType() == (typeof(settings)))
                                {
                                    (window as settings).tglOpera.IsChecked = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Is_Opera_Extension");
            }

            return Is_ChExt_Install;
        }

        #endregion

        public void LoadGlobalNetfilter()
        {
        }

        /// <summary>
        /// Persists the Chrome flag as "true" and calls GetBrowserDetails, but only when Chrome was
        /// detected; otherwise nothing changes.
        /// </summary>
        public void SetChromeExtEnable()
        {
            if (IsCHAvailable)
            {
                configKeyHelper.Update("GlobalFGChangesCH", "true");
                GetBrowserDetails();
            }
        }

        /// <summary>
        /// Same as SetChromeExtEnable for the FF flag, guarded by IsFFAvailable.
        /// </summary>
        public void SetFFEnable()
        {
            if (IsFFAvailable)
            {
                configKeyHelper.Update("GlobalFGChangesFF", "true");
                GetBrowserDetails();
            }
        }

        /// <summary>
        /// Reads six boolean flags from configKeyHelper. For each browser that is both available
        /// and flagged, it starts that browser's helper or verifies its extension. A failed
        /// extension check turns the flag off in three places: the local variable, the stored
        /// config value and the settings window toggle, followed by GetBrowserDetails. If any read
        /// or conversion throws, none of the later steps run and the exception is logged.
        /// </summary>
        public void LoadGlobalFGChangesValue()
        {
            try
            {
                bool IsIECheck = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesIE"));
                bool IsFFCheck = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesFF"));
                bool IsCHCheck = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesCH"));
                bool IsOperaCheck = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesOPERA"));
                bool IsEDGECheck = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesEDGE"));
                bool IsNetFilter = Convert.ToBoolean(configKeyHelper.GetAppValue("GlobalFGChangesNetFilter"));

                int GetTimerInterVal = Convert.ToInt32(configKeyHelper.GetAppValue("GlobalFGTimeInterval"));
                // IE needs no extension check; its user agent is changed directly through
                // ieHelper.
                if (IsIEAvailable && IsIECheck)
                {
                    ieHelper.ChangeUserAgentIE();
                }

                if (IsFFAvailable)
                {
                    if (IsFFCheck)
                    {
                        // FF's extension is checked through ffHelper without any install dialog,
                        // unlike the Chrome and Opera paths.
                        if (ffHelper.Is_FF_Extn_Install())
                        {
                            
                            ffHelper.StartFFWorking();
                        }
                        else
                        {
                            // Clearing the local flag matters for the timer decision further down:
                            // a browser whose extension failed no longer counts toward starting
                            // the timers.
                            IsFFCheck = false;
                            configKeyHelper.Update("GlobalFGChangesFF", "false");
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window.GetType() == (typeof(settings)))
                                {
                                    (window as settings).tglFF.IsChecked = false;
                                }
                            }
                            GetBrowserDetails();
                        }
                    }
                }

                if (IsCHAvailable && IsCHCheck)
                {
                    // This call can show the install dialogs; only a declined first dialog makes
                    // it return false.
                    if (Is_Chrme_Extension())
                    {
                        chromeHelper.StartChromeWorking();
                    }
                    else
                    {
                        IsCHCheck = false;
                        configKeyHelper.Update("GlobalFGChangesCH", "false");
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == (typeof(settings)))
                            {
                                (window as settings).tglCH.IsChecked = false;
                            }
                        }
                        GetBrowserDetails();
                    }
                }

                // Opera goes through Is_Opera_Extension, which can show its own dialogs; a decline
                // clears the OPERA flag and toggle the same way as for Chrome.
                if (IsOperaAvailable && IsOperaCheck)
                {
                    if (Is_Opera_Extension())
                    {
                        if (!Is_Chrme_Extension())
                        {
                            chromeHelper.StartChromeWorking();
                        }
                    }
                    else
                    {
                        IsOperaCheck = false;
                        configKeyHelper.Update("GlobalFGChangesOPERA", "false");
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == (typeof(settings)))
                            {
                                (window as settings).tglOpera.IsChecked = false;
                            }
                        }
                        GetBrowserDetails();
                    }
                }

                // The NetFilter flag is handled independently of every browser flag.
                if (IsNetFilter)
                {
                    netfilterHelper.StartNetFiletrWorking();
                    StartNFTimer();
                }

                // Only the IE, FF and CH flags, after any clearing above, decide whether the
                // change message is shown and the timers start; the OPERA and EDGE flags play no
                // part. The FG and font timers start only while IsFgTimerStarted is false.
                if (IsCHCheck || IsFFCheck || IsIECheck)
                {
                    NotifyMe(changeMessage, true);
                    if (!IsFgTimerStarted)
                    {
                        StartFGTimer();
                        StartFontTimer();
                    }
                }

                if (!Kc.IsRegistered())
                {
                }

                // StartNetfilterCheck runs on every successful pass, whatever the flags.
                StartNetfilterCheck();
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "LoadGlobalFGChangesValue");
            }
        }

        /// <summary>
        /// Returns GenearateRandomNbr for the range given by the TimerStart and TimerEnd config
        /// values. If either value is 0, both are replaced by 1 and 5; for example, TimerStart 3
        /// with TimerEnd 0 becomes 1 to 5, not 3 to 5. A failure to read or convert the values is
        /// logged and 0 is returned.
        /// </summary>
        public int SetRandomTimer()
        {
            int TimerValue = 0;
            try
            {
                int GetTimerValStart = Convert.ToInt32(configKeyHelper.GetAppValue("TimerStart"));
                int GetTimerValEnd = Convert.ToInt32(configKeyHelper.GetAppValue("TimerEnd"));

                if (GetTimerValStart == 0 || GetTimerValEnd == 0)
                {
                    GetTimerValStart = 1;
                    GetTimerValEnd = 5;
                }
                TimerValue = GenearateRandomNbr(GetTimerValStart, GetTimerValEnd);
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "SetRandomTimer");
            }

            return TimerValue;
        }

        /// <summary>
        /// Schedules the first trial check for the next 18:00 or 8:00 mark. If 18:00 today has
        /// already passed, the wait runs to 8:00 tomorrow; otherwise it runs to 18:00 today. At
        /// 20:00 the interval is 12 hours, and at 10:00 it is 8 hours. Later intervals are set by
        /// the tick handler itself.
        /// </summary>
        public void StratTrailPeriodCheckTimer()
        {
            try
            {
                TimeSpan tsVal = new TimeSpan();
                // The tick handler is subscribed here rather than where the timer is created.
                dTTrialExp.Tick += new EventHandler(dTTrialExp_Tick);

                DateTimeOffset dStart = DateTime.Today.AddDays(1).AddHours(8);
                DateTimeOffset dEnd = DateTime.Today.AddHours(18);
                DateTimeOffset dNow = DateTime.Now;
                // Only the 18:00 mark is compared, so a start at 6:00 also waits until 18:00
                // today, 12 hours later.
                if (dEnd < dNow)
                {

                    tsVal = dStart.Subtract(DateTimeOffset.Now);
                }
                else
                {
                    tsVal = dEnd.Subtract(DateTimeOffset.Now);
                }

                dTTrialExp.Interval = tsVal;
                dTTrialExp.Start();
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "StratTrailPeriodCheckTimer");
            }
        }

        /// <summary>
        /// Runs the trial workflow each time the trial timer fires. With days left, it shows a
        /// reminder dialog and waits 16 hours before the next check. At zero or fewer days, it
        /// shows the end-of-trial and expired dialogs. It then either stops the timer on activation
        /// or keeps warning every 4 hours with a balloon.
        /// </summary>
        void dTTrialExp_Tick(object sender, EventArgs e)
        {
            try
            {
                // The count is captured before UpdateLimitKey runs, so the branches below use the
                // value as it was when the tick fired.
                int LeftDay = Kc.DayLeft;
                if (Kc.DayLeft > 0)
                {
                    Kc.UpdateLimitKey();
                }

                if (LeftDay <= 0)
                {
                    // The window is blurred with radius 5 while the modal end-of-trial dialog is
                    // open; the background brush is saved first so it can be put back when the
                    // effect is removed.
                    var ef = new System.Windows.Media.Effects.BlurEffect();

                    Brush NowBG = this.Background;
                    ef.Radius = 5;

                    this.Effect = ef;
                    EndOfTrial endtrial = new EndOfTrial(Kc, Aa);
                    endtrial.ShowDialog();

                    this.Effect = null;
                    this.Background = NowBG;

                    IsElecKeySuccess = false;
                    TrialExpired TrialExpiredDailog = new TrialExpired(Kc, Aa);
                    TrialExpiredDailog.Owner = this;
                    bool? dg = TrialExpiredDailog.ShowDialog();
                    // Only an explicit true counts as activation; false, or a dialog closed
                    // without a result, takes the expired path.
                    if (dg == true)
                    {
                        btnActivate.Visibility = System.Windows.Visibility.Hidden;
                        // stop this timer thread
                        dTTrialExp.Stop();
                        // RestoreOnActivation runs only when trialExpiredInitiated is set;
                        // otherwise activation just hides the button and stops the timer.
                        if (trialExpiredInitiated)
                        {
                            RestoreOnActivation();
                        }
                    }
                    else
                    {                       
                        // Not activated: the toggles are switched off, the timer keeps running on
                        // a longer interval, and a balloon warning is shown now and then repeated
                        // by a separate timer.
                        ToggleAllOffAtTrialEnd();

                        // continue the background query
                        Kc.SetBackgroundCheck(0, 0);
                        // continue this timer thread every 4 hours
                        dTTrialExp.Interval = TimeSpan.FromHours(4);
                        
                        notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                        notifyIcon.ShowBalloonTip("EllaLio", "YOUR PRIVACY MAY BE AT RISK!", BalloonIcon.Warning);
                        StartExpiredBalloon();
                    }

                }
                else
                {
                    // Reminder path while trial days remain; the dialog is filled in before it is
                    // shown.
                    GalveVel.CheckTrailExp chkTExp = new GalveVel.CheckTrailExp(Kc, Aa);

                    // A tracking count of zero replaces the headline with a generic message and
                    // hides both the count text and the check mark.
                    string TrCount = Convert.ToString(ellaLioEntriesHelper.GetTrackingCount());

                    if (TrCount == "0")
                    {
                        chkTExp.txtBlockedSoFar.Text = "EllaLio is working to protect your privacy!";
                        chkTExp.txtTrackingAttemptsBlocked.Visibility = System.Windows.Visibility.Hidden;

                        chkTExp.imgGreenCheck.Visibility = Visibility.Hidden;
                        chkTExp.txtTrackingAttemptsBlocked.FontSize = 30;
                    }

                    // The fact text depends on the days left. Six or more, 5, 4, 3 and 2 each
                    // select a branch. One day or fewer falls through to the last branch, which
                    // reuses the text shown at 5 days.
                    if(LeftDay>=6)
                        chkTExp.txtDidYouKnow.Text = "A 2014 study found that one tracking company has collected 3,000 pieces of information about nearly every U.S. consumer. This information includes data about each person’s finances, health, religion, political affiliation, websites viewed, as well as articles read and videos watched.";
                    else if (LeftDay == 5)
                        chkTExp.txtDidYouKnow.Text = "In 2013 it was revealed that the National Security Agency (NSA) used a program called XKeyscore to collect up to 40 billion Internet records every month on U.S. citizens. This includes e-mails, Google searches, websites visited, and Microsoft Word documents sent.";
                    else if (LeftDay == 4)
                        chkTExp.txtDidYouKnow.Text = "In 2014, researchers at Princeton University found that 5,000 of the top websites in the world—ranging from government websites to adult content websites—use secret tracking technology that is nearly undetectable to consumers.\u00A0 This tracking technology is used to create profiles of individuals based on the websites they visit.";
                    else if (LeftDay == 3)
                        chkTExp.txtDidYouKnow.Text = "Companies are now using \"supercookies\" to track users online. Supercookies are similar to regular browser cookies, except much more difficult to find and delete. In addition, some supercookies can re-spawn (yes, like zombies) other cookies after they're deleted!";
                    else if (LeftDay == 2)
                        chkTExp.txtDidYouKnow.Text = "A University of Pennsylvania study showed that 90 percent of nearly 80,000 health-related web pages resulted in personal health information being leaked to third party companies, including online advertisers and data brokers. At least one of the companies allegedly sells marketing lists of patients with certain types of illnesses.";
                    else
                        chkTExp.txtDidYouKnow.Text = "In 2013 it was revealed that the National Security Agency (NSA) used a program called XKeyscore to collect up to 40 billion Internet records every month on U.S. citizens. This includes e-mails, Google searches, websites visited, and Microsoft Word documents sent.";

                    chkTExp.Topmost = true;
                    chkTExp.ShowDialog();
                    // After the reminder closes, the main window is shown again.
                    Application.Current.MainWindow.Show();
                    // ActNowSeen under this registry key is incremented after each reminder and
                    // written back as a string. Convert.ToInt32 turns a missing value (null) into
                    // 0, so the first reminder stores "1". A negative stored value is left
                    // unchanged.
                    Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\TimenVersion", true);
                    int RecSeen = Convert.ToInt32(regKey.GetValue("ActNowSeen"));
                    if (RecSeen >= 0)
                    {
                        RecSeen = RecSeen + 1;
                        regKey.SetValue("ActNowSeen", RecSeen.ToString());
                    }
                    regKey.Close();

                    // continue this timer thread every 16 hours
                    dTTrialExp.Interval = TimeSpan.FromHours(16);
                }
            }
            catch (Exception Ex)
            {
                // Failures here are logged under the label dTSettings_Tick.
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "dTSettings_Tick");
            }
        }

        /// <summary>
        /// Starts the timer that repeats the warning balloon every 180 minutes, that is, every 3
        /// hours, until something stops it.
        /// </summary>
        public void StartExpiredBalloon()
        {
            try
            {
                dTExpiredBalloonPop.Tick += new EventHandler(dTExpiredBalloon_Pop);
                dTExpiredBalloonPop.Interval = new TimeSpan(0, 180, 0);
                dTExpiredBalloonPop.Start();
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "StartExpiredBalloon");
            }
        }
        void dTExpiredBalloon_Pop(object sender, EventArgs e)
        {
            try
            {
                // The NotifyIcon resource is looked up on every tick before the same warning shown
                // by the expired-trial branch is raised.
                notifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                notifyIcon.ShowBalloonTip("EllaLio", "YOUR PRIVACY MAY BE AT RISK!", BalloonIcon.Warning);
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "dTExpiredBalloon_Pop");
            }
        }

        /// <summary>
        /// Refreshes the cleared-cookie count through UpdateCookiesCleared on a 12-hour interval.
        /// </summary>
        public void StartCookieChecker()
        {
            try
            {
                dTCookieCheckerPop.Tick += new EventHandler(dTCookieCheckerPop_Pop);
                dTCookieCheckerPop.Interval = new TimeSpan(12, 0, 0); // every 12 hours
                dTCookieCheckerPop.Start();
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "StartCookieChecker");
            }
        }
        void dTCookieCheckerPop_Pop(object sender, EventArgs e)
        {
            try
            {
                UpdateCookiesCleared();
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "dTCookieCheckerPop_Pop");
            }
        }

        /// <summary>
        /// Polls every 10 seconds until the location combo box holds at least two entries, then
        /// stops itself. With zero or one entry, PopulateVPNClusters is called again on the next
        /// tick.
        /// </summary>
        public void StartVPNPopualte()
        {
            try
            {
                dTPopulateVPNClusters.Tick += new EventHandler(dTPopulateVPNClusters_Pop);
                dTPopulateVPNClusters.Interval = new TimeSpan(0, 0, 10);
                dTPopulateVPNClusters.Start();
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "StartVPNPopualte");
            }
        }
        void dTPopulateVPNClusters_Pop(object sender, EventArgs e)
        {
            try
            {
                if (cmbLocations.Items.Count < 2)
                {
                    // Dispatcher.Invoke runs PopulateVPNClusters on the window's UI thread and
                    // waits for it to finish before the tick returns.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        PopulateVPNClusters();
                      
                    }));
                    
                }
                else
                {
                    dTPopulateVPNClusters.Stop();
                }
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "dTPopulateVPNClusters_Pop");
            }
        }

        /// <summary>
        /// Subscribes dTVPNConnecting_Pop and starts dTVPNConnecting with a one-second interval.
        /// </summary>
        public void StartVPNConnecting()
        {
            try
            {
                dTVPNConnecting.Tick += new EventHandler(dTVPNConnecting_Pop);
                dTVPNConnecting.Interval = new TimeSpan(0, 0, 1);
                dTVPNConnecting.Start();
            }
            catch (Exception Ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(Ex, "StartVPNConnecting");
            }
        }
    }
}
