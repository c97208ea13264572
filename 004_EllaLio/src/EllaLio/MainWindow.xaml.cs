/*
 * Sets up the application's main window and runs its start-up sequence. The constructor builds the
 * native VPN manager callbacks and writes install-derived paths into app config. It then rejects
 * early Windows XP service packs, creates the key and update checkers, loads the XAML and browser
 * and cookie state, and hides the window when asked to start minimised. Last, it restores
 * remembered VPN credentials, starts vpnctrl elevated if it is not running, and initialises the
 * VPN manager. Registry helpers read the install path, version and date from the Uninstall key.
 * Timer starters use boolean flags so each timer starts once until a stop method clears its flag.
 */
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;
using Timer = System.Timers.Timer;
using System.Xml;
using System.Windows.Media.Effects;
using Priroto.ModelHelper;
using UA_InterceptHelper = MiroTra.UA_InterceptHelper;
using System.Globalization;
using FireFox_Profile_Itt;
using System.Diagnostics;
using System.Windows.Automation;
namespace EllaLio
{
    public partial class MainWindow : Window  
    {
        /// <summary>
        /// Wraps the GDI call that removes a font file from the system font table. The path is
        /// marshalled as a wide string. A zero return means failure, and because SetLastError is
        /// set, the reason can be read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceW", SetLastError = true)]
        public static extern int RemoveFontResource(
        [In][MarshalAs(UnmanagedType.LPWStr)]
                            string lpFileName);

        /// <summary>
        /// The app id goes across as an ANSI string and the data folder as a wide string. The four
        /// delegates are handed to native code, which calls back through them later, so the caller
        /// must keep them referenced; the cb fields do this.
        /// </summary>
        [DllImport("vpnmgr.dll", EntryPoint = "initVpnmgr", CallingConvention = CallingConvention.Cdecl)]
        public static extern int initVpnmgr([MarshalAs(UnmanagedType.LPStr)] string app_id, [MarshalAs(UnmanagedType.LPWStr)] string app_data_dir, CallbackDelegate1 VpnAPIStatusCallback, CallbackDelegate1 VPNNetworkStateCallback, CallbackDelegate3 VPNErrorCallback, CallbackDelegate1 VpnLogCallback);

        [DllImport("vpnmgr.dll", EntryPoint = "deinitVpnmgr", CallingConvention = CallingConvention.Cdecl)]
        public static extern int deinitVpnmgr();

