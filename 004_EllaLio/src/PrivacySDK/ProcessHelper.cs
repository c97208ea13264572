using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using ConfigKey = PrivacyCore.Models.Constants.ConfigKey;

namespace PrivacySDK
{
    /// <summary>
    /// Starts and ends the tracking filter process (EllaLioFilter.exe) and registers the program
    /// to start with Windows.
    /// </summary>
    public class ProcessHelper
    {
        /// <summary>
        /// Name the filter process runs under; it is found and ended by this name.
        /// </summary>
        private const string FilterProcessName = "EllaLioFilter";

        /// <summary>
        /// Starts the filter unless a process named EllaLioFilter already runs, so calling it
        /// again (as the tracking timer does every minute) keeps one copy alive. The executable is
        /// Config NetfilterExe, by default &lt;install folder&gt;\NetFilter\EllaLioFilter.exe.
        /// While tracking detection (Config GlobalFGChangesNetFilter) does not read as true, as the
        /// settings tab and the privacy score read it, the filter is stopped instead.
        /// </summary>
        public void StartFilter()
        {
            try
            {
                bool.TryParse(PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue(ConfigKey.GlobalFGChangesNetFilter), out bool isTrackingDetection);
                if (!isTrackingDetection)
                {
                    StopFilter();
                    return;
                }
                if (Process.GetProcessesByName(FilterProcessName).Length > 0)
                {
                    return;
                }
                string path = PrivacyCore.PrivacyCore.Instance?.ConfigHelper?.GetValue("NetfilterExe");
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetFilter", "EllaLioFilter.exe");
                }
                Process.Start(new ProcessStartInfo(path)
                {
                    WorkingDirectory = Path.GetDirectoryName(path),
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }

        /// <summary>
        /// Ends every process named EllaLioFilter; one that can't be ended is logged and the rest
        /// still are.
        /// </summary>
        public void StopFilter()
        {
            foreach (Process process in Process.GetProcessesByName(FilterProcessName))
            {
                try
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                catch (Exception ex)
                {
                    PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
                }
                finally
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Stores the choice (Config startEllaLioAtBoot) and, in the background, registers or
        /// removes the start with Windows: a Run value on XP and Vista, else the scheduled task
        /// \Microsoft\Windows\EllaLio\EllaLioStart made from EllaLioStart.xml.
        /// </summary>
        public void ExecuteAppStartAtSystemBootSettingFunctionality(bool isTrue)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        PrivacyCore.PrivacyCore.Instance.ConfigHelper.UpdateValueByKey(ConfigKey.StartEllaLioAtBoot, Convert.ToString(isTrue));
                        string machineConfig = PrivacyCore.PrivacyCore.Instance.CommonHelper.GetOSInfo() ?? string.Empty;
                        if (machineConfig.IndexOf("Windows XP", StringComparison.InvariantCultureIgnoreCase) > -1 || machineConfig.IndexOf("Vista", StringComparison.InvariantCultureIgnoreCase) > -1)
                        {
                            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", true)
                                ?? Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
                            using (key)
                            {
                                // When disabled, the value is a quote followed by a space, as the
                                // dashboard wrote it.
                                key.SetValue("EllaLio", "\"" + (isTrue ? Directory.GetCurrentDirectory() + "\\EllaLioStart.lnk\"" : " "));
                            }
                        }
                        else
                        {
                            string command = isTrue
                                ? "/K schtasks /create /xml \"" + Directory.GetCurrentDirectory() + "\\EllaLioStart.xml\" /TN \\Microsoft\\Windows\\EllaLio\\EllaLioStart /f"
                                : "/C schtasks /delete /TN \\Microsoft\\Windows\\EllaLio\\EllaLioStart /f";
                            using (Process proc = new Process())
                            {
                                proc.StartInfo = new ProcessStartInfo
                                {
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    FileName = "cmd.exe",
                                    Verb = "runas",
                                    Arguments = command
                                };
                                proc.Start();
                                if (!isTrue)
                                {
                                    proc.WaitForExit();
                                }
                                else
                                {
                                    // /K keeps cmd open after creating the task, so it is ended
                                    // after half a second.
                                    Thread.Sleep(500);
                                    proc.Kill();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Warn(ex, "ExecuteAppStartAtSystemBootSettingFunctionality");
                    }
                });
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
    }
}
