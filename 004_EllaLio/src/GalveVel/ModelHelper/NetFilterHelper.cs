using System;
using System.Diagnostics;

namespace GalveVel.ModelHelper
{
    /// <summary>
    /// Starts the filter process that records tracking attempts, as the settings window's switch
    /// does.
    /// </summary>
    public class NetFilterHelper
    {
        /// <summary>
        /// Starts Config NetfilterExe unless a process named EllaLioFilter already runs.
        /// </summary>
        public void StartNetFiletrWorking()
        {
            try
            {
                if (Process.GetProcessesByName("EllaLioFilter").Length == 0)
                {
                    string netfilterExe = new Priroto.ModelHelper.ConfigKeyHelper().GetAppValue("NetfilterExe");
                    if (!string.IsNullOrEmpty(netfilterExe))
                    {
                        Process.Start(netfilterExe);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StartNetFiletrWorking");
            }
        }
    }
}
