using System;
using CefSharp;

namespace EllaLio.CefHandler
{
    /// <summary>
    /// Keeps the browser's own context menu (back, reload, view source...) off the app's pages:
    /// the menu is emptied before it shows, so none appears.
    /// </summary>
    public class CefCustomMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// Removes every item, so no menu is shown.
        /// </summary>
        public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            try
            {
                model.Clear();
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "OnBeforeContextMenu");
            }
        }

        /// <summary>
        /// No command is handled here.
        /// </summary>
        public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        /// <summary>
        /// Nothing to clean up.
        /// </summary>
        public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame)
        {
        }

        /// <summary>
        /// The (empty) default menu is used.
        /// </summary>
        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }
    }
}
