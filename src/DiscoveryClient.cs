/*
 * Wraps the server's discovery endpoints for profile sets and for the ordered profiles inside each
 * set, turning each call into one HTTP request through HttpClientBase. Each method builds a
 * relative URL and sends GET, POST or DELETE with an optional JSON body. It disposes the response
 * once it has been read and unwraps the server's ok/result envelope through
 * ProcessWebApiResponseAsync. A request that the server answers with ok false therefore comes back
 * as a failed ApiResult rather than an exception. Single profiles are addressed by the set Guid
 * plus the profile's Meta.Uid.
 */
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Discovery;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Proxy client to agent discovery in PriraTor server
    /// </summary>
    public class DiscoveryClient : HttpClientBase, IDiscoveryClient
    {
        /// <summary>
        /// Options, handler and logger go straight to HttpClientBase, which owns the HttpClient and
        /// its disposal.
        /// </summary>
        public DiscoveryClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }

        public async Task<ApiResult<IEnumerable<DiscoveryProfileSet>>> GetAllDiscoveryProfileSetsAsync()
        {
            using (var response = await GetAsync("api/v1/discovery/profile-sets").ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<DiscoveryProfileSet>>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfileSet>> GetDiscoveryProfileSetAsync(Guid id)
        {
            // The D format writes the Guid as 32 hex digits in hyphenated groups, e.g.
            // profile-sets/3f2504e0-4f89-11d3-9a0c-0305e82c3301.
            using (var response = await GetAsync(string.Format("api/v1/discovery/profile-sets/{0:D}", id)).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfileSet>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfileSet>> CreateDiscoveryProfileSetAsync(DiscoveryProfileSet discovery_profile_set)
        {
            using (var response = await PostAsync("api/v1/discovery/profile-sets", discovery_profile_set).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfileSet>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfileSet>> UpdateDiscoveryProfileSetAsync(Guid id, DiscoveryProfileSet discovery_profile_set)
        {
            // The update goes to the set's own URL as a POST, with the whole set serialised as the
            // body.
            using (var response = await PostAsync(string.Format("api/v1/discovery/profile-sets/{0:D}", id), discovery_profile_set).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfileSet>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfileSet>> DeleteDiscoveryProfileSetAsync(Guid id)
        {
            // Passing null as the payload means SendAsync attaches no content, so the DELETE has
            // no body; the typed result is whatever the envelope's result field holds.
            using (var response = await DeleteAsync<object>(string.Format("api/v1/discovery/profile-sets/{0:D}", id), null).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfileSet>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<IEnumerable<DiscoveryProfile>>> GetDiscoveryProfilesAsync(Guid id, DateTimeOffset? created_after = null, DateTimeOffset? modified_after = null)
        {
            // Optional filters become query parameters; with neither given the list stays empty
            // and no '?' is appended below.
            var criteria = new List<string>();
            if (created_after.HasValue)
            {
                // The round-trip 'o' format keeps the offset, and escaping turns its ':' into %3A
                // and a '+' offset sign into %2B so the value survives in the query string.
                criteria.Add($"created_after={Uri.EscapeDataString(created_after.Value.ToString("o"))}"); // format as ISO8601
            }
            if (modified_after.HasValue)
            {
                criteria.Add($"modified_after={Uri.EscapeDataString(modified_after.Value.ToString("o"))}"); // format as ISO8601
            }
            // With both filters set this yields .../profiles?created_after=...&modified_after=...,
            // always in that fixed order.
            var url = string.Format("api/v1/discovery/profile-sets/{0:D}/profiles", id) + (criteria.Any() ? "?" + string.Join("&", criteria) : "");
            using (var response = await GetAsync(url).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<DiscoveryProfile>>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfile>> CreateDiscoveryProfileAsync(Guid id, DiscoveryProfile discovery_profile)
        {
            using (var response = await PostAsync(string.Format("api/v1/discovery/profile-sets/{0:D}/profiles", id), discovery_profile).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfile>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfile>> UpdateDiscoveryProfileAsync(Guid id, DiscoveryProfile discovery_profile)
        {
            // The profile is located by its own Meta.Uid, so discovery_profile and its Meta must
            // not be null.
            using (var response = await PostAsync(string.Format("api/v1/discovery/profile-sets/{0:D}/profiles/{1}", id, discovery_profile.Meta.Uid), discovery_profile).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfile>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<DiscoveryProfile>> DeleteDiscoveryProfileAsync(Guid id, DiscoveryProfile discovery_profile)
        {
            // Only the Uid of discovery_profile is used here; nothing else of the object is sent,
            // as the payload is null.
            using (var response = await DeleteAsync<object>(string.Format("api/v1/discovery/profile-sets/{0:D}/profiles/{1}", id, discovery_profile.Meta.Uid), null).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<DiscoveryProfile>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult> ReOrderDiscoveryProfilesAsync(Guid id, IList<Guid> ordered_profile_ids)
        {
            // The list order is the requested order; it is serialised as a JSON array of Guids,
            // and only the envelope's ok flag and message are kept in the untyped result.
            using (var response = await PostAsync(string.Format("api/v1/discovery/profile-sets/{0:D}/profiles/reorder", id), ordered_profile_ids).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync(response).ConfigureAwait(false);
            }
        }
    }
}
