// Stand-in for CefSharp's CefSettingsBase (CefSharp.Core): engine settings, kept but not applied (no engine).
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
    }
}
