// Stand-in for CefSharp's WebBrowserExtensions.ExecuteScriptAsync: sends script to the main frame, which records it.
using System;
using System.Globalization;
using System.Text;

namespace CefSharp
{
    /// <summary>
    /// Script helpers on every browser control.
    /// </summary>
    public static class WebBrowserExtensions
    {
        /// <summary>
        /// Runs script in the main frame without waiting for a result.
        /// </summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            var cefBrowser = browser.GetBrowser();
            if (cefBrowser == null)
            {
                throw new InvalidOperationException("The browser is not yet initialized; wait for IsBrowserInitializedChanged.");
            }

            cefBrowser.MainFrame.ExecuteJavaScriptAsync(script);
        }

        /// <summary>
        /// Calls the page's function methodName with args, written as script literals.
        /// </summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string methodName, params object[] args)
        {
            browser.ExecuteScriptAsync(GetScriptForJavascriptMethodWithArgs(methodName, args));
        }

        /// <summary>
        /// Builds "methodName(arg1, arg2)"; strings are quoted and escaped, numbers and booleans written as they are.
        /// </summary>
        private static string GetScriptForJavascriptMethodWithArgs(string methodName, object[] args)
        {
            var script = new StringBuilder(methodName).Append('(');
            for (int i = 0; args != null && i < args.Length; i++)
            {
                if (i > 0)
                {
                    script.Append(", ");
                }

                script.Append(ToLiteral(args[i]));
            }

            return script.Append(");").ToString();
        }

        private static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case bool b:
                    return b ? "true" : "false";
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case float _:
                case double _:
                case decimal _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return Quote(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        private static string Quote(string text)
        {
            var quoted = new StringBuilder("\"");
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': quoted.Append("\\\""); break;
                    case '\\': quoted.Append("\\\\"); break;
                    case '\n': quoted.Append("\\n"); break;
                    case '\r': quoted.Append("\\r"); break;
                    case '\t': quoted.Append("\\t"); break;
                    case '\u2028': quoted.Append("\\u2028"); break;
                    case '\u2029': quoted.Append("\\u2029"); break;
                    default:
                        if (c < ' ')
                        {
                            quoted.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            quoted.Append(c);
                        }
                        break;
                }
            }

            return quoted.Append('"').ToString();
        }
    }
}
