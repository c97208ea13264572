// Stand-in for the servers EllaLio calls that can't be had here: the reseller API (/api/v2/freemium
// install and activation events, /api/v1/app), the dark-web-scan API (/api/v1/search,
// email/verification, email/status, email/monitor, email/edit), the IPM server (/api/v3/ipm), the
// feedback IPM server (/api/v1/feedback/get-ipm), analytics (/collect), the connectivity check
// (/generate_204) and the VPN service (/get_clusters, /authenticate_account). Written from the requests the callers send and the answers they parse; every
// answer is worked out from the request, the data files in Data\ and the state kept while it
// runs. Licence activation is not among its jobs.
// Start: ServerStandIn.exe <port> [data folder]   (under Mono: mono ServerStandIn.exe <port>)
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// What the dark-web-scan API knows of one address: its verification state, the token the
        /// confirmation e-mail holds and whether monitoring is on.
        /// </summary>
        private class EmailState
        {
            public string Status;
            public string Token;
            public bool Monitor;
        }

        /// <summary>
        /// One answer: HTTP status, content type and body.
        /// </summary>
        private class Reply
        {
            public int Status;
            public string Type;
            public string Body;
        }

        private static string dataFolder;
        private static string baseAddress;
        private static readonly Dictionary<string, EmailState> emails = new Dictionary<string, EmailState>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> keyOwners = new Dictionary<string, string>();
        private static readonly List<string> resellerEvents = new List<string>();
        private static int analyticsHits;

        /// <summary>
        /// Listens on http://127.0.0.1:port/ and answers one request after another until stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("Usage: ServerStandIn <port> [data folder]");
                return 2;
            }
            dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            baseAddress = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseAddress);
            listener.Start();
            Console.WriteLine("listening " + baseAddress);
            while (true)
            {
                Handle(listener.GetContext());
            }
        }

        /// <summary>
        /// Routes one request by its path; a fault while answering is a 500.
        /// </summary>
        private static void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                Dictionary<string, string> form = ReadForm(context.Request);
                string path = context.Request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                bool post = context.Request.HttpMethod == "POST";
                switch (path)
                {
                    case "/api/v1/search": reply = post ? Search(form) : NotAllowed(); break;
                    case "/api/v1/email/verification": reply = post ? SendVerification(form) : NotAllowed(); break;
                    case "/api/v1/email/confirm": reply = Confirm(form); break;
                    case "/api/v1/email/status": reply = post ? EmailStatus(form) : NotAllowed(); break;
                    case "/api/v1/email/monitor": reply = post ? Monitor(form) : NotAllowed(); break;
                    case "/api/v1/email/edit": reply = post ? EditEmail(form) : NotAllowed(); break;
                    case "/api/v2/freemium": reply = post ? FreemiumEvent(form) : NotAllowed(); break;
                    case "/api/v1/app": reply = post ? AppCallout(form) : NotAllowed(); break;
                    case "/api/v3/ipm": reply = post ? Ipm(form) : NotAllowed(); break;
                    case "/api/v1/feedback/get-ipm": reply = FeedbackIpm(form, context.Request.AcceptTypes); break;
                    case "/collect": reply = AnalyticsHit(form); break;
                    case "/generate_204": reply = Text(204, "text/plain", string.Empty); break;
                    case "/get_clusters": reply = post ? VpnClusters(form) : NotAllowed(); break;
                    case "/authenticate_account": reply = post ? VpnAuthenticate(form) : NotAllowed(); break;
                    default: reply = Json(404, new { status = 404, message = "no such path" }); break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error " + context.Request.Url.AbsolutePath + ": " + ex.Message);
                reply = Json(500, new { status = 500, message = ex.Message });
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.Type + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("error writing the answer: " + ex.Message);
            }
        }

        #region Dark web scan
        /// <summary>
        /// Looks the address up in Data\breaches.json: the count, the highest severity, the latest
        /// breach's type, company and date (epoch seconds) and every exposed field, latest breach
        /// first. An unknown address gets a count of 0 and an empty list.
        /// </summary>
        private static Reply Search(Dictionary<string, string> form)
        {
            string email = Field(form, "Email").ToLowerInvariant();
            if (!IsEmail(email))
            {
                return Json(400, new { status = 400, message = "Email is not valid" });
            }
            JArray breaches = JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "breaches.json")));
            var found = breaches.Children<JObject>()
                .Where(b => string.Equals((string)b["email"], email, StringComparison.OrdinalIgnoreCase))
                .Select(b => new { Breach = b, Date = ToEpoch(DateTime.ParseExact((string)b["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal)) })
                .OrderByDescending(b => b.Date)
                .ToList();
            var latest = found.FirstOrDefault();
            Console.WriteLine("dws search " + email + ": " + found.Count + " breach(es)");
            return Json(200, new
            {
                email,
                count = found.Count,
                severity = found.Count == 0 ? 0 : found.Max(b => (int)b.Breach["severity"]),
                breachType = latest == null ? null : (string)latest.Breach["breachType"],
                company = latest == null ? null : (string)latest.Breach["company"],
                date = latest == null ? 0 : latest.Date,
                latestBreach = found.SelectMany(b => ((JObject)b.Breach["exposed"]).Properties().Select(p => new { category = p.Name, status = (string)p.Value })).ToList()
            });
        }

        /// <summary>
        /// "Sends" the verification e-mail: the address awaits verification until the confirmation
        /// address the e-mail holds (printed as the mail) is requested.
        /// </summary>
        private static Reply SendVerification(Dictionary<string, string> form)
        {
            string email = Field(form, "Email").ToLowerInvariant();
            if (!IsEmail(email))
            {
                return Json(400, new { status = 400, message = "Email is not valid" });
            }
            Reply refused = CheckActivationKey(form);
            if (refused != null)
            {
                return refused;
            }
            EmailState state;
            if (!emails.TryGetValue(email, out state))
            {
                state = new EmailState();
                emails[email] = state;
            }
            state.Status = "AwaitingVerification";
            state.Token = Guid.NewGuid().ToString("N");
            SendMail(email, state.Token);
            return Json(200, new { email, status = state.Status });
        }

        /// <summary>
        /// The confirmation address of a verification e-mail: its address counts as verified.
        /// </summary>
        private static Reply Confirm(Dictionary<string, string> form)
        {
            string token = Field(form, "token");
            KeyValuePair<string, EmailState> entry = emails.FirstOrDefault(e => token.Length > 0 && e.Value.Token == token);
            if (entry.Value == null)
            {
                return Text(404, "text/html", "<html><body>This confirmation link is not valid.</body></html>");
            }
            entry.Value.Status = "Verified";
            entry.Value.Token = null;
            Console.WriteLine("dws verified " + entry.Key);
            return Text(200, "text/html", "<html><body>" + WebUtility.HtmlEncode(entry.Key) + " is confirmed.</body></html>");
        }

        /// <summary>
        /// The address's verification status (AwaitingVerification, Verified or EmailNotFound) and
        /// whether it is monitored.
        /// </summary>
        private static Reply EmailStatus(Dictionary<string, string> form)
        {
            string email = Field(form, "Email").ToLowerInvariant();
            EmailState state;
            if (!emails.TryGetValue(email, out state))
            {
                return Json(200, new { email, status = "EmailNotFound", monitor = false });
            }
            return Json(200, new { email, status = state.Status, monitor = state.Monitor });
        }

        /// <summary>
        /// Turns monitoring on (a verified address only) or off.
        /// </summary>
        private static Reply Monitor(Dictionary<string, string> form)
        {
            string email = Field(form, "Email").ToLowerInvariant();
            bool enable = string.Equals(Field(form, "Monitor"), "Enable", StringComparison.OrdinalIgnoreCase);
            Reply refused = CheckActivationKey(form);
            if (refused != null)
            {
                return refused;
            }
            EmailState state;
            emails.TryGetValue(email, out state);
            if (enable && (state == null || state.Status != "Verified"))
            {
                return Json(409, new { status = 409, message = "Email is not verified" });
            }
            if (state != null)
            {
                state.Monitor = enable;
            }
            Console.WriteLine("dws monitor " + email + ": " + (enable ? "on" : "off"));
            return Json(200, new { email, monitor = enable });
        }

        /// <summary>
        /// Replaces the verified address by a new one, which awaits its own verification e-mail.
        /// </summary>
        private static Reply EditEmail(Dictionary<string, string> form)
        {
            string newEmail = Field(form, "NewEmail").ToLowerInvariant();
            string oldEmail = Field(form, "OldEmail").ToLowerInvariant();
            if (!IsEmail(newEmail))
            {
                return Json(400, new { status = 400, message = "NewEmail is not valid" });
            }
            Reply refused = CheckActivationKey(form);
            if (refused != null)
            {
                return refused;
            }
            emails.Remove(oldEmail);
            EmailState state = new EmailState { Status = "AwaitingVerification", Token = Guid.NewGuid().ToString("N") };
            emails[newEmail] = state;
            SendMail(newEmail, state.Token);
            return Json(200, new { email = newEmail, status = state.Status });
        }

        /// <summary>
        /// An activation key belongs to the first installation (GUID) that uses it; another
        /// installation gets 403, which the callers read as "already been used".
        /// </summary>
        private static Reply CheckActivationKey(Dictionary<string, string> form)
        {
            string key = Field(form, "ActivationKey");
            string guid = Field(form, "GUID");
            string owner;
            if (key.Length == 0)
            {
                return null;
            }
            if (keyOwners.TryGetValue(key, out owner) && owner != guid)
            {
                return Json(403, new { status = 403, message = "The activation key has already been used" });
            }
            keyOwners[key] = guid;
            return null;
        }

        /// <summary>
        /// The verification e-mail, written to the console instead of a mail server.
        /// </summary>
        private static void SendMail(string email, string token)
        {
            Console.WriteLine("mail to " + email + ": confirm at " + baseAddress + "api/v1/email/confirm?token=" + token);
        }
        #endregion

        #region Reseller
        /// <summary>
        /// Records an install, activation or other event; every event but install needs an e-mail.
        /// Answers "success" as the caller expects.
        /// </summary>
        private static Reply FreemiumEvent(Dictionary<string, string> form)
        {
            string guid = Field(form, "GUID");
            string eventType = Field(form, "EventType");
            if (guid.Length == 0 || eventType.Length == 0 || (eventType != "install" && !IsEmail(Field(form, "email"))))
            {
                return Text(400, "text/plain", "invalid");
            }
            string record = eventType + " GUID=" + guid + " LicenseState=" + Field(form, "LicenseState") + (form.ContainsKey("datetime") ? " datetime=" + Field(form, "datetime") : string.Empty);
            resellerEvents.Add(record);
            Console.WriteLine("reseller event " + resellerEvents.Count + ": " + record);
            return Text(200, "text/plain", "success");
        }

        /// <summary>
        /// Records an activation key with its e-mail; the JSON status is 200 when both came.
        /// </summary>
        private static Reply AppCallout(Dictionary<string, string> form)
        {
            string key = Field(form, "ActivationKey");
            string email = Field(form, "Email");
            if (key.Length == 0 || !IsEmail(email))
            {
                return Json(400, new { status = 400, message = "ActivationKey and Email are required" });
            }
            resellerEvents.Add("app " + email);
            Console.WriteLine("reseller event " + resellerEvents.Count + ": app " + email);
            return Json(200, new { status = 200, message = "recorded" });
        }
        #endregion

        #region IPM
        // The pages in Data\ipm.json bind the objects the pop-ups register (the trial IPM's under the
        // name its page asks for, the feedback IPM's as boundAsyncFeedback) and call their methods
        // as CefSharp names them for script, first letter lower case.

        /// <summary>
        /// Answers from Data\ipm.json by LicenseType: the message once its interval has passed
        /// since TimeOfLastIPM (Action "showipm"), else Action "none" with the seconds left.
        /// </summary>
        private static Reply Ipm(Dictionary<string, string> form)
        {
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "ipm.json")));
            JObject entry = ByLicence((JArray)data["ipm"], Field(form, "LicenseType"));
            if (entry == null)
            {
                return Json(200, new { Action = "none", secondsUntilNextIPM = (double)data["noIpmWaitSeconds"] });
            }
            double lastSeen;
            double.TryParse(Field(form, "TimeOfLastIPM"), NumberStyles.Float, CultureInfo.InvariantCulture, out lastSeen);
            double interval = (double)entry["intervalSeconds"];
            double wait = lastSeen + interval - ToEpoch(DateTime.UtcNow);
            if (wait > 0)
            {
                return Json(200, new { Action = "none", secondsUntilNextIPM = wait });
            }
            JObject message = (JObject)entry.DeepClone();
            message.Remove("licenseType");
            message.Remove("intervalSeconds");
            message["Action"] = "showipm";
            message["secondsUntilNextIPM"] = interval;
            Console.WriteLine("ipm shown to " + Field(form, "guid") + " (" + Field(form, "LicenseType") + ")");
            return Json(200, message);
        }

        /// <summary>
        /// The feedback message for guid: a page for a browser (its {nextEpoch} filled in), else
        /// JSON with the epoch at which the next one is due (now plus the licence's interval in
        /// Data\ipm.json).
        /// </summary>
        private static Reply FeedbackIpm(Dictionary<string, string> form, string[] acceptTypes)
        {
            string guid = Field(form, "guid");
            if (guid.Length == 0)
            {
                return Json(400, new { status = 400, message = "guid is required" });
            }
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "ipm.json")));
            JObject entry = ByLicence((JArray)data["feedback"], Field(form, "license"));
            double nextEpoch = ToEpoch(DateTime.UtcNow) + (double)entry["intervalSeconds"];
            Console.WriteLine("feedback ipm for " + guid + ", next at " + nextEpoch.ToString("F0", CultureInfo.InvariantCulture));
            if (acceptTypes != null && acceptTypes.Any(t => t.StartsWith("text/html", StringComparison.OrdinalIgnoreCase)))
            {
                return Text(200, "text/html", ((string)data["feedbackHTML"]).Replace("{nextEpoch}", nextEpoch.ToString("F0", CultureInfo.InvariantCulture)));
            }
            return Json(200, new { status = 200, guid, nextEpoch });
        }

        /// <summary>
        /// The entry for the licence type (case-insensitive), else the "*" entry, else null.
        /// </summary>
        private static JObject ByLicence(JArray entries, string licence)
        {
            return entries.Children<JObject>().FirstOrDefault(e => string.Equals((string)e["licenseType"], licence, StringComparison.OrdinalIgnoreCase))
                ?? entries.Children<JObject>().FirstOrDefault(e => (string)e["licenseType"] == "*");
        }
        #endregion

        #region VPN
        /// <summary>
        /// The endpoints of Data\vpn.json (ip and location) for a non-empty activation key.
        /// </summary>
        private static Reply VpnClusters(Dictionary<string, string> form)
        {
            string key = Field(form, "activation_key");
            if (key.Length == 0)
            {
                return Json(200, new { status = "failure", message = "no activation_key found" });
            }
            JArray endpoints = JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "vpn.json")));
            Console.WriteLine("vpn clusters for " + key + ": " + endpoints.Count);
            return Json(200, endpoints.Children<JObject>().Select(e => new { ip = (string)e["ip"], location = (string)e["location"] }));
        }

        /// <summary>
        /// An OpenVPN client configuration for the endpoint of Data\vpn.json whose ip was asked
        /// for; there is no certificate authority here, so the account is a user name and password
        /// worked out from the activation key, the uuid and the endpoint. An empty key or an
        /// unknown endpoint is refused.
        /// </summary>
        private static Reply VpnAuthenticate(Dictionary<string, string> form)
        {
            string key = Field(form, "activation_key");
            string ip = Field(form, "ip");
            if (key.Length == 0)
            {
                return Json(200, new { status = "failure", message = "no activation_key found" });
            }
            JObject endpoint = JArray.Parse(File.ReadAllText(Path.Combine(dataFolder, "vpn.json"))).Children<JObject>().FirstOrDefault(e => (string)e["ip"] == ip);
            if (endpoint == null)
            {
                return Json(200, new { status = "failure", message = "unknown endpoint " + ip });
            }
            string user = Hash(key + "|" + Field(form, "uuid")).Substring(0, 16);
            string cert = string.Join("\n", "# EllaLio VPN, " + (string)endpoint["location"], "client", "dev tun", "proto " + (string)endpoint["proto"], "remote " + ip + " " + (int)endpoint["port"],
                "resolv-retry infinite", "nobind", "persist-key", "persist-tun", "verb 3", "<auth-user-pass>", user, Hash(user + "|" + ip), "</auth-user-pass>", string.Empty);
            Console.WriteLine("vpn config for " + ip + " (" + (string)endpoint["location"] + "), account " + user);
            return Json(200, new { status = "success", message = "authenticated", cert });
        }

        /// <summary>
        /// SHA-256 of the text's UTF-8 bytes, in lower-case hex.
        /// </summary>
        private static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
        #endregion

        /// <summary>
        /// Analytics: accepts and counts every hit.
        /// </summary>
        private static Reply AnalyticsHit(Dictionary<string, string> form)
        {
            analyticsHits++;
            Console.WriteLine("analytics hit " + analyticsHits + ": t=" + Field(form, "t") + " ec=" + Field(form, "ec") + " ea=" + Field(form, "ea"));
            return Text(200, "image/gif", string.Empty);
        }

        #region Helpers
        /// <summary>
        /// Fields of the query string and of a form-encoded body, names case-insensitive.
        /// </summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string body = string.Empty;
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    body = reader.ReadToEnd();
                }
            }
            foreach (string pair in (request.Url.Query.TrimStart('?') + "&" + body).Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                form[name] = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
            return form;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) && value != null ? value.Trim() : string.Empty;
        }

        private static bool IsEmail(string email)
        {
            int at = email.IndexOf('@');
            return at > 0 && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".") && email.IndexOf(' ') < 0;
        }

        private static double ToEpoch(DateTime utc)
        {
            return (utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static Reply Json(int status, object body)
        {
            return new Reply { Status = status, Type = "application/json", Body = JsonConvert.SerializeObject(body) };
        }

        private static Reply Text(int status, string type, string body)
        {
            return new Reply { Status = status, Type = type, Body = body };
        }

        private static Reply NotAllowed()
        {
            return Json(405, new { status = 405, message = "method not allowed" });
        }
        #endregion
    }
}
