/*
 * Base of the REST clients: sends GET, POST (form, JSON or multipart), PUT and DELETE requests to
 * paths under one base address, with the bearer token and the client id header, and reads JSON
 * answers. A non-success answer raises ModelStateException where the caller asks for it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elnorex.Services.WebServices
{
    public class WebServiceClient
    {
        public const string JsonContentType = "application/json";
        public const string MultipartContentType = "multipart/form-data";
        public const string ClientIdHeaderName = "X-Client-Id";

        protected readonly HttpClient _webServiceClient;
        /// <summary>
        /// The default timeout in milliseconds, used by every request that passes 0. A value of
        /// zero or less here sets no timeout of this class's own.
        /// </summary>
        private readonly int _timeout;

        public WebServiceClient(Uri baseUri, string apiToken = null, int timeout = 10000, HttpMessageHandler messageHandler = null)
        {
            BaseUri = baseUri;
            Authorization = apiToken;
            _timeout = timeout;
            _webServiceClient = messageHandler == null ? new HttpClient() : new HttpClient(messageHandler);
            _webServiceClient.BaseAddress = baseUri;
            // HttpClient's own timeout is turned off, so only send enforces the per-request and
            // default timeouts, through a cancellation token. Without this, HttpClient's
            // 100-second default would still cut off longer requests.
            _webServiceClient.Timeout = Timeout.InfiniteTimeSpan;
        }

        public Uri BaseUri { get; }

        /// <summary>
        /// The bearer token sent in the Authorization header of requests that append the access token.
        /// </summary>
        public string Authorization { get; set; }

        /// <summary>
        /// The id of this installation, sent in the X-Client-Id header when set.
        /// </summary>
        public string ClientIdHeader { get; set; }

        public async Task Delete(string url, bool appendAccessToken = true)
        {
            // Uses the default timeout and no caller token; any non-success status raises
            // HttpRequestException carrying the body.
            using (var response = await send(HttpMethod.Delete, url, null, 0, default(CancellationToken), appendAccessToken))
            {
                await ensureSuccessStatusCode(response);
            }
        }

        public async Task<T> GetResponse<T>(string url, int timeout = 0, CancellationToken cancellationToken = default(CancellationToken), bool ensureSuccess = false, bool appendAccessToken = true)
        {
            using (var response = await send(HttpMethod.Get, url, null, timeout, cancellationToken, appendAccessToken))
            {
                // By default a failed GET gives default(T), which is null for classes, instead of
                // an exception; only ensureSuccess makes it throw.
                if (!response.IsSuccessStatusCode)
                {
                    if (ensureSuccess)
                    {
                        await ensureSuccessStatusCode(response);
                    }

                    return default(T);
                }

                // An empty or whitespace body also gives default(T); see deserialize.
                return deserialize<T>(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task<string> GetResponse(string url, CancellationToken cancellationToken, int timeout, bool ensureSuccess = false)
        {
            // Sends the bearer token whenever one is set, and returns the raw body text, or null
            // on failure when ensureSuccess is false.
            using (var response = await send(HttpMethod.Get, url, null, timeout, cancellationToken, true))
            {
                if (!response.IsSuccessStatusCode)
                {
                    if (ensureSuccess)
                    {
                        await ensureSuccessStatusCode(response);
                    }

                    return null;
                }

                return await response.Content.ReadAsStringAsync();
            }
        }

        public async Task<byte[]> GetResponseBytes(string url, CancellationToken cancellationToken = default(CancellationToken), int timeout = 0)
        {
            using (var response = await send(HttpMethod.Get, url, null, timeout, cancellationToken, true))
            {
                // Unlike the other GETs, this one throws on any non-success status.
                await ensureSuccessStatusCode(response);
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        /// <summary>
        /// Reads a controller variable. The answer is either the variable itself or the Particle
        /// envelope {"name":…,"result":…}, whose result may hold the variable as JSON text.
        /// </summary>
        public async Task<T> GetVariableResponse<T>(string deviceId, object container, string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            // ensureSuccess is true, so a failed read throws instead of giving null; only an empty
            // body reaches the default(T) return below.
            var json = await GetResponse(url, cancellationToken, 0, true);
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }

            var token = JToken.Parse(json);
            // Example: for a T other than string, {"name":"cfg","result":"{\"a\":1}"} has its
            // inner text parsed, so T is read from {"a":1}. A result that is not a string is used
            // as it is, and an object with no result member is read whole.
            if (token is JObject envelope && envelope.TryGetValue("result", out var result))
            {
                // When T is string, a string result is kept as text and not parsed.
                token = result.Type == JTokenType.String && typeof(T) != typeof(string) ? JToken.Parse(result.Value<string>()) : result;
            }

            return token.ToObject<T>();
        }

        /// <summary>
        /// Posts a form (application/x-www-form-urlencoded) and reads the JSON answer. A refused token
        /// request raises HttpRequestException with the service's description of the refusal.
        /// </summary>
        public async Task<TResponse> Post<TResponse>(IEnumerable<KeyValuePair<string, string>> form, string url, bool appendAccessToken = true)
        {
            using (var content = new FormUrlEncodedContent(form))
            using (var response = await send(HttpMethod.Post, url, content, 0, default(CancellationToken), appendAccessToken))
            {
                // Only a failed answer is read as a token error. A body that is not JSON, or one
                // without error_description, falls through to the generic status check, which
                // reads the body again; this works because SendAsync buffers the whole response by
                // default.
                var refusal = response.IsSuccessStatusCode ? null : tokenError(await response.Content.ReadAsStringAsync());
                if (!string.IsNullOrEmpty(refusal?.error_description))
                {
                    throw new HttpRequestException(refusal.error_description);
                }

                await ensureSuccessStatusCode(response);
                return deserialize<TResponse>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Posts a JSON body. A non-success answer raises ModelStateException when throwOnErrorResponse
        /// is set, HttpRequestException otherwise.
        /// </summary>
        public async Task Post<TRequest>(TRequest body, string url, bool throwOnErrorResponse = false)
        {
            // A null body is sent as empty content, not as the JSON literal null.
            using (var content = createContent(body, JsonContentType))
            using (var response = await send(HttpMethod.Post, url, content, 0, default(CancellationToken), true))
            {
                // Runs before anything is read; a success answer's body is ignored.
                await checkResponse(response, throwOnErrorResponse);
            }
        }

        /// <summary>
        /// contentType may be MultipartContentType for the soft-AP; a timeout of 0 uses the client
        /// default.
        /// </summary>
        public async Task<TResponse> Post<TRequest, TResponse>(TRequest body, string url, string contentType = JsonContentType, int timeout = 0, bool throwOnErrorResponse = false)
        {
            using (var content = createContent(body, contentType))
            using (var response = await send(HttpMethod.Post, url, content, timeout, default(CancellationToken), true))
            {
                await checkResponse(response, throwOnErrorResponse);
                // Reached only on success; an empty body gives default(TResponse).
                return deserialize<TResponse>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Puts a JSON body and returns the answer. A non-success answer raises ModelStateException
        /// when throwOnErrorResponse is set, HttpRequestException otherwise.
        /// </summary>
        public async Task<HttpResponseMessage> Put<TRequest>(TRequest body, string url, bool throwOnErrorResponse = false)
        {
            using (var content = createContent(body, JsonContentType))
            {
                // The response is not disposed here: the caller owns it and must dispose it. The
                // request content is disposed when the using block ends, after the answer has
                // arrived.
                var response = await send(HttpMethod.Put, url, content, 0, default(CancellationToken), true);
                await checkResponse(response, throwOnErrorResponse);

                return response;
            }
        }

        /// <summary>
        /// Protected so subclasses can raise the same ModelStateException on their own responses.
        /// When there is no content, an empty string is passed to CreateFromJSON.
        /// </summary>
        protected static async Task throwOnErrorResponseAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            throw new ModelStateException(response.StatusCode, Elnorex.Services.CloudApi.Models.ModelStateError.CreateFromJSON(body ?? ""));
        }

        /// <summary>
        /// With throwOnErrorResponse set, a failure raises ModelStateException first, so
        /// HttpRequestException is raised only when the flag is off.
        /// </summary>
        private static async Task checkResponse(HttpResponseMessage response, bool throwOnErrorResponse)
        {
            if (throwOnErrorResponse)
            {
                await throwOnErrorResponseAsync(response);
            }

            await ensureSuccessStatusCode(response);
        }

        private static async Task ensureSuccessStatusCode(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                // The message has the form "404 (Not Found) <request uri>: <body>".
                throw new HttpRequestException($"{(int)response.StatusCode} ({response.ReasonPhrase}) {response.RequestMessage?.RequestUri}: {body}");
            }
        }

        private static HttpContent createContent<TRequest>(TRequest body, string contentType)
        {
            var json = body == null ? "" : JsonConvert.SerializeObject(body);

            if (contentType == MultipartContentType)
            {
                // the soft-AP takes the JSON request as the body of a multipart/form-data post
                var multipart = new ByteArrayContent(Encoding.UTF8.GetBytes(json));
                multipart.Headers.ContentType = new MediaTypeHeaderValue(MultipartContentType);
                return multipart;
            }

            // Any other type, or null, goes out as UTF-8 text with that media type plus a charset
            // parameter.
            return new StringContent(json, Encoding.UTF8, contentType ?? JsonContentType);
        }

        private async Task<HttpResponseMessage> send(HttpMethod method, string url, HttpContent content, int timeout, CancellationToken cancellationToken, bool appendAccessToken)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonContentType));

            // Requests with appendAccessToken false go without the Authorization header even when
            // a token is set.
            if (appendAccessToken && !string.IsNullOrEmpty(Authorization))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Authorization);
            }

            // The client id header is added whenever it is set, whatever appendAccessToken says.
            if (!string.IsNullOrEmpty(ClientIdHeader))
            {
                request.Headers.Add(ClientIdHeaderName, ClientIdHeader);
            }

            // The linked source cancels on either the caller's token or the timer, and disposing
            // it after SendAsync returns stops the timer. A timeout surfaces from SendAsync as a
            // TaskCanceledException.
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                // Example: a timeout of 0 with the default of 10000 waits 10 s, and a timeout of
                // 2500 waits 2.5 s. If both are 0 or less, only the caller's token can cancel.
                var milliseconds = timeout > 0 ? timeout : _timeout;
                if (milliseconds > 0)
                {
                    timeoutSource.CancelAfter(milliseconds);
                }

                // Headers are set on this request and not on the shared HttpClient, so a later
                // change of Authorization affects only later requests.
                return await _webServiceClient.SendAsync(request, timeoutSource.Token);
            }
        }

        private static Elnorex.Services.CloudApi.Models.TokenError tokenError(string json)
        {
            try
            {
                // A body that is not JSON makes the deserializer throw a JsonException, which
                // becomes null so that Post falls back to the status check.
                return deserialize<Elnorex.Services.CloudApi.Models.TokenError>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static T deserialize<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }

            // For a string T, a body that is not a quoted JSON string is returned raw: the body
            // hello gives hello, and the body "hello" with its quotes is deserialized to hello as
            // well.
            if (typeof(T) == typeof(string) && !json.TrimStart().StartsWith("\""))
            {
                return (T)(object)json;
            }

            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
