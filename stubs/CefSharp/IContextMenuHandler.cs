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
        /// <summary>Number of items.</summary>
        int Count { get; }

        /// <summary>Removes every item.</summary>
        bool Clear();
    }

    /// <summary>
    /// Ends a menu shown by RunContextMenu.
    /// </summary>
    public interface IRunContextMenuCallback
    {
        /// <summary>Closes the menu with no command.</summary>
        void Cancel();

        /// <summary>Closes the menu with a chosen command.</summary>
        void Continue(CefMenuCommand commandId, CefEventFlags eventFlags);
    }

    /// <summary>
    /// Menu commands (values as CEF's).
    /// </summary>
    public enum CefMenuCommand
    {
        /// <summary>No command.</summary>
        NotFound = -1,
        /// <summary>Back.</summary>
        Back = 100,
        /// <summary>Forward.</summary>
        Forward = 101,
        /// <summary>Reload.</summary>
        Reload = 102,
        /// <summary>Print.</summary>
        Print = 131,
        /// <summary>View source.</summary>
        ViewSource = 132,
        /// <summary>Copy.</summary>
        Copy = 111,
        /// <summary>Paste.</summary>
        Paste = 112,
        /// <summary>Select all.</summary>
        SelectAll = 115,
    }

    /// <summary>
    /// Keys and buttons held when a command was chosen.
    /// </summary>
    [System.Flags]
    public enum CefEventFlags : uint
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Shift.</summary>
        ShiftDown = 2,
        /// <summary>Control.</summary>
        ControlDown = 4,
        /// <summary>Alt.</summary>
        AltDown = 8,
    }
}
