using System.Data;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace MiroTra
{
    public class MiroTra
    {

      

        [DllImport("gdi32.dll", EntryPoint = "RemoveFontResourceW", SetLastError = true)]
        public static extern int RemoveFontResource([In][MarshalAs(UnmanagedType.LPWStr)]string lpFileName);
        
        
        /// <summary>
        /// Undoes the tool's browser changes in this order: identity settings file, copied plugin
        /// DLLs, intercept row, installed fonts. Any exception stops the remaining steps, and only
        /// one log entry is written.
        /// </summary>
        public static void RestoreAllSettings()
        {
            try
            {
                string userprofilepath = "";
                userprofilepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);

                string rootPathUsrData = @"\AppData\Roaming\Mozilla\Plugins";
                string actualValuePath = userprofilepath + @"\" + rootPathUsrData;

                // The settings file is the one the program writes under the parent of TEMP; the
                // Resources path depends on the current directory, so the process must start in
                // the install folder.
                string RestoreConfigFile = System.IO.Directory.GetParent(System.Environment.GetEnvironmentVariable("TEMP")).FullName + "\\Ellalio\\EllaLioFiles\\FirefoxTemp.txt";
                string rootregPath = System.Environment.CurrentDirectory + "\\Resources\\Plugins";
                string rootRegUserData = actualValuePath;

                // A missing or unreadable file throws here, so no later step runs.
                string jsonString = File.ReadAllText(RestoreConfigFile);
                FirefoxSupportFile objData = Newtonsoft.Json.JsonConvert.DeserializeObject<FirefoxSupportFile>(jsonString);
                objData.UA = "";
                // Clears the saved user agent and sets automatic mode, stored as the string
                // "True".
                objData.IsUAAuto = "True";
                string json = JsonConvert.SerializeObject(objData);
                File.WriteAllText(RestoreConfigFile, json);

               // Now delete the copied plugin dlls from the browser's plugin folder

                if (System.IO.Directory.Exists(rootRegUserData))
                {
                    List<string> ext = new List<string>() { ".dll" };
                    // Lists the DLLs shipped under Resources\Plugins. Only copies with a matching
                    // name are deleted from the user's plugin folder.
                    IEnumerable<string> sourcePlugins = System.IO.Directory.GetFiles(rootregPath, "*.*", System.IO.SearchOption.AllDirectories)
                        .Where(s => ext.Any(e => s.EndsWith(e)));
                    IEnumerable<string> copiedPlugins = System.IO.Directory.GetFiles(rootRegUserData, "*.*", System.IO.SearchOption.AllDirectories)
                        .Where(s => ext.Any(e => s.EndsWith(e)));
                    foreach (string actualValuePath1 in copiedPlugins)
                    {
                        string substr;
                        substr = actualValuePath1.Substring(actualValuePath1.LastIndexOf("\\") + 1);
                        // This is a substring test on the full source path, so a short name such
                        // as "a.dll" also matches any path containing that text.
                        if (sourcePlugins.ToList().Any(s => s.Contains(substr)))
                            File.Delete(actualValuePath1);

                    }

                }
                ChromeInformation chromeInformation = new ChromeInformation();
                chromeInformation.PR = "true";
               
                UA_Intercept uaInterceptData = new UA_Intercept();
                 

                UA_InterceptHelper uaInterceptDbHelper = new UA_InterceptHelper(); // FirefoxData Database helper details
                uaInterceptData = uaInterceptDbHelper.SelectData();
                    // Resets the single intercept row: no user agent, plugins "1,2,3", IsRestore
                    // true, both manual flags false.
                    uaInterceptDbHelper.Insert("", "1,2,3", true,false,false);

                int result = -1;
                ConfigKeyHelper config = new ConfigKeyHelper();
                string Fontlocation = config.GetAppValue("Fonts_Path");
                string fontList = config.GetAppValue("FontList");
                // Split always returns at least one element, so the Length check always passes. An
                // empty FontList gives one empty name, whose combined path is the folder and fails
                // File.Exists.
                var FontscopiedValues = fontList.Split(',');

                if (FontscopiedValues.Length > 0)
                {
                    foreach (var fontnames in FontscopiedValues)
                    {
                        // Each font is handled after a short pause, so 10 fonts add about 1.2
                        // seconds.
                        Thread.Sleep(120);
                        string filepath = Path.Combine(Fontlocation, fontnames.ToString());

                        if (File.Exists(filepath))
                        {
                            // The return value is nonzero only when the font resource was removed.
                            result = RemoveFontResource(filepath);

                             

                            if (result != 0)
                            {
                                // Remove the copied font name from the stored font list
                                RemoveFromAppConfig(fontnames.ToString());
                            }
                        }
                    }
                }
                
                
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MiroTra_RestoreAllSettings");
            }
        }

        /// <summary>
        /// Runs after each font is unloaded and writes an empty FontList. Any failure is logged and
        /// not passed on.
        /// </summary>
        public static void RemoveFromAppConfig(string fontName)
        {
            try
            {
                ConfigKeyHelper config = new ConfigKeyHelper();
                string fontList = config.GetAppValue("FontList");

                // An unknown name gives index -1, and Remove then throws, which is logged.
                int index = fontList.IndexOf(fontName);
                // For the last name there is no following comma, so indexOfcomma is -1 and the
                // length becomes negative, which makes Remove throw.
                int indexOfcomma = fontList.IndexOf(',', index + 1);
                string removedValueFromList = string.Empty;

                   if(!String.IsNullOrEmpty(fontList))
                    removedValueFromList = fontList.Remove(index, (indexOfcomma + 1) - index);

                bool status = config.Update("FontList", "");
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MiroTra_RemoveFromAppConfig");
            }
        }
    }

    /// <summary>
    /// JSON shape of FirefoxTemp.txt. Any other properties in the file are dropped when it is
    /// written back.
    /// </summary>
    public class FirefoxSupportFile
    {

        private string _UA;
        private string _IsUAAuto;
        public FirefoxSupportFile()
        { }

        public string UA
        {
            get
            {
                return _UA;
            }

            set
            {
                _UA = value;
            }
        }

        public string IsUAAuto
        {
            get
            {
                return _IsUAAuto;
            }

            set
            {
                _IsUAAuto = value;
            }
        }
    }


    public class ChromeInformation
    {
        private string _UA;
        private string _PN;
        private string _PFN;
        private string _PD;
        private string _MD;
        private string _MS;
        private string _MT;
        private string _PR;
        private bool _IM;

        public string UA
        {
            get
            {
                return _UA;
            }

            set
            {
                _UA = value;
            }
        }
        public string PN
        {
            get
            {
                return _PN;
            }

            set
            {
                _PN = value;
            }
        }
        public string PFN
        {
            get
            {
                return _PFN;
            }

            set
            {
                _PFN = value;
            }
        }
        public string PD
        {
            get
            {
                return _PD;
            }

            set
            {
                _PD = value;
            }
        }
        public string MD
        {
            get
            {
                return _MD;
            }

            set
            {
                _MD = value;
            }
        }
        public string MS
        {
            get
            {
                return _MS;
            }

            set
            {
                _MS = value;
            }
        }
        public string MT
        {
            get
            {
                return _MT;
            }

            set
            {
                _MT = value;
            }
        }
        public string PR
        {
            get
            {
                return _PR;
            }

            set
            {
                _PR = value;
            }
        }
        public bool IM
        {
            get
            {
                return _IM;
            }

            set
            {
                _IM = value;
            }
        }

    }
}
