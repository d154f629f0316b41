/*
 * Declares a config-profile client's two calls: listing profile updates and downloading a file
 * between two paths.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="ConfigProfileClient"/>.
    /// </summary>
    public interface IConfigProfileClient
    {
        Task<ApiResult<IEnumerable<ConfigProfileUpdate>>> GetUpdatesAsync(ConfigProfileUpdateRequest request);
        /// <summary>
        /// Yields a non-generic ApiResult, so no payload comes back to the caller.
        /// </summary>
        Task<ApiResult> DownloadFileAsync(string source_path, string target_path);
    }
}
