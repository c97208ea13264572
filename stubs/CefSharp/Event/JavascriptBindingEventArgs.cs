// Stand-in for CefSharp.Event's JavascriptBindingEventArgs and JavascriptBindingCompleteEventArgs.
// With no page nothing binds here, so neither is raised.
using System;

namespace CefSharp.Event
{
    /// <summary>
    /// The page asks for an object that is not registered yet.
    /// </summary>
    public class JavascriptBindingEventArgs : EventArgs
    {
        /// <summary>
        /// Name the page asked for.
        /// </summary>
        public string ObjectName { get; }
    }

    /// <summary>
    /// An object was bound in the page.
    /// </summary>
    public class JavascriptBindingCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Name of the bound object.
        /// </summary>
        public string ObjectName { get; }
    }
}
