// Stand-in for CefSharp's LoadingStateChangedEventArgs and LoadErrorEventArgs.
using System;

namespace CefSharp
{
    /// <summary>
    /// Tells that a load started or ended.
    /// </summary>
    public class LoadingStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one change.
        /// </summary>
        public LoadingStateChangedEventArgs(IBrowser browser, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        /// <summary>
        /// The browser that loads.
        /// </summary>
        public IBrowser Browser { get; }

        /// <summary>
        /// True while loading, false once the load ended.
        /// </summary>
        public bool IsLoading { get; }
    }

    /// <summary>
    /// Tells that a load failed.
    /// </summary>
    public class LoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one failed load.
        /// </summary>
        public LoadErrorEventArgs(IBrowser browser, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        /// <summary>
        /// The browser whose load failed.
        /// </summary>
        public IBrowser Browser { get; }

        /// <summary>
        /// Why it failed.
        /// </summary>
        public CefErrorCode ErrorCode { get; }

        /// <summary>
        /// The error as text.
        /// </summary>
        public string ErrorText { get; }

        /// <summary>
        /// The address that failed.
        /// </summary>
        public string FailedUrl { get; }
    }
}
