// Stand-in for CefSharp's CefSharpSettings: process-wide options, kept as set.
namespace CefSharp
{
    /// <summary>
    /// Process-wide options read when objects are bound.
    /// </summary>
    public static class CefSharpSettings
    {
        /// <summary>
        /// Allows synchronous (non-async) bound objects, which CefSharp carries over WCF.
        /// </summary>
        public static bool WcfEnabled { get; set; }
    }
}
