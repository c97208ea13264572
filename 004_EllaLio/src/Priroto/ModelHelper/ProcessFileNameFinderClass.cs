using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Priroto.ModelHelper
{
    /// <summary>
    /// Lists the executables of the running processes, so callers can ask whether a browser such
    /// as "chrome.exe" is running before they touch its files.
    /// </summary>
    public static class ProcessFileNameFinderClass
    {
        /// <summary>
        /// The full path and the file name of every running process's executable, compared
        /// ignoring case. A process whose module can't be read (another user's, or a system one)
        /// is entered by its process name with ".exe".
        /// </summary>
        public static HashSet<string> GetAllRunningProcessFilePaths()
        {
            HashSet<string> filePaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    string path = process.MainModule.FileName;
                    filePaths.Add(path);
                    filePaths.Add(Path.GetFileName(path.Replace('\\', Path.DirectorySeparatorChar)));
                }
                catch (Exception)
                {
                    try
                    {
                        filePaths.Add(process.ProcessName + ".exe");
                    }
                    catch (Exception ex)
                    {
                        GalveVel.ModelHelper.Helper.WriteLogEntries(ex, "GetAllRunningProcessFilePaths");
                    }
                }
                finally
                {
                    process.Dispose();
                }
            }
            return filePaths;
        }
    }
}
