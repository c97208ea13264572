// Stand-in for CefSharp's Cef class (CefSharp.Core): start and end of the Chromium engine.
// There is no engine here, so neither call has anything to do.
namespace CefSharp
{
    /// <summary>
    /// Global start and end of the (absent) Chromium engine.
    /// </summary>
    public static class Cef
    {
        /// <summary>
        /// Starts the engine with settings; must be called before the first browser is made.
        /// </summary>
        public static void Initialize(CefSettingsBase settings)
        {
        }

        /// <summary>
        /// Ends the engine; must be called before the process ends.
        /// </summary>
        public static void Shutdown()
        {
        }
    }
}
