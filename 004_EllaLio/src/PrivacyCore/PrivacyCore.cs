using System;
using System.IO;
using Priroto.EllaLio.Helper;
using PrivacyCore.Helper;
using DWSEntriesHelper = PrivacyCore.Helper.DWSEntriesHelper;

namespace PrivacyCore
{
    /// <summary>
    /// The program's core library: one shared instance holding the helpers for logging, the
    /// registry, the CONFIG table, the history tables, the cookie whitelist, browsers, dark web
    /// scan rows, analytics and the feedback server.
    /// </summary>
    public sealed class PrivacyCore
    {
        private static readonly Lazy<PrivacyCore> instance = new Lazy<PrivacyCore>(() => new PrivacyCore());

        private PrivacyCore()
        {
            LogHelper = new LogHelper();
            RegistryHelper = new RegistryHelper();
            ConfigHelper = new ConfigHelper();
            CommonDbHelper = new CommonDbHelper();
            TrackingHelper = new TrackingHelper();
            WhitelistHelper = new WhitelistHelper();
            BrowserHelper = new BrowserHelper();
            CommonHelper = new CommonHelper();
            DWSEntriesHelper = new DWSEntriesHelper();
            GAHelper = new GAHelper();
            APIHelper = new APIHelper();
        }

        /// <summary>
        /// The one instance, made on first use.
        /// </summary>
        public static PrivacyCore Instance { get { return instance.Value; } }

        public LogHelper LogHelper { get; private set; }

        public RegistryHelper RegistryHelper { get; private set; }

        public ConfigHelper ConfigHelper { get; private set; }

        public CommonDbHelper CommonDbHelper { get; private set; }

        public TrackingHelper TrackingHelper { get; private set; }

        public WhitelistHelper WhitelistHelper { get; private set; }

        public BrowserHelper BrowserHelper { get; private set; }

        public CommonHelper CommonHelper { get; private set; }

        public DWSEntriesHelper DWSEntriesHelper { get; private set; }

        public GAHelper GAHelper { get; private set; }

        public APIHelper APIHelper { get; private set; }

        /// <summary>
        /// The program's folder under the user's local application data: the one the GalveVel
        /// parts set in Constants.LocalAppDataFolder.LocalAppDataEllaLioPath, else
        /// %LOCALAPPDATA%\EllaLio.
        /// </summary>
        internal static string LocalAppDataPath
        {
            get
            {
                string path = GalveVel.ModelHelper.Constants.LocalAppDataFolder.LocalAppDataEllaLioPath;
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\EllaLio";
                }
                return path;
            }
        }

        /// <summary>
        /// Makes sure the program's local application data folder and its EllaLioFiles folder
        /// exist and can be written; false when they cannot be made or written.
        /// </summary>
        public bool LocalAppDataValid()
        {
            try
            {
                string files = LocalAppDataPath + @"\EllaLioFiles";
                Directory.CreateDirectory(files);
                string probe = files + @"\write.check";
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "PrivacyCore => LocalAppDataValid");
                return false;
            }
        }
    }
}
