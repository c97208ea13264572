// Stand-in for CefSharp's IWebBrowser: what a browser control offers to handlers and to WebBrowserExtensions.
using System;

namespace CefSharp
{
    /// <summary>
    /// A browser control (ChromiumWebBrowser).
    /// </summary>
    public interface IWebBrowser : IDisposable
    {
        /// <summary>
        /// Raised when a load starts and when it ends.
        /// </summary>
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        /// <summary>
        /// Raised when a load fails.
        /// </summary>
        event EventHandler<LoadErrorEventArgs> LoadError;

        /// <summary>
        /// Objects the page can bind to.
        /// </summary>
        IJavascriptObjectRepository JavascriptObjectRepository { get; }

        /// <summary>
        /// True once the underlying browser exists.
        /// </summary>
        bool IsBrowserInitialized { get; }

        /// <summary>
        /// The last address loaded.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Handler of the page's context menu.
        /// </summary>
        IContextMenuHandler MenuHandler { get; set; }

        /// <summary>
        /// Handler of pop-ups and of the browser's creation and closing.
        /// </summary>
        ILifeSpanHandler LifeSpanHandler { get; set; }

        /// <summary>
        /// Handler of drags and of the page's draggable regions.
        /// </summary>
        IDragHandler DragHandler { get; set; }

        /// <summary>
        /// Loads an address.
        /// </summary>
        void Load(string url);

        /// <summary>
        /// The underlying browser, or null before it is initialized.
        /// </summary>
        IBrowser GetBrowser();
    }
}
