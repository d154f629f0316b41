/*
 * Drives the license calls on the server: grabbing a license, sending heartbeats, releasing it and
 * fetching a license file. Each method POSTs its request object as JSON to a fixed licensing path
 * and unwraps the ok/result envelope with ProcessWebApiResponseAsync. A request the server answers
 * with ok false therefore comes back as a failed ApiResult carrying the envelope's message.
 */
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Proxy client to licensing controller in PriraTor server
    /// </summary>
    public class LicensingClient : HttpClientBase, ILicensingClient
    {
        public LicensingClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }

        public async Task<ApiResult<ClientDetails>> GrabLicenseAsync(LicensingGrabRequest request)
        {
            using (var response = await PostAsync("api/v1/licensing/Grab", request).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<ClientDetails>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult<ClientDetails>> HeartbeatAsync(LicensingHeartbeatRequest request)
        {
            using (var response = await PostAsync("api/v1/licensing/Heartbeat", request).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<ClientDetails>(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Release uses the untyped envelope parser, so only success and message come back, with no
        /// ClientDetails.
        /// </summary>
        public async Task<ApiResult> ReleaseLicenseAsync(LicensingReleaseRequest request)
        {
            using (var response = await PostAsync("api/v1/licensing/Release", request).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The envelope's result field is parsed as a LicenseKey; on failure Value is default.
        /// </summary>
        public async Task<ApiResult<LicenseKey>> GetFileAsync(LicensingGetFileRequest request)
        {
            using (var response = await PostAsync("api/v1/licensing/GetFile", request).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<LicenseKey>(response).ConfigureAwait(false);
            }
        }
    }
}
