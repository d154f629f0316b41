/*
 * Supplies the shared HTTP plumbing for the server clients: one HttpClient per instance, header
 * and JSON handling on the way out, and conversion of responses into ApiResult values on the way
 * back. Derived clients call GetAsync, PostAsync, PutAsync, DeleteAsync or GetStreamAsync. These
 * all funnel through SendAsync to attach the Accept, X-Api-Key and Tenant-Id headers and a UTF-8
 * JSON body, then through SendRawAsync to log and send. The caller then hands the response to a
 * Process method: ProcessResponseAsync reads the body as the data itself,
 * ProcessWebApiResponseAsync unwraps an ok/result envelope, and a non-2xx status goes to
 * ProcessFailureResponseAsync. One set of serialiser settings serves both requests and responses.
 */
using PriraTor.AuthorityServer.Contracts.Response;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NodaTime.Serialization.JsonNet;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Base class providing common methods for HttpClient implementations against prirator server
    /// </summary>
    public abstract class HttpClientBase : IDisposable
    {
        /// <summary>
        /// Header names SendAsync adds when ApiKey or TenantId is non-empty.
        /// </summary>
        private const string API_KEY_HEADER = "X-Api-Key";
        private const string TENANT_ID_HEADER = "Tenant-Id";

        protected readonly ILogger _logger;

        private readonly HttpClient _client;
        /// <summary>
        /// Shared by request serialisation and every response parse, so date and time values are
        /// written and read in the same NodaTime format.
        /// </summary>
        private readonly JsonSerializerSettings _serialiserSettings;

        /// <summary>
        /// Custom header name <code>(X-Api-Key)</code> to send with every request for identifying the client
        /// </summary>
        public string ApiKey { get; }

        /// <summary>
        /// Custom header name <code>(Tenant-Id)</code> to send with every request for identifying the tenant to receive the data
        /// </summary>
        public string TenantId { get; }

        /// <param name="options">Client options.</param>
        public HttpClientBase(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));

            _logger = logger;
            // The API key is logged only as '***' or an empty string, never its value, while the
            // base address, tenant and timeout are logged in full.
            _logger.LogDebug($"Initialising {GetType().Name}: BaseUri='{options.BaseAddress}' ApiKey='{(string.IsNullOrEmpty(options.ApiKey) ? "" : "***")}' TenantId='{options.TenantId}' Timeout={options.Timeout.TotalMilliseconds}ms");

            // The HttpClient(handler) constructor takes ownership of message_handler, so disposing
            // this client in Dispose also disposes the handler passed in.
            _client = new HttpClient(message_handler);
            _client.BaseAddress = options.BaseAddress;
            _client.Timeout = options.Timeout;
            _serialiserSettings = new JsonSerializerSettings();
            _serialiserSettings.Formatting = Formatting.Indented;
            // Tzdb is the IANA time zone database, letting NodaTime zoned values in payloads be
            // read and written.
            _serialiserSettings.ConfigureForNodaTime(NodaTime.DateTimeZoneProviders.Tzdb);
            ApiKey = options.ApiKey;
            TenantId = options.TenantId;
        }

        protected Task<HttpResponseMessage> GetAsync(string relative_url)
        {
            return SendAsync(HttpMethod.Get, relative_url);
        }

        /// <summary>
        /// Same GET as GetAsync but asking for application/octet-stream, for file downloads whose
        /// body is not JSON.
        /// </summary>
        protected Task<HttpResponseMessage> GetStreamAsync(string relative_url)
        {
            return SendAsync(HttpMethod.Get, relative_url, null, "application/octet-stream");
        }

        protected Task<HttpResponseMessage> PostAsync<TRequest>(string relative_url, TRequest request)
        {
            return SendAsync(HttpMethod.Post, relative_url, request);
        }

        protected Task<HttpResponseMessage> PutAsync<TRequest>(string relative_url, TRequest request)
        {
            return SendAsync(HttpMethod.Put, relative_url, request);
        }

        protected Task<HttpResponseMessage> DeleteAsync<TRequest>(string relative_url, TRequest request)
        {
            return SendAsync(HttpMethod.Delete, relative_url, request);
        }

        /// <summary>
        /// The request message is disposed when this returns, which leaves the returned response,
        /// and its disposal, to the caller.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string relative_url, object json_payload = null, string accept_content_types = "application/json")
        {
            var url = GetAbsoluteUri(relative_url);
            using (var message = new HttpRequestMessage(method, url))
            {
                // Clearing first makes sure exactly one Accept value is sent, the one passed in.
                message.Headers.Accept.Clear();
                message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(accept_content_types));
                if (!string.IsNullOrEmpty(ApiKey))
                {
                    // TryAddWithoutValidation adds the value without the header parser checking
                    // its format.
                    message.Headers.TryAddWithoutValidation(API_KEY_HEADER, ApiKey);
                }
                if (!string.IsNullOrEmpty(TenantId))
                {
                    message.Headers.TryAddWithoutValidation(TENANT_ID_HEADER, TenantId);
                }
                // A null payload, as the Delete callers pass, leaves the request without content.
                if (json_payload != null)
                {
                    var json = JsonConvert.SerializeObject(json_payload, _serialiserSettings);
                    message.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                return await SendRawAsync(message).ConfigureAwait(false);
            }
        }

        private async Task<HttpResponseMessage> SendRawAsync(HttpRequestMessage request)
        {
            // Only method and full URL are logged; headers, including the API key, are not.
            _logger.LogDebug($"HTTP {request.Method} '{request.RequestUri.AbsoluteUri}'");
            return await _client.SendAsync(request).ConfigureAwait(false);
        }

        private Uri GetAbsoluteUri(string relative_url)
        {
            // Standard relative resolution: a base ending in /app/ keeps app in the result, while
            // a base ending in /app drops that last segment before appending relative_url.
            return new Uri(_client.BaseAddress, relative_url);
        }

        /// <summary>
        /// Status-only variant: a 2xx response counts as success without its body being read.
        /// </summary>
        protected async Task<ApiResult> ProcessResponseAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return new ApiResult(true, null)
                {
                    HttpStatusCode = response.StatusCode,
                    ErrorCode = null
                };
            }

            return await ProcessFailureResponseAsync(response).ConfigureAwait(false);
        }

        protected async Task<ApiResult<TResult>> ProcessResponseAsync<TResult>(HttpResponseMessage response)
        {
            // IsSuccessStatusCode covers 200 through 299; the body is taken to be the TResult
            // itself with no envelope.
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var data = JsonConvert.DeserializeObject<TResult>(json, _serialiserSettings);
                return new ApiResult<TResult>(true, data, null)
                {
                    HttpStatusCode = response.StatusCode,
                    ErrorCode = null
                };
            }

            return await ProcessFailureResponseAsync<TResult>(response).ConfigureAwait(false);
        }

        /// <summary>
        /// For endpoints that wrap replies in an envelope with an ok flag and an ErrorMessage: an
        /// HTTP 2xx with ok false still yields a failed ApiResult, carrying the 2xx status and a
        /// null ErrorCode.
        /// </summary>
        protected async Task<ApiResult> ProcessWebApiResponseAsync(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<WebApiResult>(json, _serialiserSettings);

                ApiResult api_result;
                if (result.ok)
                {
                    api_result = ApiResult.Ok();
                }
                else
                {
                    api_result = ApiResult.Error(result.ErrorMessage);
                }
                api_result.HttpStatusCode = response.StatusCode;
                api_result.ErrorCode = null;
                return api_result;
            }

            return await ProcessFailureResponseAsync(response).ConfigureAwait(false);
        }

        protected async Task<ApiResult<TResult>> ProcessWebApiResponseAsync<TResult>(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<WebApiResult<TResult>>(json, _serialiserSettings);

                ApiResult<TResult> api_result;
                if (result.ok)
                {
                    // The envelope's result field becomes Value; on failure Value stays
                    // default(TResult).
                    api_result = ApiResult.Ok(result.result);
                }
                else
                {
                    api_result = ApiResult.Error<TResult>(result.ErrorMessage);
                }
                api_result.HttpStatusCode = response.StatusCode;
                api_result.ErrorCode = null;
                return api_result;
            }

            return await ProcessFailureResponseAsync<TResult>(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Lets a caller parse the body as TResponse and map it to an ApiResult itself; status and
        /// ErrorCode are overwritten after the mapping, so whatever the delegate sets for them is
        /// lost.
        /// </summary>
        protected async Task<ApiResult<TResult>> ProcessResponseAsync<TResult, TResponse>(HttpResponseMessage response, Func<TResponse, ApiResult<TResult>> transform_response)
        {
            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var result = JsonConvert.DeserializeObject<TResponse>(json, _serialiserSettings);
                var api_result = transform_response(result);
                api_result.HttpStatusCode = response.StatusCode;
                api_result.ErrorCode = null;
                return api_result;
            }

            return await ProcessFailureResponseAsync<TResult>(response).ConfigureAwait(false);
        }

        protected async Task<ApiResult<TResult>> ProcessFailureResponseAsync<TResult>(HttpResponseMessage response)
        {
            // Reading and parsing share one try: if the body is not an ErrorResponse, or is empty
            // and parses to null so the member access throws, the catch builds a message from the
            // status line instead.
            try
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var error = JsonConvert.DeserializeObject<ErrorResponse>(json, _serialiserSettings);

                var result = ApiResult.Error<TResult>(error.ErrorMessage);
                result.HttpStatusCode = response.StatusCode;
                result.ErrorCode = error.ErrorCode;
                return result;
            }
            catch
            {
                // E.g. a 503 with reason Service Unavailable gives 'Server returned HTTP status
                // code 503: Error = Service Unavailable'; the code is NETWORK_ERROR whenever the
                // error body cannot be used.
                var result = ApiResult.Error<TResult>($"Server returned HTTP status code {(int)response.StatusCode}: Error = {response.ReasonPhrase}");
                result.HttpStatusCode = response.StatusCode;
                result.ErrorCode = "NETWORK_ERROR";
                return result;
            }
        }

        /// <summary>
        /// Untyped counterpart of the method above with the same two paths, for callers that expect
        /// no data back.
        /// </summary>
        protected async Task<ApiResult> ProcessFailureResponseAsync(HttpResponseMessage response)
        {
            try
            {
                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var error = JsonConvert.DeserializeObject<ErrorResponse>(json, _serialiserSettings);
                var result = ApiResult.Error(error.ErrorMessage);
                result.HttpStatusCode = response.StatusCode;
                result.ErrorCode = error.ErrorCode;
                return result;
            }
            catch
            {
                var result = ApiResult.Error($"Server returned HTTP status code {(int)response.StatusCode}: Error = {response.ReasonPhrase}");
                result.HttpStatusCode = response.StatusCode;
                result.ErrorCode = "NETWORK_ERROR";
                return result;
            }
        }

        /// <summary>
        /// Set once by Dispose(bool), making repeated Dispose calls no-ops.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// With disposing false, no managed object is touched and only the flag is set; the
        /// HttpClient is released only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    _client.Dispose();
                }

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Calls the virtual overload, so derived clients can override it to release their own
        /// resources as well.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
