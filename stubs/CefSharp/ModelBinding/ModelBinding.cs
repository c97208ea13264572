// Stand-in for CefSharp.ModelBinding: IMethodInterceptor, IBinder and DefaultBinder.
using System;

namespace CefSharp.ModelBinding
{
    /// <summary>
    /// Wraps every call from the page to a bound object's method.
    /// </summary>
    public interface IMethodInterceptor
    {
        /// <summary>
        /// Runs method (the bound call) and returns its result.
        /// </summary>
        object Intercept(Func<object> method, string methodName);
    }

    /// <summary>
    /// Turns a value sent by the page into the .NET type a bound method takes (with no page, nothing is sent).
    /// </summary>
    public interface IBinder
    {
    }

    /// <summary>
    /// The binder CefSharp uses unless told otherwise.
    /// </summary>
    public class DefaultBinder : IBinder
    {
    }
}
