// Stand-in for the authority server: resource locks, one owner a resource, held in memory.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using PriraTor.AuthorityServer.Contracts.Definitions;
using PriraTor.AuthorityServer.Contracts.Models;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.AuthorityServer.StandIn
{
    public sealed partial class StandInServer
    {
        private static void MapLockRoutes(WebApplication app)
        {
            // Resource to owner.
            var locks = new Dictionary<string, string>();

            // The lock that stops the claim, or null when the resource is free or the claimant's.
            ResourceLockData Conflict(ResourceLockData claim)
            {
                return locks.TryGetValue(claim.Resource, out var owner) && owner != claim.Owner
                    ? new ResourceLockData { Resource = claim.Resource, Owner = owner }
                    : null;
            }

            app.MapPost("api/v1/locks/lock", async (HttpRequest request) =>
            {
                var claim = await ReadAsync<ResourceLockData>(request).ConfigureAwait(false);
                var conflict = Conflict(claim);
                if (conflict != null)
                {
                    return Json(conflict);
                }
                locks[claim.Resource] = claim.Owner;
                return Results.Ok();
            });
            app.MapPost("api/v1/locks/lock-many", async (HttpRequest request) =>
            {
                var conflicts = new List<ResourceLockData>();
                foreach (var claim in await ReadAsync<List<ResourceLockData>>(request).ConfigureAwait(false))
                {
                    var conflict = Conflict(claim);
                    if (conflict != null)
                    {
                        conflicts.Add(conflict);
                    }
                    else
                    {
                        locks[claim.Resource] = claim.Owner;
                    }
                }
                return Json(conflicts);
            });
            app.MapPost("api/v1/locks/lock-all", async (HttpRequest request) =>
            {
                var claims = await ReadAsync<List<ResourceLockData>>(request).ConfigureAwait(false);
                var conflicts = claims.Select(Conflict).Where(conflict => conflict != null).ToList();
                if (conflicts.Count == 0)
                {
                    claims.ForEach(claim => locks[claim.Resource] = claim.Owner);
                }
                return Json(conflicts);
            });

            // Frees the locks only when the owner holds every one of them.
            IResult Release(List<ResourceLockData> resource_locks)
            {
                var not_held = resource_locks.FirstOrDefault(l => !locks.TryGetValue(l.Resource, out var owner) || owner != l.Owner);
                if (not_held != null)
                {
                    return Error(StatusCodes.Status409Conflict, ApiErrorCodes.LOCK_NOT_HELD, $"'{not_held.Owner}' holds no lock on '{not_held.Resource}'");
                }
                resource_locks.ForEach(l => locks.Remove(l.Resource));
                return Results.Ok();
            }

            app.MapPost("api/v1/locks/release", async (HttpRequest request) =>
                Release(new List<ResourceLockData> { await ReadAsync<ResourceLockData>(request).ConfigureAwait(false) }));
            app.MapPost("api/v1/locks/release-many", async (HttpRequest request) =>
                Release(await ReadAsync<List<ResourceLockData>>(request).ConfigureAwait(false)));
        }
    }
}
