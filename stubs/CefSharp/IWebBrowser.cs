// Stand-in for CefSharp's IWebBrowser: what a browser control offers to handlers and to WebBrowserExtensions.
namespace CefSharp
{
    /// <summary>
    /// A browser control (ChromiumWebBrowser).
    /// </summary>
    public interface IWebBrowser
    {
        /// <summary>
        /// The underlying browser, or null before it is initialized.
        /// </summary>
        IBrowser GetBrowser();
    }
}
