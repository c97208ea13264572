using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using CefSharp;
using CefSharp.Wpf;
using GalveVel.ModelHelper;
using PrivacyCore.Models.Constants;
using EllaLio.AppHelper;

namespace EllaLio
{
    /// <summary>
    /// The program's start. The first instance makes sure the shared database exists, starts the
    /// browser engine and shows Index as the main window; a second start hands its command line
    /// to the running instance (CONFIG CommandArgs + event TO-GLOBAL_EllaLioDataListener, or
    /// TO-GLOBAL_SetForeground without arguments) and ends.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held by the running instance; a start that can't take it is a second start.
        /// </summary>
        private static Mutex singleInstance;

        /// <summary>
        /// The command line the program was started with.
        /// </summary>
        public static string[] Args = new string[0];

        /// <summary>
        /// Start minimized to the tray: set by the argument "-minimized".
        /// </summary>
        public static bool ShouldBeMinimized { get; set; }

        /// <summary>
        /// The same value as ShouldBeMinimized, under the name the window version reads.
        /// </summary>
        public static bool shouldBeMinimized
        {
            get { return ShouldBeMinimized; }
            set { ShouldBeMinimized = value; }
        }

        /// <summary>
        /// The tray icon; Index creates it.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon TrayIcon;

        /// <summary>
        /// Name of the app's language (HKLM InstallerLanguage), e.g. "English".
        /// </summary>
        public static string LanguageDisplayString = EllaLioLanguages.English.ToString();

        /// <summary>
        /// The installed build (HKLM DisplayVersion).
        /// </summary>
        public static string HKLM_BuildVersion = string.Empty;

        /// <summary>
        /// Avatar templates of the tracking-ID history, by key ("Avatar1", ...).
        /// </summary>
        public static ResourceDictionary SVGAvatar = new ResourceDictionary();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                Args = e.Args ?? new string[0];
                ShouldBeMinimized = Args.Any(a => a.Trim().ToLower() == "-minimized");

                singleInstance = new Mutex(true, "TO-GLOBAL_EllaLioSingleInstance", out bool firstInstance);
                if (!firstInstance)
                {
                    HandOnToRunningInstance(Args);
                    Shutdown();
                    return;
                }

                AppDatabase.EnsureDatabase();

                HKLM_BuildVersion = Helper.ReadRegistryKey("DisplayVersion") ?? string.Empty;
                if (int.TryParse(Helper.ReadRegistryKey("InstallerLanguage"), out int language) && Enum.IsDefined(typeof(EllaLioLanguages), language))
                {
                    LanguageDisplayString = ((EllaLioLanguages)language).ToString();
                }

                SVGAvatar = new ResourceDictionary { Source = new Uri("/EllaLio;component/Resources/SVGAvatar.xaml", UriKind.Relative) };

                // The engine must run before Index makes its browser.
                var settings = new CefSettings
                {
                    CachePath = Path.Combine(Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName, "EllaLio", "Cache")
                };
                Cef.Initialize(settings);

                // Index relies on being the application's main window.
                var index = new Index();
                MainWindow = index;
                index.Show();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => OnStartup");
                Shutdown();
            }
        }

        /// <summary>
        /// Hands the command line to the running instance: stored in CONFIG CommandArgs, then
        /// TO-GLOBAL_EllaLioDataListener is signalled (Index reads and runs it). Without arguments
        /// the running window is brought to the front (TO-GLOBAL_SetForeground).
        /// </summary>
        private static void HandOnToRunningInstance(string[] args)
        {
            try
            {
                string eventName = "TO-GLOBAL_SetForeground";
                if (args.Length > 0)
                {
                    PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.CommandArgs, string.Join(" ", args));
                    eventName = "TO-GLOBAL_EllaLioDataListener";
                }

                using (var signal = new EventWaitHandle(false, EventResetMode.AutoReset, eventName))
                {
                    signal.Set();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => HandOnToRunningInstance");
            }
        }

        /// <summary>
        /// Stores the language chosen in the app (HKLM InstallerLanguage), read at the next start.
        /// </summary>
        public static void UpdateLanguageRegistryEntry(EllaLioLanguages language)
        {
            try
            {
                using (var key = Helper.WriteRegistryKey())
                {
                    key?.SetValue("InstallerLanguage", ((int)language).ToString());
                }
                LanguageDisplayString = language.ToString();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "App => UpdateLanguageRegistryEntry");
            }
        }
    }
}
