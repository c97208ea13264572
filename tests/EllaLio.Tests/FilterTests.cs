/*
 * Drives the filter process end to end on loopback: a local HttpListener serves one HTML page and
 * its scripts, the filter is started as a proxy, and requests go through it on a raw TcpClient.
 * Row counts in the shared database then show which scripts were booked and that a repeat visit in
 * the same hour adds none.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace EllaLio.Tests
{
    /// <summary>
    /// The filter process EllaLioFilter: pages fetched through its proxy leave their scripts in the
    /// shared database.
    /// </summary>
    public class FilterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this clearing runs before every test and
        /// the counts below start from zero.
        /// </summary>
        public FilterTests()
        {
            TestDatabase.Execute("DELETE FROM FoundJS");
            TestDatabase.Execute("DELETE FROM EllaLioEntries");
        }

        /// <summary>
        /// Sends a proxy request for url to the filter's port on loopback and returns the answer.
        /// </summary>
        private static string Fetch(int proxyPort, string url)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", proxyPort))
            using (NetworkStream stream = client.GetStream())
            {
                byte[] request = Encoding.ASCII.GetBytes("GET " + url + " HTTP/1.1\r\nHost: " + new Uri(url).Authority + "\r\n\r\n");
                stream.Write(request, 0, request.Length);
                // ReadToEnd returns only once the other side closes the connection, so this waits
                // for the whole answer.
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void Filter_RecordsThePageScriptsOncePerHour()
        {
            // Binding to port 0 lets the system pick a free port; stopping at once frees it for
            // the HttpListener.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string site = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(site);
            server.Start();
            Task serving = Task.Run(() =>
            {
                while (server.IsListening)
                {
                    try
                    {
                        // GetContext throws once server.Close runs in the finally block, which
                        // ends this loop and lets serving.Wait return.
                        HttpListenerContext context = server.GetContext();
                        bool page = context.Request.Url.AbsolutePath == "/page";
                        byte[] body = Encoding.UTF8.GetBytes(page
                            ? "<html><head><script src=\"/a.js\"></script><script>var inline;</script></head><body><script type='text/javascript' src='" + site + "b.js'></script></body></html>"
                            : "var x;");
                        context.Response.ContentType = page ? "text/html; charset=utf-8" : "application/javascript";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        // Closed by the test.
                        break;
                    }
                }
            });
            // Both fetches must fall in one clock hour.
            DateTime now = DateTime.Now;
            // Inside the last ten seconds of an hour, sleep past it: at 59:55 the sleep is 61 − 55
            // = 6 seconds, landing at second 1 of the next hour.
            if (now.Minute == 59 && now.Second > 50)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(61 - now.Second));
            }
            NetFilter.FilterDriver driver = EllaLioFilter.Program.Start(new[] { "0" });
            try
            {
                Assert.Contains("<script src=\"/a.js\">", Fetch(driver.Port, site + "page"));
                Fetch(driver.Port, site + "a.js");
                // Two entries for the page means only the two scripts with a src are booked, not
                // the inline one.
                Assert.Equal(2, TestDatabase.Scalar("SELECT COUNT(*) FROM EllaLioEntries WHERE [ParentURL] = '" + site + "page'"));
                Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM FoundJS WHERE [URL] = '" + site + "a.js'"));
                Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM FoundJS WHERE [URL] = '" + site + "b.js'"));
                // A second visit within the same hour must leave both tables at two rows.
                Fetch(driver.Port, site + "page");
                Assert.Equal(2, TestDatabase.Scalar("SELECT COUNT(*) FROM EllaLioEntries"));
                Assert.Equal(2, TestDatabase.Scalar("SELECT COUNT(*) FROM FoundJS"));
            }
            finally
            {
                driver.Stop();
                server.Close();
                serving.Wait();
            }
        }
    }
}
