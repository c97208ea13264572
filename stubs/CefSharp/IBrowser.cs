// Stand-in for CefSharp's IBrowser and IFrame, with a plain in-memory browser and frame (no engine, no page).
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// The browser behind a control.
    /// </summary>
    public interface IBrowser
    {
        /// <summary>
        /// True for a pop-up window's browser.
        /// </summary>
        bool IsPopup { get; }

        /// <summary>
        /// The top-level frame.
        /// </summary>
        IFrame MainFrame { get; }
    }

    /// <summary>
    /// A frame of a page.
    /// </summary>
    public interface IFrame
    {
        /// <summary>
        /// True for the top-level frame.
        /// </summary>
        bool IsMain { get; }

        /// <summary>
        /// The address shown in the frame.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// Runs script in the frame without waiting for a result.
        /// </summary>
        void ExecuteJavaScriptAsync(string code);
    }

    /// <summary>
    /// Plain stand-in for a Chromium browser: it has one main frame and no page.
    /// </summary>
    public class StandInBrowser : IBrowser
    {
        /// <summary>
        /// Creates a browser; pop-ups are never made by the stand-in, so isPopup is false for controls.
        /// </summary>
        public StandInBrowser(bool isPopup)
        {
            IsPopup = isPopup;
            MainFrame = new StandInFrame();
        }

        /// <inheritdoc/>
        public bool IsPopup { get; }

        /// <inheritdoc/>
        public IFrame MainFrame { get; }
    }

    /// <summary>
    /// Plain stand-in for a frame: it records the address navigated to and every script sent to it.
    /// </summary>
    public class StandInFrame : IFrame
    {
        private readonly List<string> executedScripts = new List<string>();

        /// <inheritdoc/>
        public bool IsMain => true;

        /// <inheritdoc/>
        public string Url { get; set; }

        /// <summary>
        /// Scripts sent to this frame, oldest first.
        /// </summary>
        public IReadOnlyList<string> ExecutedScripts
        {
            get
            {
                lock (executedScripts)
                {
                    return executedScripts.ToArray();
                }
            }
        }

        /// <inheritdoc/>
        public void ExecuteJavaScriptAsync(string code)
        {
            lock (executedScripts)
            {
                executedScripts.Add(code);
            }
        }
    }
}
