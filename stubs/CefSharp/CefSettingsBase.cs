// Stand-in for CefSharp's CefSettingsBase (CefSharp.Core): engine settings, kept but not applied (no engine).
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// Settings handed to Cef.Initialize.
    /// </summary>
    public abstract class CefSettingsBase
    {
        /// <summary>
        /// Folder for the browser cache and cookies; empty keeps them in memory.
        /// </summary>
        public string CachePath { get; set; }

        /// <summary>
        /// Parent folder of every cache path.
        /// </summary>
        public string RootCachePath { get; set; }

        /// <summary>
        /// Locale of the engine's own strings, such as "en-US".
        /// </summary>
        public string Locale { get; set; }

        /// <summary>
        /// User agent sent with every request.
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// Path of the engine's debug log.
        /// </summary>
        public string LogFile { get; set; }

        /// <summary>
        /// Command line switches for the engine (name to value; empty value for a plain flag).
        /// </summary>
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }
}
