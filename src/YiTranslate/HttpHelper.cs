/*
 * Wraps two shared HttpClient instances for JSON POSTs, GETs and file PUT uploads. Public methods
 * build a request with Create, which adds caller headers without validation. They then send it
 * through SendAsync, which disposes the request and response and returns the body as a string.
 * Uploads use a client with no timeout; everything else, including Tool's downloads, uses Client.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace YiTranslate
{
    /// <summary>
    /// Http请求; every method returns the response body, whatever the status. Transport failures
    /// throw HttpRequestException. The contentType of the GETs has no body to describe and is not sent.
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// One client for the whole program, reused across requests instead of created per call.
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>Uploads of long recordings are not cut off by the default 100 s timeout.</summary>
        private static readonly HttpClient UploadClient = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public static Task<string> DoHttpPostAsync(string url, string jsonBody)
        {
            return DoHttpPostAsync(url, jsonBody, null);
        }

        public static Task<string> DoHttpPostAsync(string url, string jsonBody, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = Create(HttpMethod.Post, url, headers);
            // StringContent sets Content-Type to application/json with charset utf-8.
            request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
            return SendAsync(request);
        }

        /// <summary>
        /// 翻译请求 (the caller adds its own 15 s limit)
        /// </summary>
        public static Task<string> DoTranslatePostAsync(string url, string jsonBody)
        {
            return DoHttpPostAsync(url, jsonBody, null);
        }

        public static Task<string> Http_GetAsync(string url, string contentType)
        {
            return Http_GetAsync(url, null, contentType);
        }

        public static Task<string> Http_GetAsync(string url, Dictionary<string, string> headers, string contentType)
        {
            return SendAsync(Create(HttpMethod.Get, url, headers));
        }

        public static string Http_Get(string url, string contentType)
        {
            // Send blocks the calling thread for the whole exchange; the body is then read from
            // the content stream.
            using (HttpResponseMessage response = Client.Send(Create(HttpMethod.Get, url, null)))
            using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// PUT上传文件; a header the request refuses (e.g. Content-Type) goes on the content.
        /// An empty reply becomes "{}".
        /// </summary>
        public static async Task<string> HttpUploadFile(string url, string filePath, JObject headers)
        {
            // The file must stay open until the upload has been sent, which is why the await sits
            // inside this using.
            using (FileStream file = File.OpenRead(filePath))
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Put, url) { Content = new StreamContent(file) };
                foreach (KeyValuePair<string, JToken> header in headers)
                {
                    // TryAddWithoutValidation returns false when a content header is put on the
                    // request headers, and that false routes it to the content headers.
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value.ToString()))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value.ToString());
                }
                string body = await SendAsync(request, UploadClient);
                return string.IsNullOrEmpty(body) ? "{}" : body;
            }
        }

        private static HttpRequestMessage Create(HttpMethod method, string url, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, url);
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return request;
        }

        /// <summary>
        /// client defaults to the shared Client; ConfigureAwait(false) resumes off the caller's
        /// context, so a caller blocking on the task from the UI thread does not deadlock here.
        /// </summary>
        private static async Task<string> SendAsync(HttpRequestMessage request, HttpClient client = null)
        {
            // Disposing the request also disposes its content, including an upload's
            // StreamContent.
            using (request)
            using (HttpResponseMessage response = await (client ?? Client).SendAsync(request).ConfigureAwait(false))
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
