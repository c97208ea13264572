// Stand-in for CefSharp's Cef class (CefSharp.Core): start and end of the Chromium engine.
// There is no engine here; it only keeps whether it was started and with which settings.
namespace CefSharp
{
    /// <summary>
    /// Global start and end of the (absent) Chromium engine.
    /// </summary>
    public static class Cef
    {
        /// <summary>
        /// True between a successful Initialize and Shutdown.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The settings passed to Initialize, or null before it.
        /// </summary>
        public static CefSettingsBase Settings { get; private set; }

        /// <summary>
        /// Starts the engine once; a second call while it runs returns false, as CEF allows one start per process.
        /// </summary>
        public static bool Initialize(CefSettingsBase settings)
        {
            if (IsInitialized)
            {
                return false;
            }

            Settings = settings;
            IsInitialized = true;
            return true;
        }

        /// <summary>
        /// Ends the engine; must be called before the process ends.
        /// </summary>
        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }
}
