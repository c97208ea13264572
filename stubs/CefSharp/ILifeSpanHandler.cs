// Stand-in for CefSharp's ILifeSpanHandler and the types its members take.
namespace CefSharp
{
    /// <summary>
    /// Handles pop-ups and the browser's creation and closing.
    /// </summary>
    public interface ILifeSpanHandler
    {
        /// <summary>
        /// The page wants a pop-up; return true to cancel it (newBrowser null), false to let it open.
        /// </summary>
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
                           WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo,
                           IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);

        /// <summary>
        /// The browser was created.
        /// </summary>
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);

        /// <summary>
        /// The browser is asked to close; return false for the default closing.
        /// </summary>
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);

        /// <summary>
        /// The browser is about to be destroyed.
        /// </summary>
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    /// <summary>
    /// How the page wants a new window opened.
    /// </summary>
    public enum WindowOpenDisposition
    {
        /// <summary>Unknown.</summary>
        Unknown,
        /// <summary>In the current tab.</summary>
        CurrentTab,
        /// <summary>In one tab for that address.</summary>
        SingletonTab,
        /// <summary>In a new tab in front.</summary>
        NewForegroundTab,
        /// <summary>In a new tab behind.</summary>
        NewBackgroundTab,
        /// <summary>In a pop-up.</summary>
        NewPopup,
        /// <summary>In a new window.</summary>
        NewWindow,
        /// <summary>Saved to disk.</summary>
        SaveToDisk,
        /// <summary>In an off-the-record window.</summary>
        OffTheRecord,
        /// <summary>Ignored.</summary>
        IgnoreAction,
    }

    /// <summary>
    /// Size and features the page asked for its pop-up.
    /// </summary>
    public interface IPopupFeatures
    {
    }

    /// <summary>
    /// Window of a pop-up to be created.
    /// </summary>
    public interface IWindowInfo
    {
    }

    /// <summary>
    /// Settings of a pop-up's browser.
    /// </summary>
    public interface IBrowserSettings
    {
    }
}
