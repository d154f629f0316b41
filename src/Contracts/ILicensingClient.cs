/*
 * Declares the HTTP licensing calls: grab, heartbeat, release and fetching a licence key.
 */
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="LicensingClient"/>.
    /// </summary>
    public interface ILicensingClient
    {
        Task<ApiResult<ClientDetails>> GrabLicenseAsync(LicensingGrabRequest request);
        /// <summary>
        /// Heartbeat, release and get-file requests each carry only a ClientId, the field that
        /// ClientDetails returns.
        /// </summary>
        Task<ApiResult<ClientDetails>> HeartbeatAsync(LicensingHeartbeatRequest request);
        Task<ApiResult> ReleaseLicenseAsync(LicensingReleaseRequest request);
        Task<ApiResult<LicenseKey>> GetFileAsync(LicensingGetFileRequest request);
    }
}
