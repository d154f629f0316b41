/*
 * Starts one StandInServer for a test collection on loopback, with OS-chosen ports and a fresh
 * temporary profiles folder, and removes both afterwards. InitializeAsync writes two files with
 * fixed UTC last-write times before the server starts: an older one at the top and a newer one
 * under "scan". Settings go in as command-line style arguments, including one table with Id 7 and
 * Name "Prices". Client<TClient> builds any client type whose constructor takes options, a message
 * handler and a logger.
 */
using Microsoft.Extensions.Logging.Abstractions;
using PriraTor.AuthorityServer.StandIn;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace PriraTor.AuthorityServer.Client.Tests
{
    /// <summary>
    /// One stand-in server on 127.0.0.1 for the tests of the "stand-in" collection, with a profiles
    /// folder of two files and one table.
    /// </summary>
    public sealed class StandInFixture : IAsyncLifetime
    {
        public StandInServer Server { get; private set; }

        /// <summary>
        /// Created when the fixture is constructed, so the path already exists when InitializeAsync
        /// passes it to the server.
        /// </summary>
        public string ProfilesFolder { get; } = Directory.CreateTempSubdirectory().FullName;

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(Path.Combine(ProfilesFolder, "scan"));
            File.WriteAllText(Path.Combine(ProfilesFolder, "old.ini"), "old");
            File.SetLastWriteTimeUtc(Path.Combine(ProfilesFolder, "old.ini"), new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            File.WriteAllText(Path.Combine(ProfilesFolder, "scan", "profile.xml"), "<profile/>");
            File.SetLastWriteTimeUtc(Path.Combine(ProfilesFolder, "scan", "profile.xml"), new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // Both ports are "0", so tests read the real ones from Server. "Tables:0:Id" is the
            // configuration key form for element 0 of an array.
            Server = await StandInServer.StartAsync(new[]
            {
                "--urls", "http://127.0.0.1:0", "--LicenseServerPort", "0", "--ProfilesFolder", ProfilesFolder,
                "--Tables:0:Id", "7", "--Tables:0:Name", "Prices"
            });
        }

        /// <summary>
        /// A client of the given kind on the stand-in, as a program builds one.
        /// </summary>
        public TClient Client<TClient>(HttpMessageHandler message_handler = null, string path = "")
        {
            // The path is appended to BaseAddress as is. Tenant and key are fixed for every
            // client.
            var options = new HttpClientOptions(Server.BaseAddress + path, "tenant-1", "key-1");
            // Activator picks the constructor matching these three arguments and throws at run
            // time if there is none. A null handler becomes a new HttpClientHandler.
            return (TClient)Activator.CreateInstance(typeof(TClient), options, message_handler ?? new HttpClientHandler(), NullLogger.Instance);
        }

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            // The server is disposed first, so the folder is deleted recursively only after it has
            // stopped.
            Directory.Delete(ProfilesFolder, true);
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
