/*
 * Fetches server information from the api/v1/server/info route and returns it as an ApiResult of
 * ServerInfo.
 */
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Models;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Client
{
    public class ServerClient : HttpClientBase, IServerClient
    {
        public async Task<ApiResult<ServerInfo>> GetServerInfoAsync()
        {
            using (var response = await GetAsync("api/v1/server/info").ConfigureAwait(false))
            {
                // Parsed with ProcessResponseAsync, the same path the lock client uses, rather
                // than the WebApi variant.
                return await ProcessResponseAsync<ServerInfo>(response).ConfigureAwait(false);
            }
        }

        public ServerClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }
    }
}
