using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using RbmCommon.Models;

namespace RbmCommon.Rest
{
    /// <summary>
    /// HTTP client of the RBIM platform. The platform's address is PlatformUrl (by default the
    /// RBIM_PLATFORM_URL environment variable). Protocol:
    /// POST {base}/api/login with {"userName","password"} gives 200 {"token","expiresAt"} (ISO-8601
    /// UTC) or 401 {"message"}; POST {base}/api/exports with "Authorization: Bearer {token}" and
    /// {"exportElements":[...]} gives 200 or 201, or 401 without a valid token.
    /// The constructor does no network work.
    /// </summary>
    public class RestClientAPI : IDisposable
    {
        private const string PlatformUrlVariable = "RBIM_PLATFORM_URL";

        private static string platformUrl;

        private readonly HttpClient httpClient;
        private string token;
        private DateTime tokenExpiresUtc;

        public RestClientAPI()
        {
            httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        }

        /// <summary>
        /// Base address of the RBIM platform, e.g. http://127.0.0.1:5080/. Unless set here, it is
        /// read from the RBIM_PLATFORM_URL environment variable at each request.
        /// </summary>
        public static string PlatformUrl
        {
            get { return platformUrl ?? Environment.GetEnvironmentVariable(PlatformUrlVariable); }
            set { platformUrl = value; }
        }

        /// <summary>
        /// True while the token of the last successful login has not expired.
        /// </summary>
        public bool IsValidToken
        {
            get { return token != null && DateTime.UtcNow < tokenExpiresUtc; }
        }

        /// <summary>
        /// Signs in; on success the client holds the platform's token. On failure errorMessage
        /// holds the platform's refusal or the reason the platform could not be reached.
        /// </summary>
        public bool LogIn(string userName, string password, out string errorMessage)
        {
            token = null;
            string body = JsonText.Write(new Dictionary<string, object> { ["userName"] = userName, ["password"] = password });
            if (!TrySend(HttpMethod.Post, "api/login", body, false, out HttpStatusCode status, out string answer, out errorMessage))
            {
                return false;
            }
            if (status != HttpStatusCode.OK)
            {
                errorMessage = GetMessage(answer, status);
                return false;
            }

            try
            {
                XElement root = JsonText.Read(answer);
                string newToken = root.Element("token")?.Value;
                DateTime expiresUtc = DateTime.Parse(
                    root.Element("expiresAt")?.Value ?? string.Empty,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                if (string.IsNullOrEmpty(newToken))
                {
                    throw new FormatException("The answer holds no token.");
                }
                token = newToken;
                tokenExpiresUtc = expiresUtc;
                errorMessage = null;
                return true;
            }
            catch (Exception exc) when (exc is FormatException || exc is System.Xml.XmlException)
            {
                errorMessage = "The RBIM platform gave an answer that could not be read: " + exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends modelExport.ExportElements to the platform. Needs a valid token; a refusal of the
        /// token by the platform drops it, so IsValidToken turns false.
        /// </summary>
        public bool SendModelExport(ModelExport modelExport, out string errorMessage)
        {
            if (modelExport?.ExportElements == null)
            {
                errorMessage = "There is nothing to send.";
                return false;
            }
            if (!IsValidToken)
            {
                errorMessage = "Please log in to the RBIM platform first.";
                return false;
            }

            string body = JsonText.Write(new Dictionary<string, object> { ["exportElements"] = modelExport.ExportElements });
            if (!TrySend(HttpMethod.Post, "api/exports", body, true, out HttpStatusCode status, out string answer, out errorMessage))
            {
                return false;
            }
            if (status == HttpStatusCode.OK || status == HttpStatusCode.Created)
            {
                return true;
            }
            if (status == HttpStatusCode.Unauthorized)
            {
                token = null;
            }
            errorMessage = GetMessage(answer, status);
            return false;
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        private bool TrySend(HttpMethod method, string path, string jsonBody, bool withToken, out HttpStatusCode status, out string answer, out string errorMessage)
        {
            status = 0;
            answer = null;
            string baseAddress = PlatformUrl;
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                errorMessage = "The address of the RBIM platform is not set (environment variable " + PlatformUrlVariable + ").";
                return false;
            }
            if (!Uri.TryCreate(baseAddress.Trim().TrimEnd('/') + "/", UriKind.Absolute, out Uri baseUri))
            {
                errorMessage = "The address of the RBIM platform is not valid: " + baseAddress;
                return false;
            }

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(method, new Uri(baseUri, path)))
                {
                    request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                    if (withToken)
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }
                    // Called from Revit's thread: the client's own tasks do not need that thread,
                    // so waiting on them does not deadlock.
                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        status = response.StatusCode;
                        answer = response.Content == null ? string.Empty : response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    }
                }
                errorMessage = null;
                return true;
            }
            catch (Exception exc) when (exc is HttpRequestException || exc is OperationCanceledException || exc is WebException)
            {
                errorMessage = "The RBIM platform at " + baseUri + " could not be reached: " + (exc.InnerException?.Message ?? exc.Message);
                return false;
            }
        }

        private static string GetMessage(string answer, HttpStatusCode status)
        {
            try
            {
                string message = JsonText.Read(answer).Element("message")?.Value;
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return message;
                }
            }
            catch (System.Xml.XmlException)
            {
            }
            return "The RBIM platform answered " + (int)status + " " + status + ".";
        }
    }
}
