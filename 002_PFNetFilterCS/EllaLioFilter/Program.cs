using System;
using System.Configuration;
using System.Threading;
using NetFilter;
using PFNetFilterCS;

namespace EllaLioFilter
{
    /// <summary>
    /// The filter process. EllaLio starts it as &lt;install&gt;\NetFilter\EllaLioFilter.exe and kills it
    /// by its name, so it runs until it is killed.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Port used when neither the command line nor appSettings FilterProxyPort gives one.
        /// </summary>
        private const int DefaultPort = 8877;

        static void Main(string[] args)
        {
            if (Start(args) != null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Creates the script filter and the driver, joins the filter to each HTTP response and
        /// starts the driver. The port is the first argument, else FilterProxyPort, else 8877.
        /// Returns null when the driver cannot start.
        /// </summary>
        public static FilterDriver Start(string[] args)
        {
            try
            {
                string port = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["FilterProxyPort"];
                FilterDriver driver = new FilterDriver(string.IsNullOrEmpty(port) ? DefaultPort : Convert.ToInt32(port));
                ScriptFilter filter = new ScriptFilter();
                driver.HttpResponse += filter.OnHttpResponse;
                driver.Start();
                Helper.WriteLog("EllaLioFilter started on 127.0.0.1:" + driver.Port);
                return driver;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "EllaLioFilter - Start");
                return null;
            }
        }
    }
}
