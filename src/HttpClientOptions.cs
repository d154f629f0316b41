using System;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Options type for configuring http clients
    /// </summary>
    public class HttpClientOptions
    {
        private const int DEFAULT_TIMEOUT_SECONDS = 30;

        /// <summary>
        /// Base URI for requests will all be relative to
        /// </summary>
        public Uri BaseAddress { get; set; }

        /// <summary>
        /// API-Key to send in the <code>X-Api-Key</code> header of every request to PriraTor server
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Tenant-Id to send in the <code>Tenant-Id</code> header of every request to PriraTor server
        /// </summary>
        public string TenantId { get; set; }

        /// <summary>
        /// Timeout to apply to all requests by default
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_SECONDS);

        public HttpClientOptions()
        {
        }

        /// <summary>
        /// The string form builds a Uri, so a malformed or relative base address throws
        /// UriFormatException here.
        /// </summary>
        public HttpClientOptions(string base_address, string tenant_id = null, string api_key = null, int timeout_seconds = DEFAULT_TIMEOUT_SECONDS) : this(new Uri(base_address), tenant_id, api_key, TimeSpan.FromSeconds(timeout_seconds))
        {
        }

        public HttpClientOptions(Uri base_address, string tenant_id = null, string api_key = null, TimeSpan? timeout = null)
        {
            BaseAddress = base_address;
            TenantId = tenant_id;
            ApiKey = api_key;
            // A null timeout falls back to 30 seconds, the same default as the property
            // initialiser.
            Timeout = timeout ?? TimeSpan.FromSeconds(DEFAULT_TIMEOUT_SECONDS);
        }
    }
}
