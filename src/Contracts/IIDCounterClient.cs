/*
 * Declares the ID-counter client: listing all counters and incrementing one by name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="IDCounterClient"/>.
    /// </summary>
    public interface IIDCounterClient
    {
        Task<ApiResult<IEnumerable<IDCounter>>> GetAllCountersAsync();
        /// <summary>
        /// Returns the counter as an IDCounter, whose Value the example prints after each
        /// increment.
        /// </summary>
        Task<ApiResult<IDCounter>> IncrementCounterAsync(IDCounterIncrementRequest request);
    }
}
