// Stand-in for the RBIM platform server (the platform is not rebuilt here, sign-in included).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace RbimPlatform
{
    /// <summary>
    /// Stand-in for the RBIM platform server: an HttpListener on http://127.0.0.1:{port}/ that
    /// answers
    /// POST /api/login {"userName","password"} with 200 {"token","expiresAt"} or 401 {"message"};
    /// POST /api/exports (Authorization: Bearer token, a JSON body) by storing the body in memory,
    /// 201 {"id"}; GET /api/exports (same header) with 200 [{"id","userName","receivedAt","export"}].
    /// Without a valid token both exports calls give 401 {"message"}.
    /// </summary>
    public sealed class PlatformServer : IDisposable
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly List<StoredExport> exports = new List<StoredExport>();
        private HttpListener listener;
        private Thread listenerThread;

        /// <summary>
        /// Lifetime of the tokens given at login; set it before the login that should use it.
        /// </summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(8);

        public int Port { get; private set; }

        public string BaseAddress
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>
        /// The bodies of the exports received so far, oldest first.
        /// </summary>
        public IReadOnlyList<string> Exports
        {
            get
            {
                lock (gate)
                {
                    return exports.Select(x => x.Json).ToList();
                }
            }
        }

        /// <summary>
        /// Starts listening. Port 0 picks a free loopback port (read it from Port or BaseAddress).
        /// Each account is "user:password".
        /// </summary>
        public void Start(int port, IEnumerable<string> accounts)
        {
            if (listener != null)
            {
                throw new InvalidOperationException("The platform stand-in is already started.");
            }

            foreach (string account in accounts ?? Enumerable.Empty<string>())
            {
                int colon = account.IndexOf(':');
                if (colon <= 0)
                {
                    throw new ArgumentException("An account must be given as user:password, not '" + account + "'.");
                }
                passwords[account.Substring(0, colon)] = account.Substring(colon + 1);
            }

            Port = port == 0 ? GetFreePort() : port;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            listenerThread = new Thread(Listen) { IsBackground = true, Name = "RBIM platform stand-in" };
            listenerThread.Start();
        }

        public void Stop()
        {
            HttpListener stopped = listener;
            listener = null;
            if (stopped == null)
            {
                return;
            }
            stopped.Close();
            listenerThread.Join(TimeSpan.FromSeconds(5));
        }

        public void Dispose()
        {
            Stop();
        }

        private static int GetFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int freePort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return freePort;
        }

        private void Listen()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception exc) when (exc is HttpListenerException || exc is ObjectDisposedException || exc is InvalidOperationException)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception exc)
                {
                    TryAnswer(context, 500, Message(exc.Message));
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if (path == "/api/login" && request.HttpMethod == "POST")
            {
                LogIn(context, body);
            }
            else if (path == "/api/exports" && (request.HttpMethod == "POST" || request.HttpMethod == "GET"))
            {
                string userName = GetUser(request);
                if (userName == null)
                {
                    TryAnswer(context, 401, Message("A valid token is required. Please log in."));
                }
                else if (request.HttpMethod == "POST")
                {
                    Store(context, userName, body);
                }
                else
                {
                    List(context);
                }
            }
            else
            {
                TryAnswer(context, 404, Message("Not found: " + request.HttpMethod + " " + request.Url.AbsolutePath));
            }
        }

        private void LogIn(HttpListenerContext context, string body)
        {
            XElement root = ReadJson(body);
            if (root == null)
            {
                TryAnswer(context, 400, Message("The login must be a JSON object with userName and password."));
                return;
            }

            string userName = root.Element("userName")?.Value;
            string password = root.Element("password")?.Value;
            string token;
            DateTime expiresUtc = DateTime.UtcNow + TokenLifetime;
            lock (gate)
            {
                if (userName == null || !passwords.TryGetValue(userName, out string expected) || expected != password)
                {
                    token = null;
                }
                else
                {
                    token = Guid.NewGuid().ToString("N");
                    sessions[token] = new Session { UserName = userName, ExpiresUtc = expiresUtc };
                }
            }

            if (token == null)
            {
                TryAnswer(context, 401, Message("Wrong user name or password."));
                return;
            }
            TryAnswer(context, 200, "{\"token\":" + Quote(token) + ",\"expiresAt\":" + Quote(FormatDate(expiresUtc)) + "}");
        }

        private void Store(HttpListenerContext context, string userName, string body)
        {
            if (ReadJson(body) == null)
            {
                TryAnswer(context, 400, Message("The export must be JSON."));
                return;
            }

            int id;
            lock (gate)
            {
                id = exports.Count + 1;
                exports.Add(new StoredExport { Id = id, UserName = userName, ReceivedUtc = DateTime.UtcNow, Json = body });
            }
            TryAnswer(context, 201, "{\"id\":" + id + "}");
        }

        private void List(HttpListenerContext context)
        {
            StringBuilder builder = new StringBuilder("[");
            lock (gate)
            {
                foreach (StoredExport export in exports)
                {
                    if (builder.Length > 1)
                    {
                        builder.Append(',');
                    }
                    builder.Append("{\"id\":").Append(export.Id)
                        .Append(",\"userName\":").Append(Quote(export.UserName))
                        .Append(",\"receivedAt\":").Append(Quote(FormatDate(export.ReceivedUtc)))
                        .Append(",\"export\":").Append(export.Json).Append('}');
                }
            }
            builder.Append(']');
            TryAnswer(context, 200, builder.ToString());
        }

        /// <summary>
        /// The user of a valid "Authorization: Bearer token" header, or null.
        /// </summary>
        private string GetUser(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string token = header.Substring("Bearer ".Length).Trim();
            lock (gate)
            {
                if (sessions.TryGetValue(token, out Session session) && DateTime.UtcNow < session.ExpiresUtc)
                {
                    return session.UserName;
                }
            }
            return null;
        }

        private static XElement ReadJson(string json)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(json ?? string.Empty);
                using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(bytes, XmlDictionaryReaderQuotas.Max))
                {
                    return XElement.Load(reader);
                }
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private static void TryAnswer(HttpListenerContext context, int status, string json)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception exc) when (exc is HttpListenerException || exc is IOException || exc is ObjectDisposedException || exc is InvalidOperationException)
            {
                // The client has gone; nothing to answer.
            }
        }

        private static string Message(string text)
        {
            return "{\"message\":" + Quote(text) + "}";
        }

        private static string FormatDate(DateTime utc)
        {
            return utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        private static string Quote(string text)
        {
            StringBuilder builder = new StringBuilder("\"");
            foreach (char character in text ?? string.Empty)
            {
                if (character == '"' || character == '\\')
                {
                    builder.Append('\\').Append(character);
                }
                else if (character < ' ')
                {
                    builder.Append("\\u").Append(((int)character).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    builder.Append(character);
                }
            }
            return builder.Append('"').ToString();
        }

        private sealed class Session
        {
            public string UserName;
            public DateTime ExpiresUtc;
        }

        private sealed class StoredExport
        {
            public int Id;
            public string UserName;
            public DateTime ReceivedUtc;
            public string Json;
        }
    }
}