        /// <summary>
        /// The constructor checks this before calling initVpnmgr, so a manager that is already
        /// initialised is not initialised a second time.
        /// </summary>
        [DllImport("vpnmgr.dll", EntryPoint = "vpnmgrInitialized", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool vpnmgrInitialized();

        /// <summary>
        /// Both strings cross as ANSI, so characters outside the current code page do not survive
        /// the call.
        /// </summary>
        [DllImport("vpnmgr.dll", EntryPoint = "setupUserAccount", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setupUserAccount([MarshalAs(UnmanagedType.LPStr)] string username, [MarshalAs(UnmanagedType.LPStr)] string password);

        [DllImport("vpnmgr.dll", EntryPoint = "vpnActivate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void vpnActivate();

        [DllImport("vpnmgr.dll", EntryPoint = "vpnDeactivate", CallingConvention = CallingConvention.Cdecl)]
        public static extern void vpnDeactivate();

        /// <summary>
        /// The list arrives asynchronously through the callback rather than as a return value, so
        /// cbVPNClustersListCallback must stay alive until it fires.
        /// </summary>
        [DllImport("vpnmgr.dll", EntryPoint = "getClustersList", CallingConvention = CallingConvention.Cdecl)]
        public static extern void getClustersList(CallbackDelegate1 VPNGotClustersCallback);

        /// <summary>
        /// No MarshalAs is given, so the string uses the DllImport default character set, which is
        /// ANSI.
        /// </summary>
        [DllImport("vpnmgr.dll", EntryPoint = "setCurrentCluster", CallingConvention = CallingConvention.Cdecl)]
        public static extern void setCurrentCluster(string clusterName);

        /// <summary>
        /// Kc, Aa and Uc are all created in the constructor before InitializeComponent runs.
        /// </summary>
        Ekc.KeyCheck Kc;
        Ekc.AutoActivation Aa;
        public Upd.UpdateCheck Uc;
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so tick handlers can touch controls but block
        /// the window while they run.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        DispatcherTimer dTSettingsFont = new DispatcherTimer();
        DispatcherTimer dTCheckNetfilter = new DispatcherTimer();
        DispatcherTimer dTExpiredBalloonPop = new DispatcherTimer();
        DispatcherTimer dTCookieCheckerPop = new DispatcherTimer();
        DispatcherTimer dTPopulateVPNClusters = new DispatcherTimer();
        DispatcherTimer dTClearCookieSchedule = new DispatcherTimer();
        EllaLioEntriesHelper ellaLioEntriesHelper = new EllaLioEntriesHelper();
        ConfigKeyHelper configKeyHelper = new ConfigKeyHelper();
        private settings settingWindow;
        GalveVel.ModelHelper.TrackedDigitalPrint trackedDigitalPrint = new GalveVel.ModelHelper.TrackedDigitalPrint();
        public bool IsIEAvailable = false;
        public bool IsFFAvailable = false;
        public bool IsCHAvailable = false;
        public bool IsOperaAvailable = false;
        public bool IsEdgeAvailable = false;
        private bool IsElecKeySuccess = true;
        public bool IsUptoDate = true;
        bool IsFirstTime = false;
        public bool trialExpiredInitiated = false;
        private Thread background;
        private System.Diagnostics.ProcessStartInfo vpnCtrlInfo;
        private System.Diagnostics.Process vpnCtrlProcess;
        /// <summary>
        /// Field initialisers run before any constructor body and outside its try block. A missing
        /// AutoUpdateInMin or AutoUpdateInSec key therefore fails on ToString, and a non-numeric
        /// value makes Convert.ToInt32 throw, and either failure aborts creating the window. These
        /// two values are the intervals passed on by StartFGTimer, StartNFTimer and StartFontTimer.
        /// </summary>
        int AutoUpdateInMin = Convert.ToInt32(ConfigurationManager.AppSettings["AutoUpdateInMin"].ToString());
        int AutoUpdateInSec = Convert.ToInt32(ConfigurationManager.AppSettings["AutoUpdateInSec"].ToString()); 
        /// <summary>
        /// These start flags make each Start method run its timer setup once. StopAllTimers clears
        /// them, and StopNFTimer clears the net filter flag, so the timers can be started again.
        /// </summary>
        bool IsFgTimerStarted = false;
        bool IsFontTimerStarted = false;
        bool IsNetFilterTimerStarted = false;
        int result = -1;
        bool IsFontInstalltionStarted = false;
        string changeMessage = Convert.ToString(ConfigurationManager.AppSettings["FingerprintChanged"]);
        string restoreMessage = Convert.ToString(ConfigurationManager.AppSettings["FingerprintRestored"]); 
        DispatcherTimer dTSettings = new DispatcherTimer();
        DispatcherTimer dTTrialExp = new DispatcherTimer();
        DispatcherTimer dTSettingsNF = new DispatcherTimer();
        GalveVel.ModelHelper.IEHelper ieHelper = new GalveVel.ModelHelper.IEHelper();
        GalveVel.ModelHelper.ChromeHelper chromeHelper = new GalveVel.ModelHelper.ChromeHelper();
        GalveVel.ModelHelper.FFHelper ffHelper = new GalveVel.ModelHelper.FFHelper();
        GalveVel.ModelHelper.NetFilterHelper netfilterHelper = new GalveVel.ModelHelper.NetFilterHelper();
        UA_InterceptHelper ua_InterceptHelper = new UA_InterceptHelper();
        /// <summary>
        /// IncreaseCounter is the only method shown that changes this value.
        /// </summary>
        int trackingCounter = 0;
        int newTracking = 0;

        //VPN AND AUTOMATION  
        string username = "";
        string password = "";
        string vpnLocation = "";
        /// <summary>
        /// The three VPN state values start at -1 and are not changed by the code shown here.
        /// </summary>
        int vpnNetworkState = -1;
        int vpnErrorState = -1;
        int vpnApiStatus = -1;
        bool vpnActivating = false;
        bool vpnDeactivating = false;
        private DispatcherTimer dTVPNConnecting = new DispatcherTimer();
        private DispatcherTimer NetConnection = new DispatcherTimer();

        /// <summary>
        /// These fields hold the delegate objects for the window's lifetime. Native code keeps only
        /// function pointers, and those would dangle if the garbage collector reclaimed
        /// unreferenced delegates.
        /// </summary>
        private CallbackDelegate1 cbVPNAPIStatusCallback;
        private CallbackDelegate1 cbVPNNetworkStateCallback;
        private CallbackDelegate3 cbVPNErrorStatusCallback;
        private CallbackDelegate1 cbVPNLogStatusCallback;
        private CallbackDelegate1 cbVPNClustersListCallback;

        public TaskbarIcon notifyIcon;

        double imgVpnActivatingRotation = 0;

        /// <summary>
        /// MSIInfoCheck sets thisVersion and nextVersion to the same registry DisplayVersion. It
        /// sets lastUpdated to MM/dd/yyyy text, or to an empty string when no install date is
        /// found.
        /// </summary>
        public string thisVersion;
        public string nextVersion;
        public string lastUpdated;
        public Upd.ReturnStatus rstatus;
        public bool startMinimized = false;

        bool IsTrackingvaluechanged = false;
        /// <summary>
        /// This is set for any Windows XP that passes the service pack check, which means any XP
        /// caption other than Service Pack 1 or 2.
        /// </summary>
        bool IsWindowsXPMachine = false;

        public MainWindow()
        {
            // The whole body shares one try. An exception at any step is logged, the remaining
            // steps are skipped, and the window object is still returned with whatever had already
            // run.
            try
            {
                // Defining the callbacks for the VPN Manager DLL.
                cbVPNAPIStatusCallback = new CallbackDelegate1(VPNAPIStatusCallback);
                cbVPNNetworkStateCallback = new CallbackDelegate1(VPNNetworkStateCallback);
                cbVPNErrorStatusCallback = new CallbackDelegate3(VPNErrorCallback);
                cbVPNLogStatusCallback = new CallbackDelegate1(VPNLogCallback);
                cbVPNClustersListCallback = new CallbackDelegate1(VPNClustersListCallback);

                SetChromeExtensionJsonFile(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + "\\EllaLio");
                var codeBase = Assembly.GetExecutingAssembly().Location;
                var applicationRootPath = System.IO.Path.GetDirectoryName(codeBase);
                DirectoryInfo parentPath = Directory.GetParent(applicationRootPath);
                // The install root comes from the Uninstall registry key, with quotes removed, and
                // is written into app config before any other step reads those settings.
                SetRelativeDatabasePath(GetInstalledPath());

                // Check if Windows Version is supported.
                string CaptionData = string.Empty;
                // The WMI query normally yields one row. The loop keeps the first Caption it finds
                // and then stops.
                ManagementObjectSearcher ObjSearcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                ManagementObjectCollection OsInformation = ObjSearcher.Get();
                foreach (ManagementObject OS in OsInformation)
                {
                    CaptionData = OS["Caption"].ToString();
                    break;
                }

                System.OperatingSystem obOS = System.Environment.OSVersion;
                string obSP = obOS.ServicePack;
                // The service pack text must match exactly. Service Pack 3, or an empty string,
                // lets start-up continue.
                if (CaptionData.Contains("Windows XP") && (obSP == "Service Pack 1" || obSP == "Service Pack 2"))
                {
                    new GalveVel.Message
                    {
                        Owner = this,
                        MessageText = { Text = "Windows XP " + obSP + " Is Not Supported." },
                        MessageTitle = { Text = "Error" },
                        ErrorIcon = { Visibility = Visibility.Visible },
                        AlertIcon = { Visibility = Visibility.Collapsed },
                        InfoIcon = { Visibility = Visibility.Collapsed },
                        btnCancel = { Visibility = Visibility.Collapsed },
                        btnNo = { Visibility = Visibility.Collapsed },
                        btnOK = { Visibility = Visibility.Visible },
                        btnSubmit = { Visibility = Visibility.Collapsed },
                        btnYes = { Visibility = Visibility.Collapsed },
                    }.ShowDialog();
                    // Environment.Exit ends the process right after the dialog closes, so the
                    // catch below never sees this path.
                    Environment.Exit(1);
                }

                if (CaptionData.Contains("Windows XP"))
                {
                    IsWindowsXPMachine = true;
                }

                Kc = new Ekc.KeyCheck(0, 0, 0, 0, "YOUR_LICENSE_KEY", System.Reflection.Assembly.GetExecutingAssembly().Location);

                Aa = new Ekc.AutoActivation();
                Uc = new Upd.UpdateCheck(0, 0, 0);

                // Named controls such as txtUserName are null until InitializeComponent runs, so
                // it must come before the entry, browser and credential steps that follow.
                InitializeComponent();
                EnsureDBEntries();
                GetBrowserDetails();
                StartCookieChecker();
                CheckCookieWhielist();
                ClearCookiesScheduled();

                // The config value must be exactly True in that case. On this path the window is
                // hidden and removed from the taskbar, and version info, fingerprint settings and
                // the tracking count are loaded here instead of elsewhere in the constructor.
                if (App.shouldBeMinimized || configKeyHelper.GetAppValue("MinimizedAtStart") == "True")
                {
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                    System.Windows.Application.Current.MainWindow.Hide();
                    MSIInfoCheck();
                    LoadGlobalFGChangesValue();
                    GetTrackingCount();
                }

                //VPN AND AUTOMATION
                if (configKeyHelper.GetAppValue("vpnUsername") != "null" && configKeyHelper.GetAppValue("vpnPassword") != "null")
                {
                    chkRememberPassword.IsChecked = true;
                    txtUserName.Text = configKeyHelper.GetAppValue("vpnUsername");
                    txtPassword.Password = configKeyHelper.GetAppValue("vpnPassword");
                }
                //set this if the UAC dialog has been shown to the user.
                if (configKeyHelper.GetAppValue("HasSeenUACNotice") == "false")
                {
                    UACNotification uac = new UACNotification();
                    uac.Topmost = true;
                    uac.ShowDialog();
                    configKeyHelper.Update("HasSeenUACNotice", "true");
                }

                //Check if process is running
                Process[] checkVPNProcessRunning = Process.GetProcessesByName("vpnctrl");
                if (checkVPNProcessRunning.Length == 0)
                {
                    //launch and wait for callback.
                    RegistryKey _rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio", false);
                    string installedLocation = _rk.GetValue("InstallLocation").ToString();
                    // Quotes are stripped before the file name is added, so a stored "C:\Program
                    // Files\EllaLio" becomes C:\Program Files\EllaLio\vpnctrl.exe.
                    installedLocation = installedLocation.Replace("\"", "");
                    installedLocation = installedLocation + @"\vpnctrl.exe";
                    ProcessStartInfo vpnCtrlStartInfo = new System.Diagnostics.ProcessStartInfo(installedLocation);
                    vpnCtrlStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    vpnCtrlStartInfo.UseShellExecute = true;
                    // The runas verb works only with UseShellExecute set to true and raises the
                    // UAC elevation prompt. If the user declines, Process.Start throws, and the
                    // rest of the constructor is skipped.
                    vpnCtrlStartInfo.Verb = "runas";
                    vpnCtrlProcess = Process.Start(vpnCtrlStartInfo);
                }
                else
                {
                    // When vpnctrl is already running, the UI thread blocks for half a second
                    // before start-up continues.
                    Thread.Sleep(500);

                    RegistryKey _rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\EllaLio", false);
                    string installedLocation = _rk.GetValue("InstallLocation").ToString();
                    installedLocation = installedLocation.Replace("\"", "");
                    installedLocation = installedLocation + @"\vpnctrl.exe";
                    ProcessStartInfo vpnCtrlStartInfo = new System.Diagnostics.ProcessStartInfo(installedLocation);
                    vpnCtrlStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    vpnCtrlStartInfo.UseShellExecute = true;
                    vpnCtrlStartInfo.Verb = "runas";
                }

                // This id is passed to initVpnmgr as an ANSI string.
                string productName = "YOUR_VPN_APP_ID";
                string appDataDir = Environment.GetEnvironmentVariable("localappdata");
                // LOCALAPPDATA can be unset, so the fallback is the parent of TEMP, the same base
                // used for the extension file. Logs then go under that base in EllaLio\Log.
                if (appDataDir == null || appDataDir == "")//Windows XP does not have localappdata
                {
                    appDataDir = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
                }

                string appDataDir2 = appDataDir + "\\EllaLio\\Log";
               
                // If the manager reports it is already initialised, this block is skipped. The
                // credential fields then stay empty, and StartVPNPopualte is not called from here.
                bool isInitialized = vpnmgrInitialized();

                if (!isInitialized)
                {
                    Console.WriteLine("****initVpnmgr at Startup");
                    int err = initVpnmgr(productName, appDataDir2, cbVPNAPIStatusCallback, cbVPNNetworkStateCallback, cbVPNErrorStatusCallback, cbVPNLogStatusCallback);
                    // The fields take whatever the login boxes hold at this point. That is the
                    // remembered credentials when they were restored above, and otherwise the XAML
                    // defaults.
                    username = txtUserName.Text;
                    password = txtPassword.Password;
                    StartVPNPopualte();
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "MainWindow");
            }
        }

        /// <summary>
        /// Every path is derived from the install root and stored in app config. An empty root, as
        /// GetInstalledPath returns on failure, yields drive-relative paths such as
        /// \NetFilter\EllaLioFilter.exe.
        /// </summary>
        public void SetRelativeDatabasePath(string rootPath)
        {
            // Only the log folder path ends with a backslash. For a root of C:\E, the log path is
            // C:\E\Support\EllalioFiles\ and the filter is C:\E\NetFilter\EllaLioFilter.exe. A
            // failure in one Update skips the settings after it.
            try
            {
                //set environment variable for Ellalio Files
                string logelocation = rootPath + "\\Support\\EllalioFiles\\";
                configKeyHelper.Update("LogEntryFilePath", logelocation);
                string netFilterexe = rootPath + "\\NetFilter\\EllaLioFilter.exe";
                configKeyHelper.Update("NetfilterExe", netFilterexe);
                string ffPluginsDLL = rootPath + "\\Resources\\Plugins";
                configKeyHelper.Update("FF_PluginPath", ffPluginsDLL);
                string fontpath  = rootPath + "\\Resources\\Fonts";
                configKeyHelper.Update("Fonts_Path", fontpath);
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "SetRelativeDatabasePath");
            }
        }
        public void SetChromeExtensionJsonFile(string appDirectoryPath)
        {
            // A missing manifest file makes ReadAllText throw. The error is logged, and nothing is
            // written.
            try
            {
                string appextension = appDirectoryPath + "\\Support\\ChromeExtension\\com.google.chrome.example.echo-win.json";
                string content = System.IO.File.ReadAllText(appextension);
                // The match is case-sensitive, and Replace swaps every occurrence of the
                // placeholder.
                if (content.Contains("#ellaliochrome"))
                {
                    // Backslashes are doubled because the path is written into a JSON file, where
                    // a single backslash starts an escape. For example, C:\A\EllaLio is written as
                    // C:\\A\\EllaLio. The placeholder is gone after the first rewrite, so later
                    // starts leave the file untouched.
                    content = content.Replace("#ellaliochrome", appDirectoryPath.Replace("\\", "\\\\"));
                    System.IO.File.WriteAllText(appextension, content);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "SetChromeExtensionJsonFile");
            }
        }
        /// <summary>
        /// The method edits the running application's .config file on disk. ConfigurationManager
        /// caches sections it has already read, so the running process can keep using the old
        /// connection string.
        /// </summary>
        public void updateConfigFile(string con)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                // foreach casts each child node to XmlElement. A comment or other non-element
                // child at this level makes the cast throw, and the error is logged before Save
                // runs.
                foreach (XmlElement el in doc.DocumentElement)
                {
                    if (el.Name == "connectionStrings")
                    {
                        // The attribute is chosen by position, not by name. In <add name="x"
                        // connectionString="y"/>, index 1 is connectionString, so reordering the
                        // attributes changes which one gets overwritten.
                        el.FirstChild.Attributes[1].Value = con;
                    }
                }
                doc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "updateConfigFile");
            }
        }

        /// <summary>
        /// The native registry view is tried first and then Wow6432Node. If both keys are missing,
        /// the second GetValue throws on null, the error is logged, and an empty path is returned.
        /// </summary>
        public string GetInstalledPath()
        {
            string path = "";
            try
            {
                var productName = "EllaLio";
                RegistryKey key;
                key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productName);
                DateTime? installedOn = null;
                DateTime baseDt = new DateTime();
                if (key != null)
                {
                    path = Convert.ToString(key.GetValue("InstallLocation"));
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + productName);
                    path = Convert.ToString(key.GetValue("InstallLocation"));
                }

            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "GetInstalledPath");
            }
            // Quotes are removed, so a stored "C:\Program Files\EllaLio" comes back as C:\Program
            // Files\EllaLio.
            return path.Replace("\"", "");
        }
        /// <summary>
        /// The lookup order is the same as in GetInstalledPath. A missing DisplayVersion value
        /// becomes an empty string through Convert.ToString, and a failed lookup returns an empty
        /// string as well.
        /// </summary>
        public string GetProductVersion()
        {
            string Version = "";
            try
            {
                var productName = "EllaLio";
                RegistryKey key;
                key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productName);
                DateTime? installedOn = null;
                DateTime baseDt = new DateTime();
                if (key != null)
                {
                    Version = Convert.ToString(key.GetValue("DisplayVersion"));
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + productName);
                    Version = Convert.ToString(key.GetValue("DisplayVersion"));
                }

            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "GetProductVersion");
            }
            return Version;
        }
        /// <summary>
        /// The order matters. InstallDate and DisplayVersion are read first, then the date and
        /// version fields are set, and only then does UpdateCookiesCleared run. A missing
        /// InstallDate makes ToString throw, which leaves lastUpdated and the version fields
        /// unchanged and skips UpdateCookiesCleared.
        /// </summary>
        public void MSIInfoCheck()
        {
            try
            {
                //THISVERSION
                var productName = "EllaLio";
                string productVersion = "";
                RegistryKey key;
                key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + productName);
                DateTime? installedOn = null;
                DateTime baseDt = new DateTime();
                if (key != null)
                {
                    string dt = key.GetValue("InstallDate").ToString();
                    productVersion = Convert.ToString(key.GetValue("DisplayVersion"));
                    if (dt != null)
                    {
                        // InstallDate must be exactly eight digits in yyyyMMdd form. It is parsed
                        // with the invariant culture, so the result does not depend on the user's
                        // locale settings.
                        DateTime cdt = DateTime.ParseExact(dt.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                        // A value that parses to DateTime.MinValue is treated as having no install
                        // date.
                        if (cdt == baseDt)
                        {
                        }
                        else
                        {
                            installedOn = cdt;
                        }
                    }
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + productName);
                    productVersion = Convert.ToString(key.GetValue("DisplayVersion"));
                    if (key != null)
                    {
                        string dt = key.GetValue("InstallDate").ToString();
                        if (dt != null)
                        {
                            DateTime cdt = DateTime.ParseExact(dt.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
                            if (cdt == baseDt)
                            {
                            }
                            else
                            {
                                installedOn = cdt;
                            }
                        }
                    }
                }

                // The stored yyyyMMdd text is re-emitted as MM/dd/yyyy, or as an empty string when
                // no date was found.
                if (installedOn == null)
                    lastUpdated = "";
                else
                    lastUpdated = installedOn.Value.ToString("MM/dd/yyyy");

                // An empty DisplayVersion leaves thisVersion and nextVersion at their earlier
                // values instead of clearing them.
                if (productVersion != "")
                {
                    thisVersion = productVersion;
                    nextVersion = productVersion;
                }

                UpdateCookiesCleared();

            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "MSIInfoCheck");
            }

        }

        /// <summary>
        /// The path sits under the parent of TEMP, in Ellalio\EllaLioFiles\FirefoxTemp.txt. The
        /// file itself is neither created nor checked here.
        /// </summary>
        public string GetFFFilePath()
        {
            // This line sits outside the try. If TEMP is unset, GetParent receives null and throws
            // to the caller instead of being logged.
            string filePath = System.IO.Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName;
            try
            {
               filePath += "\\Ellalio\\EllaLioFiles\\FirefoxTemp.txt";         
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "GetFFFilePath");
            }
            return filePath;
        }

        /// <summary>
        /// The command runs through cmd /c with no window and blocks the caller until cmd exits.
        /// Its output and error streams are redirected, so nothing appears on a console.
        /// </summary>
        private static void ExecuteCommand(string command)
        {
            try
            {
                ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
                processInfo.CreateNoWindow = true;
                processInfo.UseShellExecute = false;

                processInfo.RedirectStandardError = true;
                processInfo.RedirectStandardOutput = true;

                Process process = Process.Start(processInfo);
                process.WaitForExit();
                process.Close();
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "ExecuteCommand");
            }
        }

        public void IncreaseCounter()
        {
            try
            {
                this.trackingCounter++;
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "IncreaseCounter");
            }
        }

        /// <summary>
        /// This constructor runs only the field initialisers, so it still reads the AutoUpdate
        /// settings. It does not call InitializeComponent, so no XAML controls exist and no VPN, OS
        /// or config steps run.
        /// </summary>
        public MainWindow(int flag)
        {
        }

        /// <summary>
        /// The flag is set before the timer is started, so a second call does nothing until
        /// StopAllTimers clears the flag.
        /// </summary>
        public void StartFGTimer()
        {
            try
            {
                if (!IsFgTimerStarted)
                {
                    IsFgTimerStarted = true;
                    StratTrackingTimer(AutoUpdateInMin);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "StartFGTimer");
            }
        }

        /// <summary>
        /// This is the only starter that receives both the minute and the second interval.
        /// </summary>
        public void StartNFTimer()
        {
            try
            {
                if (!IsNetFilterTimerStarted)
                {
                    IsNetFilterTimerStarted = true;
                    StratNetFilterFTimer(AutoUpdateInMin, AutoUpdateInSec);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "StartNFTimer");
            }
        }

        /// <summary>
        /// The flag is cleared first, so StartNFTimer can run again even if a later step fails.
        /// Filter processes are killed before dTSettingsNF is stopped.
        /// </summary>
        public void StopNFTimer()
        {
            try
            {
                IsNetFilterTimerStarted = false;
                StopNetfilter();
                dTSettingsNF.Stop();
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "StopNFTimer");
            }
        }

        /// <summary>
        /// This kills every process named EllaLioFilter, including ones not started by this window.
        /// A failure on one process aborts the loop for the rest.
        /// </summary>
        public void StopNetfilter()
        {
            try
            {
                Process[] processes = Process.GetProcessesByName("EllaLioFilter"); 
                foreach (Process process in processes)
                {
                    process.Kill();
                } 
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "StopNetfilter");
            }
        }

        /// <summary>
        /// The guard used here is IsFontInstalltionStarted, and StopAllTimers clears it. The flag
        /// is set before AutoInstallFonts runs.
        /// </summary>
        public void StartFontTimer()
        {
            try
            {
                if (!IsFontInstalltionStarted)
                {
                    IsFontInstalltionStarted = true;
                    AutoInstallFonts(AutoUpdateInMin);
                }
            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "StratFontTimer");
            }
        }

        /// <summary>
        /// Only dTSettings and dTSettingsFont are stopped, but all three start flags are cleared.
        /// dTSettingsNF and any running filter processes are left alone; StopNFTimer handles those.
        /// </summary>
        public void StopAllTimers()
        {
            try
            {
                dTSettings.Stop();
                dTSettingsFont.Stop();
                IsFontInstalltionStarted = false;
                IsFgTimerStarted = false;
                IsNetFilterTimerStarted = false;

            }
            catch (Exception ex)
            {
                GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "StopAllTimers");
            }
        }
    }
}
