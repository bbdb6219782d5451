using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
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

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Converters = { new StringEnumConverter() }
        };

        private static string platformUrl;

        private readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private string token;
        private DateTime tokenExpiresUtc;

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
            JObject answer = Post("api/login", new { userName, password }, out HttpStatusCode status, out errorMessage);
            if (status != HttpStatusCode.OK)
            {
                return false;
            }
            token = (string)answer["token"];
            tokenExpiresUtc = ((DateTime)answer["expiresAt"]).ToUniversalTime();
            return true;
        }

        /// <summary>
        /// Sends modelExport.ExportElements to the platform. Needs a valid token; a refusal of the
        /// token by the platform drops it, so IsValidToken turns false.
        /// </summary>
        public bool SendModelExport(ModelExport modelExport, out string errorMessage)
        {
            if (!IsValidToken)
            {
                errorMessage = "Please log in to the RBIM platform first.";
                return false;
            }

            Post("api/exports", new { exportElements = modelExport.ExportElements }, out HttpStatusCode status, out errorMessage);
            if (status == HttpStatusCode.Unauthorized)
            {
                token = null;
            }
            return status == HttpStatusCode.OK || status == HttpStatusCode.Created;
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        /// <summary>
        /// Posts the value as JSON and returns the platform's JSON answer. errorMessage is null on
        /// a success status, otherwise the platform's message or why it could not be reached.
        /// </summary>
        private JObject Post(string path, object value, out HttpStatusCode status, out string errorMessage)
        {
            status = 0;
            if (string.IsNullOrWhiteSpace(PlatformUrl))
            {
                errorMessage = "The address of the RBIM platform is not set (environment variable " + PlatformUrlVariable + ").";
                return null;
            }

            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, PlatformUrl.TrimEnd('/') + "/" + path))
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(value, JsonSettings), Encoding.UTF8, "application/json");
                    if (token != null)
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }
                    // Called from Revit's thread: the client's own tasks do not need that thread,
                    // so waiting on them does not deadlock.
                    using (HttpResponseMessage response = httpClient.SendAsync(request).GetAwaiter().GetResult())
                    {
                        status = response.StatusCode;
                        string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        JObject answer = JObject.Parse(text);
                        errorMessage = response.IsSuccessStatusCode ? null : (string)answer["message"];
                        return answer;
                    }
                }
            }
            catch (HttpRequestException exc)
            {
                errorMessage = "The RBIM platform could not be reached: " + (exc.InnerException?.Message ?? exc.Message);
                return null;
            }
        }
    }
}
