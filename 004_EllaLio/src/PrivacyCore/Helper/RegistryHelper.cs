using System;
using Microsoft.Win32;
using Priroto.EllaLio.Helper;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The program's registry values: per user under HKCU
    /// Software\Microsoft\Windows\CurrentVersion\Uninstall\TimenVersion, per install under the
    /// HKLM uninstall key EllaLio that the installer writes (GalveVel.ModelHelper.Helper's key).
    /// </summary>
    public class RegistryHelper
    {
        /// <summary>
        /// A value of the HKCU TimenVersion key; null when the key or the value is missing.
        /// </summary>
        public object GetHKCUKeyValue(string name)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioTimeVersionPath))
                {
                    return key?.GetValue(name);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "RegistryHelper => GetHKCUKeyValue");
                return null;
            }
        }

        /// <summary>
        /// Writes a value of the HKCU TimenVersion key, making the key when it is missing. Null
        /// is written as "". False when the write fails.
        /// </summary>
        public bool SaveHKCUKeyValue(string name, object value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioTimeVersionPath))
                {
                    key.SetValue(name, value ?? string.Empty);
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "RegistryHelper => SaveHKCUKeyValue");
                return false;
            }
        }

        /// <summary>
        /// A value of the HKLM uninstall key EllaLio (or its Wow6432Node twin); null when the key
        /// or the value is missing.
        /// </summary>
        public object GetHKLMKeyValue(string name)
        {
            try
            {
                using (RegistryKey key = OpenHKLM())
                {
                    return key?.GetValue(name);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "RegistryHelper => GetHKLMKeyValue");
                return null;
            }
        }

        /// <summary>
        /// Writes a value of the HKLM uninstall key through GalveVel.ModelHelper.Helper (needs
        /// the rights the installer had). False when the key is missing or the write fails.
        /// </summary>
        public bool SaveHKLMKeyValue(string name, string value)
        {
            try
            {
                using (RegistryKey key = GalveVel.ModelHelper.Helper.WriteRegistryKey())
                {
                    if (key == null)
                    {
                        return false;
                    }
                    key.SetValue(name, value ?? string.Empty);
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "RegistryHelper => SaveHKLMKeyValue");
                return false;
            }
        }

        /// <summary>
        /// True when the install left its HKLM key with a database path and the HKCU
        /// TimenVersion key can be opened or made.
        /// </summary>
        public bool RegistryValid()
        {
            try
            {
                using (RegistryKey machine = OpenHKLM())
                {
                    if (machine == null || string.IsNullOrWhiteSpace(Convert.ToString(machine.GetValue("DBRelativePath"))))
                    {
                        return false;
                    }
                }
                using (RegistryKey user = Registry.CurrentUser.CreateSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioTimeVersionPath))
                {
                    return user != null;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "RegistryHelper => RegistryValid");
                return false;
            }
        }

        private static RegistryKey OpenHKLM()
        {
            return Registry.LocalMachine.OpenSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPath)
                ?? Registry.LocalMachine.OpenSubKey(GalveVel.ModelHelper.Constants.RegistryPath.UninstallEllaLioPathWow64);
        }
    }
}
