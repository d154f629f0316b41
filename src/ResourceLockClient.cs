/*
 * Posts resource-lock claims and releases to the server's locks routes and wraps the answers in
 * ApiResult values. Unlike the line-items and table clients, it parses replies with
 * ProcessResponseAsync rather than ProcessWebApiResponseAsync. Claims come back as lock data, and
 * per the existing doc comment a refused claim carries the conflicting resource. Releases return a
 * plain ApiResult with no payload.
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
    public class ResourceLockClient : HttpClientBase, IResourceLockClient
    {
        /// <summary>
        /// Claim the lock on the resource.
        /// </summary>
        /// <param name="claim">The resource to lock with a little data.</param>
        /// <returns>The conflicting resource if the lock is not granted.</returns>
        public async Task<ApiResult<ResourceLockData>> LockAsync(ResourceLockData claim)
        {
            using (var response = await PostAsync("api/v1/locks/lock", claim).ConfigureAwait(false))
            {
                return await ProcessResponseAsync<ResourceLockData>(response)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The whole claims collection is posted as one request body to lock-many; how the server
        /// treats claims it cannot grant is decided on its side.
        /// </summary>
        public async Task<ApiResult<IEnumerable<ResourceLockData>>> LockManyAsync(IEnumerable<ResourceLockData> claims)
        {
            using (var response = await PostAsync("api/v1/locks/lock-many", claims).ConfigureAwait(false))
            {
                return await ProcessResponseAsync<IEnumerable<ResourceLockData>>(response)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same request shape as LockManyAsync but sent to the lock-all route, so the server
        /// applies that route's rule to the batch.
        /// </summary>
        public async Task<ApiResult<IEnumerable<ResourceLockData>>> LockAllAsync(IEnumerable<ResourceLockData> claims)
        {
            using (var response = await PostAsync("api/v1/locks/lock-all", claims).ConfigureAwait(false))
            {
                return await ProcessResponseAsync<IEnumerable<ResourceLockData>>(response)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The lock data itself is posted as the release body, so callers pass back the claim they
        /// hold.
        /// </summary>
        public async Task<ApiResult> ReleaseAsync(ResourceLockData resource_lock)
        {
            using (var response = await PostAsync("api/v1/locks/release", resource_lock).ConfigureAwait(false))
            {
                // The non-generic overload reads no payload, so the result reports only success or
                // failure.
                return await ProcessResponseAsync(response)
                    .ConfigureAwait(false);
            }
        }

        public async Task<ApiResult> ReleaseManyAsync(IEnumerable<ResourceLockData> resource_locks)
        {
            using (var response = await PostAsync("api/v1/locks/release-many", resource_locks).ConfigureAwait(false))
            {
                return await ProcessResponseAsync(response)
                    .ConfigureAwait(false);
            }
        }

        public ResourceLockClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }
    }
}
