/*
 * Declares the resource-lock client: claiming one lock, claiming many through two calls, and
 * releasing one or many.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="ResourceLockClient"/>.
    /// </summary>
    public interface IResourceLockClient
    {
        Task<ApiResult<ResourceLockData>> LockAsync(ResourceLockData claim);
        Task<ApiResult<IEnumerable<ResourceLockData>>> LockManyAsync(IEnumerable<ResourceLockData> claims);
        /// <summary>
        /// Has the same signature as LockManyAsync, so the types do not tell the two apart.
        /// </summary>
        Task<ApiResult<IEnumerable<ResourceLockData>>> LockAllAsync(IEnumerable<ResourceLockData> claims);
        Task<ApiResult> ReleaseAsync(ResourceLockData resource_lock);
        Task<ApiResult> ReleaseManyAsync(IEnumerable<ResourceLockData> resource_locks);
    }
}
