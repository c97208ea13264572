using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Reads the installer's values under HKLM ...\Uninstall\EllaLio (or its Wow6432Node twin).
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// Opens the program's uninstall key for reading; null when neither form exists.
        /// </summary>
        public static RegistryKey InitializeRegistry()
        {
            try
            {
                return Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallEllaLioPath)
                    ?? Registry.LocalMachine.OpenSubKey(Constants.RegistryPath.UninstallEllaLioPathWow64);
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RegistryHelper => InitializeRegistry");
                return null;
            }
        }

        /// <summary>
        /// Fills each entry of the dictionary with the value of the same name under the key; an
        /// entry whose value is missing keeps what it held.
        /// </summary>
        public void ReadRegistryKey(ref Dictionary<string, string> keys, RegistryKey registryKey)
        {
            try
            {
                if (keys == null || registryKey == null)
                    return;
                foreach (string name in keys.Keys.ToList())
                {
                    object value = registryKey.GetValue(name);
                    if (value != null)
                        keys[name] = Convert.ToString(value);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "RegistryHelper => ReadRegistryKey");
            }
        }
    }
}
