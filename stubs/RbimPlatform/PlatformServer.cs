// Stand-in for the RBIM platform server (the platform is not rebuilt here, sign-in included).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
    /// POST /api/login {"userName","password"} with 200 {"token","expiresAt"} (8 hours ahead) or
    /// 401 {"message"}; POST /api/exports (Authorization: Bearer token, a JSON body) by storing
    /// the body in memory, 201 {"id"}; GET /api/exports lists the stored bodies as a JSON array;
    /// both answer 401 {"message"} without a token it gave.
    /// </summary>
    public sealed class PlatformServer : IDisposable
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, string> userNamesByToken = new Dictionary<string, string>();
        private readonly List<string> exports = new List<string>();
        private HttpListener listener;
        private Thread listenerThread;

        public string BaseAddress { get; private set; }

        /// <summary>
        /// The bodies of the exports received so far, oldest first.
        /// </summary>
        public IReadOnlyList<string> Exports
        {
            get
            {
                lock (gate)
                {
                    return exports.ToArray();
                }
            }
        }

        /// <summary>
        /// Starts listening. Port 0 picks a free loopback port (read it from BaseAddress).
        /// Each account is "user:password".
        /// </summary>
        public void Start(int port, IEnumerable<string> accounts)
        {
            foreach (string account in accounts)
            {
                int colon = account.IndexOf(':');
                passwords[account.Substring(0, colon)] = account.Substring(colon + 1);
            }

            BaseAddress = "http://127.0.0.1:" + (port == 0 ? GetFreePort() : port) + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            listenerThread = new Thread(Listen) { IsBackground = true, Name = "RBIM platform stand-in" };
            listenerThread.Start();
        }

        public void Stop()
        {
            listener.Close();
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
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception exc) when (exc is HttpListenerException || exc is ObjectDisposedException || exc is InvalidOperationException)
                {
                    return;
                }

                Handle(context);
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

            if (path == "/api/login")
            {
                LogIn(context, body);
            }
            else if (GetUser(request) == null)
            {
                Answer(context, 401, Message("A valid token is required. Please log in."));
            }
            else if (request.HttpMethod == "GET")
            {
                Answer(context, 200, "[" + string.Join(",", Exports) + "]");
            }
            else
            {
                Store(context, body);
            }
        }

        private void LogIn(HttpListenerContext context, string body)
        {
            XElement root = ReadJson(body);
            string userName = root.Element("userName").Value;
            string password = root.Element("password").Value;
            string token = null;
            lock (gate)
            {
                if (passwords.TryGetValue(userName, out string expected) && expected == password)
                {
                    token = Guid.NewGuid().ToString("N");
                    userNamesByToken[token] = userName;
                }
            }

            if (token == null)
            {
                Answer(context, 401, Message("Wrong user name or password."));
                return;
            }
            string expiresAt = DateTime.UtcNow.AddHours(8).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            Answer(context, 200, "{\"token\":\"" + token + "\",\"expiresAt\":\"" + expiresAt + "\"}");
        }

        private void Store(HttpListenerContext context, string body)
        {
            int id;
            lock (gate)
            {
                exports.Add(body);
                id = exports.Count;
            }
            Answer(context, 201, "{\"id\":" + id + "}");
        }

        /// <summary>
        /// The user of the token in the "Authorization: Bearer token" header, or null.
        /// </summary>
        private string GetUser(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null)
            {
                return null;
            }
            lock (gate)
            {
                userNamesByToken.TryGetValue(header.Substring("Bearer ".Length), out string userName);
                return userName;
            }
        }

        private static XElement ReadJson(string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(bytes, XmlDictionaryReaderQuotas.Max))
            {
                return XElement.Load(reader);
            }
        }

        private static void Answer(HttpListenerContext context, int status, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Message(string text)
        {
            return "{\"message\":\"" + text + "\"}";
        }
    }
}
