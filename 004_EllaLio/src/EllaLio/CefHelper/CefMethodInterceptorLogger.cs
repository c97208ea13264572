using System;
using CefSharp;
using CefSharp.ModelBinding;

namespace EllaLio.CefHelper
{
    /// <summary>
    /// Passes every call from the HTML browser to C# straight through
    /// </summary>
    public class CefMethodInterceptorLogger : IMethodInterceptor
    {
        object IMethodInterceptor.Intercept(Func<object> method, string methodName)
        {
            // Runs the bound method unchanged and returns its result; no logging or error handling
            // happens here despite the class name.
            return method();
        }
    }
}
