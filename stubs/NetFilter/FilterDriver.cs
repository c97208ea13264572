// Stand-in for the vendor's traffic-filtering driver (network filter SDK) that EllaLioFilter.exe was
// built on. The real driver sees the machine's HTTP traffic; this one is a small HTTP proxy on
// 127.0.0.1 that forwards each request to its target on loopback and hands the response (URL,
// content type, body) to the filter before passing it back to the client.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NetFilter
{
    /// <summary>
    /// One HTTP response seen by the driver.
    /// </summary>
    public class HttpResponseEventArgs : EventArgs
    {
        public string Url { get; set; }
        public string ContentType { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// Start/stop of the filtering and one event per HTTP response.
    /// </summary>
    public class FilterDriver
    {
        private readonly int requestedPort;
        private TcpListener listener;

        /// <summary>
        /// Raised for each response before it goes back to the client.
        /// </summary>
        public event EventHandler<HttpResponseEventArgs> HttpResponse;

        public FilterDriver(int port)
        {
            requestedPort = port;
        }

        private Thread accept;

        /// <summary>
        /// The port the proxy listens on (the one chosen by the system when 0 was asked for).
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            accept = new Thread(AcceptLoop) { IsBackground = true };
            accept.Start();
        }

        /// <summary>
        /// Stops listening and waits for the accepting thread to end.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            accept.Join();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Handle(client));
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Reads one proxy request ("GET http://127.0.0.1:port/path HTTP/1.1"), forwards it and
        /// writes the answer back, then closes the connection.
        /// </summary>
        private void Handle(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string[] head = ReadHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] requestLine = head[0].Split(' ');
                    Uri target;
                    if (requestLine.Length < 3 || !Uri.TryCreate(requestLine[1], UriKind.Absolute, out target) || target.Scheme != Uri.UriSchemeHttp)
                    {
                        Write(stream, 400, "Bad Request", "text/plain", Encoding.ASCII.GetBytes("absolute http URL expected"));
                        return;
                    }
                    if (!target.IsLoopback)
                    {
                        Write(stream, 403, "Forbidden", "text/plain", Encoding.ASCII.GetBytes("loopback targets only"));
                        return;
                    }
                    HttpWebRequest forward = (HttpWebRequest)WebRequest.Create(target);
                    forward.Method = requestLine[0];
                    forward.Proxy = null;
                    forward.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    int contentLength = 0;
                    for (int i = 1; i < head.Length; i++)
                    {
                        int colon = head[i].IndexOf(':');
                        if (colon <= 0)
                        {
                            continue;
                        }
                        string name = head[i].Substring(0, colon).Trim();
                        string value = head[i].Substring(colon + 1).Trim();
                        if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        {
                            contentLength = int.Parse(value);
                        }
                        else if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            forward.ContentType = value;
                        }
                        else if (!WebHeaderCollection.IsRestricted(name) && !name.StartsWith("Proxy-", StringComparison.OrdinalIgnoreCase) && !name.Equals("Accept-Encoding", StringComparison.OrdinalIgnoreCase))
                        {
                            forward.Headers.Add(name, value);
                        }
                    }
                    if (contentLength > 0)
                    {
                        byte[] requestBody = new byte[contentLength];
                        for (int read = 0; read < contentLength;)
                        {
                            int n = stream.Read(requestBody, read, contentLength - read);
                            if (n == 0)
                            {
                                break;
                            }
                            read += n;
                        }
                        using (Stream output = forward.GetRequestStream())
                        {
                            output.Write(requestBody, 0, requestBody.Length);
                        }
                    }
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)forward.GetResponse();
                    }
                    catch (WebException ex) when (ex.Response != null)
                    {
                        response = (HttpWebResponse)ex.Response;
                    }
                    using (response)
                    using (MemoryStream body = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(body);
                        byte[] bytes = body.ToArray();
                        string contentType = response.ContentType ?? string.Empty;
                        Match charset = Regex.Match(contentType, @"charset=""?([\w-]+)", RegexOptions.IgnoreCase);
                        Encoding encoding = Encoding.UTF8;
                        try
                        {
                            if (charset.Success)
                            {
                                encoding = Encoding.GetEncoding(charset.Groups[1].Value);
                            }
                        }
                        catch (ArgumentException)
                        {
                        }
                        HttpResponse?.Invoke(this, new HttpResponseEventArgs { Url = target.AbsoluteUri, ContentType = contentType, Body = encoding.GetString(bytes) });
                        Write(stream, (int)response.StatusCode, response.StatusDescription, contentType, bytes);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        Write(stream, 502, "Bad Gateway", "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                    }
                    catch (Exception)
                    {
                        // The client is gone.
                    }
                }
            }
        }

        /// <summary>
        /// Reads the request line and headers up to the blank line, byte by byte so that a request
        /// body stays in the stream.
        /// </summary>
        private static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                head.Append((char)b);
                if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                {
                    break;
                }
            }
            return head.ToString().TrimEnd('\r', '\n');
        }

        private static void Write(Stream stream, int status, string description, string contentType, byte[] body)
        {
            string head = "HTTP/1.1 " + status + " " + description + "\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
