/*
 * Checks an authority server in three steps: prints its name and version, increments the counter
 * "example" twice, then asks the TCP licence service for a licence. args[0] is an absolute base
 * URI whose host also serves the licence connection; args[1] is the licence port. Each client is
 * disposed before the next step starts.
 */
using Microsoft.Extensions.Logging.Abstractions;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Client.Tcp;
using PriraTor.AuthorityServer.Contracts.Request;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraTor.AuthorityServer.Example
{
    /// <summary>
    /// Usage: Example BASE_ADDRESS LICENSE_PORT. Prints the server info, increments a counter twice
    /// and tries to grab a network licence.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            // A missing args[0] or a relative URI throws here, before any request is made.
            var base_address = new Uri(args[0]);
            var options = new HttpClientOptions(base_address);

            using (var server_client = new ServerClient(options, new HttpClientHandler(), NullLogger.Instance))
            {
                var info = await server_client.GetServerInfoAsync().ConfigureAwait(false);
                // info.Value is read only when Success is true.
                Console.WriteLine(info.Success ? $"Server: {info.Value.Name} {info.Value.Version}" : $"Server info failed: {info.ErrorMessage}");
            }

            using (var counter_client = new IDCounterClient(options, new HttpClientHandler(), NullLogger.Instance))
            {
                for (int i = 0; i < 2; i++)
                {
                    var counter = await counter_client.IncrementCounterAsync(new IDCounterIncrementRequest { Name = "example", Increment = 1 }).ConfigureAwait(false);
                    Console.WriteLine(counter.Success ? $"Counter {counter.Value.Name}: {counter.Value.Value}" : $"Increment failed: {counter.ErrorMessage}");
                }
            }

            using (var license = new NetLicense(NullLogger.Instance))
            {
                // args[1] is parsed only here, after both HTTP steps have run; && skips
                // GrabLicense when Initialise fails.
                if (license.Initialise(base_address.Host, int.Parse(args[1])) && license.GrabLicense("example key"))
                {
                    Console.WriteLine("Licence granted");
                }
                else
                {
                    Console.WriteLine($"Licence refused: {license.ErrorDescription}");
                }
            }
        }
    }
}
