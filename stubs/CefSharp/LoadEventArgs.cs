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
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        /// <summary>
        /// True while loading, false once the load ended.
        /// </summary>
        public bool IsLoading { get; }
    }

    /// <summary>
    /// Tells that a load failed (the stand-in loads nothing, so no load fails).
    /// </summary>
    public class LoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Why it failed.
        /// </summary>
        public CefErrorCode ErrorCode { get; }
    }
}
