// Stand-in for CefSharp.Event's JavascriptBindingEventArgs and JavascriptBindingCompleteEventArgs.
using System;

namespace CefSharp.Event
{
    /// <summary>
    /// The page asks for an object that is not registered yet.
    /// </summary>
    public class JavascriptBindingEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a request of one object.
        /// </summary>
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        /// <summary>
        /// The repository to register the object in.
        /// </summary>
        public IJavascriptObjectRepository ObjectRepository { get; }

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
        /// Creates the arguments for one bound object.
        /// </summary>
        public JavascriptBindingCompleteEventArgs(IJavascriptObjectRepository objectRepository, string name, bool alreadyBound)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
            AlreadyBound = alreadyBound;
        }

        /// <summary>
        /// The repository that holds the object.
        /// </summary>
        public IJavascriptObjectRepository ObjectRepository { get; }

        /// <summary>
        /// Name of the bound object.
        /// </summary>
        public string ObjectName { get; }

        /// <summary>
        /// True when the page had bound it before.
        /// </summary>
        public bool AlreadyBound { get; }
    }
}
