// Stand-in for the authority server: server info, ID counters, config profiles, licensing and
// throughput counters.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NodaTime;
using PriraTor.AuthorityServer.Contracts.Definitions;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;
using PriraTor.AuthorityServer.Contracts.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PriraTor.AuthorityServer.StandIn
{
    public sealed partial class StandInServer
    {
        private static void MapServiceRoutes(WebApplication app)
        {
            app.MapGet("api/v1/server/info", () => Json(new ServerInfo
            {
                Name = Environment.MachineName,
                Version = typeof(StandInServer).Assembly.GetName().Version.ToString()
            }));

            var counters = new List<IDCounter>();
            app.MapGet("api/v1/counters", () => Json(counters));
            app.MapPut("api/v1/counters/increment", async (HttpRequest request) =>
            {
                var increment = await ReadAsync<IDCounterIncrementRequest>(request).ConfigureAwait(false);
                var counter = counters.FirstOrDefault(c => c.Name == increment.Name);
                if (counter == null)
                {
                    counter = new IDCounter { Name = increment.Name };
                    counters.Add(counter);
                }
                counter.Value += increment.Increment;
                return Json(counter);
            });

            // The profiles folder is read each time, so files put there later are served too.
            var profiles_folder = app.Configuration["ProfilesFolder"];
            app.MapPost("api/v1/config/updates", async (HttpRequest request) =>
            {
                var update_request = await ReadAsync<ConfigProfileUpdateRequest>(request).ConfigureAwait(false);
                var updates = new List<ConfigProfileUpdate>();
                if (!string.IsNullOrEmpty(profiles_folder) && Directory.Exists(profiles_folder))
                {
                    foreach (var path in Directory.EnumerateFiles(profiles_folder, "*", SearchOption.AllDirectories))
                    {
                        var modified = Instant.FromDateTimeUtc(File.GetLastWriteTimeUtc(path));
                        if (update_request?.ModifiedAfter == null || modified > update_request.ModifiedAfter.Value)
                        {
                            updates.Add(new ConfigProfileUpdate { Path = Path.GetRelativePath(profiles_folder, path).Replace(Path.DirectorySeparatorChar, '/'), Modified = modified });
                        }
                    }
                }
                return Json(updates);
            });
            app.MapGet("profiles/{**path}", (string path) =>
            {
                var full_path = string.IsNullOrEmpty(profiles_folder) ? null : Path.Combine(profiles_folder, path);
                if (full_path == null || !File.Exists(full_path))
                {
                    return Error(StatusCodes.Status404NotFound, ApiErrorCodes.NOT_FOUND, $"No profile file '{path}'");
                }
                return Results.File(File.ReadAllBytes(full_path), "application/octet-stream");
            });

            // A licence server's stand-in never grants: every request is refused.
            app.MapPost("api/v1/licensing/Grab", async (HttpRequest request) =>
                Refuse($"Licence refused for network key '{(await ReadAsync<LicensingGrabRequest>(request).ConfigureAwait(false)).NetworkKey}': this stand-in grants no licence"));
            // Heartbeat, Release and GetFile requests carry the same ClientId alone.
            foreach (var action in new[] { "Heartbeat", "Release", "GetFile" })
            {
                app.MapPost("api/v1/licensing/" + action, async (HttpRequest request) =>
                    Refuse($"{action} refused for client id '{(await ReadAsync<LicensingReleaseRequest>(request).ConfigureAwait(false)).ClientId}': this stand-in grants no licence"));
            }

            var throughput = new List<ThroughputStatus>();
            app.MapGet("api/v1/throughput/counters", () => Envelope(throughput));
            app.MapPut("api/v1/throughput/{name}", (string name) =>
            {
                var status = throughput.FirstOrDefault(t => t.Name == name);
                if (status == null)
                {
                    return Json(new ThroughputStatusResponse { Name = name, ok = false, ErrorMessage = $"No throughput counter named '{name}'" });
                }
                return Json(new ThroughputStatusResponse { Name = name, Count = status.Count, ok = true });
            });
            app.MapPost("api/v1/throughput/{name}", async (string name, HttpRequest request) =>
            {
                var data = await ReadAsync<ThroughputStatus>(request).ConfigureAwait(false);
                var status = throughput.FirstOrDefault(t => t.Name == name);
                if (status == null)
                {
                    status = new ThroughputStatus { Name = name };
                    throughput.Add(status);
                }
                status.Count += data.Count;
                return Json(new ThroughputStatusResponse { Name = name, Count = status.Count, ok = true });
            });
        }
    }
}
