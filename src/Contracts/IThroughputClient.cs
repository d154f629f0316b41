/*
 * Declares the throughput client: listing counters, checking one by name and incrementing one by
 * name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="ThroughputClient"/>.
    /// </summary>
    public interface IThroughputClient
    {
        Task<ApiResult<IEnumerable<ThroughputStatus>>> GetAllCountersAsync();
        Task<ApiResult<ThroughputStatus>> CheckCounterAsync(string counter_name);
        /// <summary>
        /// Besides the name, the increment takes a whole ThroughputStatus, which itself has a Name
        /// and a Count.
        /// </summary>
        Task<ApiResult<ThroughputStatus>> IncrementCounterAsync(string counter_name, ThroughputStatus data);
    }
}
