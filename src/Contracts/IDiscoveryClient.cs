/*
 * Declares the discovery client: create, read, update and delete on profile sets keyed by Guid and
 * on the profiles within a set, plus reordering a set's profiles.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Discovery;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="DiscoveryClient"/>.
    /// </summary>
    public interface IDiscoveryClient
    {
        Task<ApiResult<IEnumerable<DiscoveryProfileSet>>> GetAllDiscoveryProfileSetsAsync();
        Task<ApiResult<DiscoveryProfileSet>> GetDiscoveryProfileSetAsync(Guid id);
        Task<ApiResult<DiscoveryProfileSet>> CreateDiscoveryProfileSetAsync(DiscoveryProfileSet discovery_profile_set);
        Task<ApiResult<DiscoveryProfileSet>> UpdateDiscoveryProfileSetAsync(Guid id, DiscoveryProfileSet discovery_profile_set);
        Task<ApiResult<DiscoveryProfileSet>> DeleteDiscoveryProfileSetAsync(Guid id);
        /// <summary>
        /// Both time filters default to null, so callers may pass only the set id.
        /// </summary>
        Task<ApiResult<IEnumerable<DiscoveryProfile>>> GetDiscoveryProfilesAsync(Guid id, DateTimeOffset? created_after = null, DateTimeOffset? modified_after = null);
        Task<ApiResult<DiscoveryProfile>> CreateDiscoveryProfileAsync(Guid id, DiscoveryProfile discovery_profile);
        Task<ApiResult<DiscoveryProfile>> UpdateDiscoveryProfileAsync(Guid id, DiscoveryProfile discovery_profile);
        /// <summary>
        /// Unlike deleting a set, deleting a profile takes the whole profile as well as the set's
        /// Guid; DiscoveryProfile has no Id of its own, only its Meta.
        /// </summary>
        Task<ApiResult<DiscoveryProfile>> DeleteDiscoveryProfileAsync(Guid id, DiscoveryProfile discovery_profile);
        /// <summary>
        /// Gives a non-generic ApiResult, so no reordered list comes back.
        /// </summary>
        Task<ApiResult> ReOrderDiscoveryProfilesAsync(Guid id, IList<Guid> ordered_profile_ids);
    }
}
