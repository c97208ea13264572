using System;
using System.Linq;
using Microsoft.Win32;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Changes Internet Explorer's user agent for the window version's fingerprint timer, as the
    /// settings window does: one value under HKCU "...\User Agent\Post Platform" whose name is the
    /// token IE adds to its user agent string.
    /// </summary>
    public class IEHelper
    {
        /// <summary>
        /// The key whose value names IE appends to its user agent.
        /// </summary>
        public const string PostPlatformKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform";

        /// <summary>
        /// Replaces the stored tokens with a new one: eight random letters and digits, " - " and
        /// the current minute, for example "aB3dE9xZ - 42".
        /// </summary>
        public void ChangeUserAgentIE()
        {
            try
            {
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
                Random random = new Random();
                string token = new string(Enumerable.Repeat(chars, 8).Select(s => s[random.Next(s.Length)]).ToArray());
                using (RegistryKey key = OpenPostPlatform())
                {
                    foreach (string name in key.GetValueNames())
                    {
                        key.DeleteValue(name);
                    }
                    key.SetValue(token + " - " + DateTime.Now.Minute.ToString(), "IEAK");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ChangeUserAgentIE");
            }
        }

        /// <summary>
        /// Removes every token, so IE sends its own user agent again (PrivacySDK does that work).
        /// </summary>
        public void deleteAllUseragentsForIE()
        {
            PrivacySDK.PrivacySDK.Instance.BrowserExtensionHelper.IERestoreToDefault();
        }

        private static RegistryKey OpenPostPlatform()
        {
            return Registry.CurrentUser.OpenSubKey(PostPlatformKey, true) ?? Registry.CurrentUser.CreateSubKey(PostPlatformKey);
        }
    }
}
