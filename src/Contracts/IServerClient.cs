using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="ServerClient"/>.
    /// </summary>
    public interface IServerClient
    {
        Task<ApiResult<ServerInfo>> GetServerInfoAsync();
    }
}
