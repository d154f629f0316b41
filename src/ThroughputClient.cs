/*
 * Reads and advances named throughput counters on the server. The list call uses the WebApi parser
 * directly. Check and increment calls read a ThroughputStatusResponse and convert it through
 * TransformThroughputStatus, so the response's ok flag decides between a success and an error
 * ApiResult.
 */
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Response;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    public class ThroughputClient : HttpClientBase, IThroughputClient
    {
        public async Task<ApiResult<IEnumerable<ThroughputStatus>>> GetAllCountersAsync()
        {
            using (var response = await GetAsync("api/v1/throughput/counters").ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<ThroughputStatus>>(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<ThroughputStatus>> CheckCounterAsync(string counter_name)
        {
            // A PUT with no body reads the counter's status; counter_name goes into the path
            // unescaped, so characters such as '/' or '?' change the route.
            using (var response = await PutAsync<ThroughputStatusResponse>($"api/v1/throughput/{counter_name}", null).ConfigureAwait(false))
            {
                // ProcessResponseAsync parses the body as ThroughputStatusResponse and then hands
                // it to TransformThroughputStatus to build the final result.
                return await ProcessResponseAsync<ThroughputStatus, ThroughputStatusResponse>(response, TransformThroughputStatus)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// ok true gives a success wrapping the response cast to ThroughputStatus through the
        /// conversion defined for that type; ok false gives an error carrying the response's
        /// ErrorMessage.
        /// </summary>
        private static ApiResult<ThroughputStatus> TransformThroughputStatus(ThroughputStatusResponse result)
        {
            if (result.ok)
            {
                return ApiResult.Ok((ThroughputStatus)result);
            }
            else
            { 
                return ApiResult.Error<ThroughputStatus>(result.ErrorMessage);
            }
        }

        /// <summary>
        /// Increment the counter.
        /// </summary>
        /// <param name="counter_name">The name of the counter</param>
        /// <param name="data">The data to pass to the server</param>
        /// <returns>The data from the server</returns>
        public async Task<ApiResult<ThroughputStatus>> IncrementCounterAsync(string counter_name, ThroughputStatus data)
        {
            // Same path as CheckCounterAsync but a POST carrying data as the body, with replies
            // mapped by the same transform.
            using (var response = await PostAsync($"api/v1/throughput/{counter_name}", data).ConfigureAwait(false))
            {
                return await ProcessResponseAsync<ThroughputStatus, ThroughputStatusResponse>(response, TransformThroughputStatus)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The options, handler and logger go unchanged to HttpClientBase.
        /// </summary>
        public ThroughputClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }
    }
}
