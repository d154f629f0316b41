// Stand-in for the authority server, which cannot be had here: starts it and serves until stopped.
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.StandIn
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            await using (var server = await StandInServer.StartAsync(args).ConfigureAwait(false))
            {
                await server.WaitForShutdownAsync().ConfigureAwait(false);
            }
        }
    }
}
