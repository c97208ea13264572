using System;
using CefSharp;

namespace EllaLio.CefHandler
{
    /// <summary>
    /// Keeps pop-ups out of the app's windows: a link the page opens in a new window goes to the
    /// user's default browser instead.
    /// </summary>
    public class CefLifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// Opens the target address in the default browser and cancels the pop-up.
        /// </summary>
        public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
                                  WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo,
                                  IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(targetUrl))
                {
                    PrivacyCore.PrivacyCore.Instance.BrowserHelper.LaunchBrowserForSearch(targetUrl);
                }
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex, "OnBeforePopup");
            }
            return true;
        }

        /// <summary>
        /// Nothing to do once the browser exists.
        /// </summary>
        public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        /// <summary>
        /// The default closing is used.
        /// </summary>
        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            return false;
        }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }
    }
}
