// Stand-in for CefSharp's IJavascriptObjectRepository and its implementation: it keeps the objects
// registered for the page. With no page, BindObject plays the page's CefSharp.BindObjectAsync(name).
using System;
using System.Collections.Generic;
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
        /// Registers objectToBind under name; a name can be registered once.
        /// </summary>
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);

        /// <summary>
        /// True when name is registered.
        /// </summary>
        bool IsBound(string name);
    }

    /// <summary>
    /// Keeps the registered objects of one browser.
    /// </summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private class Entry
        {
            public object Value;
            public bool IsAsync;
            public BindingOptions Options;
            public bool BoundInPage;
        }

        private readonly Dictionary<string, Entry> objects = new Dictionary<string, Entry>();

        /// <inheritdoc/>
        public event EventHandler<JavascriptBindingEventArgs> ResolveObject;

        /// <inheritdoc/>
        public event EventHandler<JavascriptBindingCompleteEventArgs> ObjectBoundInJavascript;

        /// <inheritdoc/>
        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("A bound object needs a name.", nameof(name));
            }

            if (objectToBind == null)
            {
                throw new ArgumentNullException(nameof(objectToBind));
            }

            if (!isAsync && !CefSharpSettings.WcfEnabled)
            {
                throw new InvalidOperationException("A synchronous bound object needs CefSharpSettings.WcfEnabled.");
            }

            lock (objects)
            {
                if (objects.ContainsKey(name))
                {
                    throw new ArgumentException("An object is already registered as " + name + ".", nameof(name));
                }

                objects[name] = new Entry { Value = objectToBind, IsAsync = isAsync, Options = options ?? BindingOptions.DefaultBinder };
            }
        }

        /// <inheritdoc/>
        public bool IsBound(string name)
        {
            lock (objects)
            {
                return name != null && objects.ContainsKey(name);
            }
        }

        /// <summary>
        /// The object registered under name, or null.
        /// </summary>
        public object GetObject(string name)
        {
            lock (objects)
            {
                return name != null && objects.TryGetValue(name, out var entry) ? entry.Value : null;
            }
        }

        /// <summary>
        /// Does what the page's CefSharp.BindObjectAsync(name) does: raises ResolveObject when the name is not
        /// registered, then binds the object and raises ObjectBoundInJavascript. Returns false when nothing
        /// got registered under name.
        /// </summary>
        public bool BindObject(string name)
        {
            if (!IsBound(name))
            {
                ResolveObject?.Invoke(this, new JavascriptBindingEventArgs(this, name));
            }

            bool alreadyBound;
            lock (objects)
            {
                if (name == null || !objects.TryGetValue(name, out var entry))
                {
                    return false;
                }

                alreadyBound = entry.BoundInPage;
                entry.BoundInPage = true;
            }

            ObjectBoundInJavascript?.Invoke(this, new JavascriptBindingCompleteEventArgs(this, name, alreadyBound));
            return true;
        }
    }
}
