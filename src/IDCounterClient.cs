/*
 * Reads and increments the server's ID counters through HttpClientBase. Unlike the envelope-based
 * clients, both calls use ProcessResponseAsync, so a 2xx body is parsed directly as the counter
 * list or as a single IDCounter.
 */
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Proxy client to IDCounter controller in PriraTor server
    /// </summary>
    public class IDCounterClient : HttpClientBase, IIDCounterClient
    {
        public IDCounterClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }

        public async Task<ApiResult<IEnumerable<IDCounter>>> GetAllCountersAsync()
        {
            using (var response = await GetAsync("api/v1/counters").ConfigureAwait(false))
            {
                return await ProcessResponseAsync<IEnumerable<IDCounter>>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<IDCounter>> IncrementCounterAsync(IDCounterIncrementRequest request)
        {
            // The increment is sent as a PUT with the request serialised as JSON; the reply body
            // is parsed as one IDCounter.
            using (var response = await PutAsync("api/v1/counters/increment", request).ConfigureAwait(false))
            {
                return await ProcessResponseAsync<IDCounter>(response).ConfigureAwait(false);
            }
        }
    }
}
