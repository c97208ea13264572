// Stand-in for CefSharp's IJavascriptObjectRepository and its implementation. With no page, nothing
// asks for or binds an object, so the events are never raised and registering keeps nothing.
using System;
using CefSharp.Event;

namespace CefSharp
{
    /// <summary>
    /// Objects a browser's page can bind to.
    /// </summary>
    public interface IJavascriptObjectRepository
    {
        /// <summary>
        /// Raised when the page asks for a name that is not registered, so the handler can register it.
        /// </summary>
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;

        /// <summary>
        /// Raised when an object has been bound in the page.
        /// </summary>
        event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript;

        /// <summary>
        /// Registers objectToBind under name for the page.
        /// </summary>
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
    }

    /// <summary>
    /// The registered objects of one browser.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        /// <inheritdoc/>
        public event EventHandler<JavascriptBindingEventArgs> ResolveObject
        {
            add { }
            remove { }
        }

        /// <inheritdoc/>
        public event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript
        {
            add { }
            remove { }
        }

        /// <inheritdoc/>
        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
        }
    }
}
