using NLog;
using Priroto.EllaLio.Helper;

namespace PrivacyCore.Helper
{
    /// <summary>
    /// The program's log: the NLog logger of Priroto.EllaLio.Helper.NLogHelper, which writes
    /// EllaLioLog.txt beside the other parts' logs.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Null when the log could not be set up, so callers write Logger?.Error(...).
        /// </summary>
        public Logger Logger { get { return NLogHelper.Logger; } }
    }
}
