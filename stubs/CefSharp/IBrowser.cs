// Stand-in for CefSharp's IBrowser and IFrame, with a plain browser and frame (no engine, no page).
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
        /// Runs script in the frame without waiting for a result.
        /// </summary>
        void ExecuteJavaScriptAsync(string code);
    }

    /// <summary>
    /// Plain stand-in for a Chromium browser: it has one main frame and no page; the stand-in makes no pop-ups.
    /// </summary>
    public class StandInBrowser : IBrowser
    {
        /// <inheritdoc/>
        public bool IsPopup => false;

        /// <inheritdoc/>
        public IFrame MainFrame { get; } = new StandInFrame();
    }

    /// <summary>
    /// Plain stand-in for a frame: it keeps the address navigated to; with no page, scripts have nothing to run on.
    /// </summary>
    public class StandInFrame : IFrame
    {
        /// <summary>
        /// The address shown in the frame.
        /// </summary>
        public string Url { get; set; }

        /// <inheritdoc/>
        public void ExecuteJavaScriptAsync(string code)
        {
        }
    }
}
