// Stand-in for CefSharp.ModelBinding: IMethodInterceptor, IBinder and DefaultBinder (argument conversion for bound methods).
using System;
using System.Globalization;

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
    /// Turns a value sent by the page into the .NET type a bound method takes.
    /// </summary>
    public interface IBinder
    {
        /// <summary>
        /// Converts obj to modelType.
        /// </summary>
        object Bind(object obj, Type modelType);
    }

    /// <summary>
    /// Converts page values (strings, numbers, booleans) to the parameter types of bound methods.
    /// </summary>
    public class DefaultBinder : IBinder
    {
        /// <inheritdoc/>
        public object Bind(object obj, Type modelType)
        {
            if (obj == null)
            {
                return modelType.IsValueType ? Activator.CreateInstance(modelType) : null;
            }

            if (modelType.IsInstanceOfType(obj))
            {
                return obj;
            }

            var target = Nullable.GetUnderlyingType(modelType) ?? modelType;
            if (target.IsEnum)
            {
                return obj is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, obj);
            }

            return Convert.ChangeType(obj, target, CultureInfo.InvariantCulture);
        }
    }
}
