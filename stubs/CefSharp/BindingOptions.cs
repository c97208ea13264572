// Stand-in for CefSharp's BindingOptions: how a bound object's calls are converted and intercepted.
using CefSharp.ModelBinding;

namespace CefSharp
{
    /// <summary>
    /// Options of one bound object.
    /// </summary>
    public class BindingOptions
    {
        /// <summary>
        /// Options with the DefaultBinder and no interceptor.
        /// </summary>
        public static BindingOptions DefaultBinder => new BindingOptions { Binder = new DefaultBinder() };

        /// <summary>
        /// Converts the page's arguments; null passes them unchanged.
        /// </summary>
        public IBinder Binder { get; set; }

        /// <summary>
        /// Wraps every call; null calls the method directly.
        /// </summary>
        public IMethodInterceptor MethodInterceptor { get; set; }
    }
}
