// Stand-in for CefSharp's IContextMenuHandler and the types its members take (the engine never opens a
// menu here: there is no page).
namespace CefSharp
{
    /// <summary>
    /// Handles the page's context menu.
    /// </summary>
    public interface IContextMenuHandler
    {
        /// <summary>
        /// Before the menu shows; clearing model shows no menu.
        /// </summary>
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        /// <summary>
        /// A menu command was chosen; return true when handled.
        /// </summary>
        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        /// <summary>
        /// The menu closed.
        /// </summary>
        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);

        /// <summary>
        /// Return true to show the menu yourself (then call callback), false for the default menu.
        /// </summary>
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    /// <summary>
    /// Where and on what the menu was asked for.
    /// </summary>
    public interface IContextMenuParams
    {
    }

    /// <summary>
    /// The menu's items.
    /// </summary>
    public interface IMenuModel
    {
        /// <summary>Removes every item.</summary>
        bool Clear();
    }

    /// <summary>
    /// Ends a menu shown by RunContextMenu.
    /// </summary>
    public interface IRunContextMenuCallback
    {
    }

    /// <summary>
    /// Menu commands (no value is named by EllaLio).
    /// </summary>
    public enum CefMenuCommand
    {
    }

    /// <summary>
    /// Keys and buttons held when a command was chosen (no value is named by EllaLio).
    /// </summary>
    [System.Flags]
    public enum CefEventFlags : uint
    {
    }
}
