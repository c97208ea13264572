// Stand-in for CefSharp's CefErrorCode: the network error codes EllaLio checks (values as Chromium's net errors).
namespace CefSharp
{
    /// <summary>
    /// Error code of a failed load.
    /// </summary>
    public enum CefErrorCode
    {
        /// <summary>No error.</summary>
        None = 0,
        /// <summary>The load was aborted, for example by a new navigation.</summary>
        Aborted = -3,
        /// <summary>The connection was aborted.</summary>
        ConnectionAborted = -103,
    }
}
