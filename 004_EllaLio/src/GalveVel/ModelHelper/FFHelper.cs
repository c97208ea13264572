using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Firefox's side of the window version's fingerprint work, done without a window: the
    /// user agent file FirefoxTemp.txt that the extension reads, the plugin DLLs copied into
    /// "%APPDATA%\Mozilla\Plugins", and the extension check. The settings window does the same
    /// with its dialogs; this helper only reports, and its callers turn the setting off.
    /// </summary>
    public class FFHelper
    {
        /// <summary>
        /// The Path of Firefox's default profile in profiles.ini (for example
        /// "Profiles/abc.default"), or "" when there is none.
        /// </summary>
        public string ReadFirefoxProfile()
        {
            try
            {
                return Priroto.ModelHelper.ClearCacheHelper.ReadFirefoxProfile();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ReadFirefoxProfile");
                return "";
            }
        }

        /// <summary>
        /// True when the default profile holds the extension file (Config FF_Extn_File) and
        /// extensions.json doesn't mark it inactive.
        /// </summary>
        public bool Is_FF_Extn_Install()
        {
            try
            {
                string profile = ReadFirefoxProfile();
                if (string.IsNullOrEmpty(profile))
                {
                    return false;
                }
                string extensionFile = new Priroto.ModelHelper.ConfigKeyHelper().GetAppValue("FF_Extn_File");
                string profileFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "firefox", "Profiles", profile.Split('/')[1]);
                if (string.IsNullOrEmpty(extensionFile) || !File.Exists(Path.Combine(profileFolder, "extensions", extensionFile)))
                {
                    return false;
                }
                string extensionsJson = Path.Combine(profileFolder, "extensions.json");
                if (!File.Exists(extensionsJson))
                {
                    return true;
                }
                string name = Path.GetFileName(extensionFile).Split('.')[0];
                JToken addons = JObject.Parse(File.ReadAllText(extensionsJson))["addons"];
                foreach (JObject addon in (addons ?? new JArray()).OfType<JObject>())
                {
                    if (addon.First != null && addon.First.ToString().Contains(name) && addon["active"] != null)
                    {
                        return addon["active"].ToString().ToLower() != "false";
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "Is_FF_Extn_Install");
                return false;
            }
        }

        /// <summary>
        /// On start: a new user agent and one to three plugins from Config FF_PluginPath.
        /// </summary>
        public void StartFFWorking()
        {
            AutoUpdateFF();
            InstallPlugins(new Random().Next(1, 4));
        }

        /// <summary>
        /// On each timer tick: a new user agent, eight random letters and digits, "-" and the
        /// current minute.
        /// </summary>
        public void AutoUpdateFF()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            Random random = new Random();
            string userAgent = new string(Enumerable.Repeat(chars, 8).Select(s => s[random.Next(s.Length)]).ToArray());
            WriteUserAgent(userAgent + "-" + DateTime.Now.Minute.ToString(), "True");
        }

        /// <summary>
        /// Clears the user agent (automatic again) and removes the plugins copied from
        /// FF_PluginPath.
        /// </summary>
        public void RestoreDefaultFF()
        {
            WriteUserAgent("", "True");
            try
            {
                RemovePlugins(new Priroto.ModelHelper.ConfigKeyHelper().GetAppValue("FF_PluginPath"));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RestoreDefaultFF");
            }
        }

        /// <summary>
        /// Writes FirefoxTemp.txt under the parent of TEMP as the settings window does.
        /// </summary>
        private void WriteUserAgent(string userAgent, string isUAAuto)
        {
            try
            {
                string folder = Directory.GetParent(Environment.GetEnvironmentVariable("TEMP")).FullName + "\\Ellalio\\EllaLioFiles";
                Directory.CreateDirectory(folder);
                EllaLio.FirefoxFileSupport file = new EllaLio.FirefoxFileSupport { UA = userAgent, IsUAAuto = isUAAuto };
                File.WriteAllText(folder + "\\FirefoxTemp.txt", JsonConvert.SerializeObject(file));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "WriteUserAgentFF");
            }
        }

        /// <summary>
        /// Replaces the copied plugins with count DLLs picked at random from FF_PluginPath.
        /// </summary>
        private void InstallPlugins(int count)
        {
            try
            {
                string source = new Priroto.ModelHelper.ConfigKeyHelper().GetAppValue("FF_PluginPath");
                if (!Directory.Exists(source))
                {
                    return;
                }
                string target = RemovePlugins(source);
                Directory.CreateDirectory(target);
                Random random = new Random();
                foreach (string dll in Directory.GetFiles(source, "*.dll").OrderBy(d => random.Next()).Take(count))
                {
                    File.Copy(dll, Path.Combine(target, Path.GetFileName(dll)), true);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "InstallPluginsFF");
            }
        }

        /// <summary>
        /// Deletes from "%APPDATA%\Mozilla\Plugins" the DLLs whose names are in source; returns
        /// that folder.
        /// </summary>
        private string RemovePlugins(string source)
        {
            string target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Plugins");
            if (Directory.Exists(target) && Directory.Exists(source))
            {
                HashSet<string> names = new HashSet<string>(Directory.GetFiles(source, "*.dll", SearchOption.AllDirectories).Select(Path.GetFileName), StringComparer.OrdinalIgnoreCase);
                foreach (string dll in Directory.GetFiles(target, "*.dll", SearchOption.AllDirectories).Where(d => names.Contains(Path.GetFileName(d))))
                {
                    File.Delete(dll);
                }
            }
            return target;
        }
    }
}
