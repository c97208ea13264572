using System;
using System.Windows.Forms;
using PrivacyCore;

namespace EllaLio.CefHelper
{
    /// <summary>
    /// Class to call function from the JavaScript present in HTML
    /// </summary>
    public class CefBoundObject
    {
        Index MainForm;
        public CefBoundObject(Index main)
        {
            this.MainForm = main;
        }
        /// <summary>
        /// Function used to set text to clipboard from the javascript
        /// </summary>
        /// <param name="text">text to set in clipboard</param>
        public void SetTextToClipboard(string text)
        {
            try
            {
                // Any exception from the clipboard call is logged and swallowed, so the JavaScript
                // caller never sees a failure.
                MainForm.Dispatcher.Invoke(() => Clipboard.SetText(text));
            }
            catch (Exception ex)
            {
                PrivacyCore.PrivacyCore.Instance?.LogHelper?.Logger?.Error(ex);
            }
        }
    }
}
