using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Priroto.EllaLio.Helper;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// Small services of the program: the internet check, e-mail check, the OS description, the
    /// protection timer's random interval and ending a process.
    /// </summary>
    public class CommonHelper
    {
        /// <summary>
        /// The protection timer's interval is drawn from MinProtectionMinutes to
        /// MaxProtectionMinutes, so tracking IDs do not change on a guessable beat.
        /// </summary>
        private const int MinProtectionMinutes = 30;
        private const int MaxProtectionMinutes = 60;

        private static readonly Random random = new Random();

        /// <summary>
        /// True when the internet can be reached (GalveVel.ModelHelper.Helper's check).
        /// </summary>
        public bool CheckForInternetConnection()
        {
            return GalveVel.ModelHelper.Helper.CheckForInternetConnection();
        }

        /// <summary>
        /// Minutes until the next tracking ID change, at random from 30 to 60.
        /// </summary>
        public int GetProtectionRandomMinutes()
        {
            lock (random)
            {
                return random.Next(MinProtectionMinutes, MaxProtectionMinutes + 1);
            }
        }

        /// <summary>
        /// True for a well-formed e-mail address (GalveVel.ModelHelper.Helper's check).
        /// </summary>
        public bool EmailValid(string email)
        {
            return GalveVel.ModelHelper.Helper.IsEmailValid(email);
        }

        /// <summary>
        /// The Windows edition and bitness, e.g. "Windows 10 Pro 64-bit"; the runtime's OS
        /// description where the registry does not name one.
        /// </summary>
        public string GetOSInfo()
        {
            string bits = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    string name = Convert.ToString(key?.GetValue("ProductName"));
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        return name + " " + bits;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Warn(ex, "CommonHelper => GetOSInfo");
            }
            return Environment.OSVersion.VersionString + " " + bits;
        }

        /// <summary>
        /// Ends every process of the program named by a path or process name (as
        /// BrowserHelper.IsBrowserAlreadyRunning gives it). False when one could not be ended.
        /// </summary>
        public bool KillProcess(string process)
        {
            bool allEnded = true;
            try
            {
                string name = Path.GetFileNameWithoutExtension((process ?? string.Empty).Trim());
                foreach (Process running in Process.GetProcessesByName(name))
                {
                    try
                    {
                        running.Kill();
                        running.WaitForExit(2000);
                    }
                    catch (Exception ex)
                    {
                        allEnded = false;
                        NLogHelper.Logger?.Warn(ex, "CommonHelper => KillProcess");
                    }
                    finally
                    {
                        running.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.Logger?.Error(ex, "CommonHelper => KillProcess");
                return false;
            }
            return allEnded;
        }
    }
}
