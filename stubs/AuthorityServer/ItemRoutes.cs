// Stand-in for the authority server: discovery profile sets and profiles, grid profiles and their
// input and output documents, all on the same set and item routes over MemoryStore.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NodaTime;
using PriraTor.AuthorityServer.Contracts.Discovery;
using PriraTor.AuthorityServer.Contracts.LineItems;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Response;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.AuthorityServer.StandIn
{
    public sealed partial class StandInServer
    {
        private static void MapItemRoutes(WebApplication app)
        {
            var profile_sets = MapSets<DiscoveryProfileSet>(app, "api/v1/discovery/profile-sets", "profile set", s => s.Id, (s, id) => s.Id = id, (s, sent) => s.Name = sent.Name);
            var profiles = MapItems<DiscoveryProfileSet, DiscoveryProfile>(app, "api/v1/discovery/profile-sets/{id:guid}/profiles", "profile", profile_sets, p => p.Meta, (p, meta) => p.Meta = meta, (p, sent) => p.Name = sent.Name);
            app.MapPost("api/v1/discovery/profile-sets/{id:guid}/profiles/reorder", async (Guid id, HttpRequest request) =>
            {
                var ordered_profile_ids = await ReadAsync<List<Guid>>(request).ConfigureAwait(false);
                if (profile_sets.Find(Guid.Empty, id) == null)
                {
                    return Refuse($"No profile set with id {id}");
                }
                if (!profiles.Reorder(id, ordered_profile_ids))
                {
                    return Refuse($"The order must name each profile of set {id} once");
                }
                return Json(new WebApiResult { ok = true });
            });

            var grid_profiles = MapSets<GridProfile>(app, "api/v1/lineitems/GridProfiles", "grid profile", g => g.Id, (g, id) => g.Id = id, (g, sent) => g.Name = sent.Name);
            MapItems<GridProfile, InputDocument>(app, "api/v1/lineitems/GridProfiles/{id:guid}/InputDocuments", "input document", grid_profiles, d => d.Meta, (d, meta) => d.Meta = meta, (d, sent) => d.Name = sent.Name);
            MapItems<GridProfile, OutputDocument>(app, "api/v1/lineitems/GridProfiles/{id:guid}/OutputDocuments", "output document", grid_profiles, d => d.Meta, (d, meta) => d.Meta = meta, (d, sent) => d.Name = sent.Name);
        }

        /// <summary>
        /// List and create on the route, read, update and delete on route/{id}; the server gives a
        /// new set its Id.
        /// </summary>
        private static MemoryStore<TSet> MapSets<TSet>(WebApplication app, string route, string label, Func<TSet, Guid> get_id, Action<TSet, Guid> set_id, Action<TSet, TSet> update) where TSet : class
        {
            var sets = new MemoryStore<TSet>(get_id);
            app.MapGet(route, () => Envelope(sets.List(Guid.Empty)));
            app.MapPost(route, async (HttpRequest request) =>
            {
                var set = await ReadAsync<TSet>(request).ConfigureAwait(false);
                set_id(set, Guid.NewGuid());
                sets.List(Guid.Empty).Add(set);
                return Envelope(set);
            });
            app.MapGet(route + "/{id:guid}", (Guid id) =>
            {
                var set = sets.Find(Guid.Empty, id);
                return set == null ? Refuse($"No {label} with id {id}") : Envelope(set);
            });
            app.MapPost(route + "/{id:guid}", async (Guid id, HttpRequest request) =>
            {
                var sent = await ReadAsync<TSet>(request).ConfigureAwait(false);
                var set = sets.Find(Guid.Empty, id);
                if (set == null)
                {
                    return Refuse($"No {label} with id {id}");
                }
                update(set, sent);
                return Envelope(set);
            });
            app.MapDelete(route + "/{id:guid}", (Guid id) =>
            {
                var set = sets.Find(Guid.Empty, id);
                if (set == null)
                {
                    return Refuse($"No {label} with id {id}");
                }
                sets.List(Guid.Empty).Remove(set);
                return Envelope(set);
            });
            return sets;
        }

        /// <summary>
        /// Items of the set named by {id}: list with the created_after and modified_after filters
        /// and create on the route, update and delete on route/{uid}. The server sets Meta.
        /// </summary>
        private static MemoryStore<TItem> MapItems<TSet, TItem>(WebApplication app, string route, string label, MemoryStore<TSet> sets, Func<TItem, Meta> get_meta, Action<TItem, Meta> set_meta, Action<TItem, TItem> update) where TSet : class where TItem : class
        {
            var items = new MemoryStore<TItem>(item => get_meta(item).Uid);
            app.MapGet(route, (Guid id, DateTimeOffset? created_after, DateTimeOffset? modified_after) =>
            {
                if (sets.Find(Guid.Empty, id) == null)
                {
                    return Refuse($"No set with id {id}");
                }
                return Envelope(items.List(id)
                    .Where(item => created_after == null || get_meta(item).Created > Instant.FromDateTimeOffset(created_after.Value))
                    .Where(item => modified_after == null || get_meta(item).Modified > Instant.FromDateTimeOffset(modified_after.Value))
                    .ToList());
            });
            app.MapPost(route, async (Guid id, HttpRequest request) =>
            {
                var item = await ReadAsync<TItem>(request).ConfigureAwait(false);
                if (sets.Find(Guid.Empty, id) == null)
                {
                    return Refuse($"No set with id {id}");
                }
                var now = SystemClock.Instance.GetCurrentInstant();
                set_meta(item, new Meta { Uid = Guid.NewGuid(), Created = now, Modified = now });
                items.List(id).Add(item);
                return Envelope(item);
            });
            app.MapPost(route + "/{uid:guid}", async (Guid id, Guid uid, HttpRequest request) =>
            {
                var sent = await ReadAsync<TItem>(request).ConfigureAwait(false);
                var item = items.Find(id, uid);
                if (item == null)
                {
                    return Refuse($"No {label} {uid} in set {id}");
                }
                update(item, sent);
                get_meta(item).Modified = SystemClock.Instance.GetCurrentInstant();
                return Envelope(item);
            });
            app.MapDelete(route + "/{uid:guid}", (Guid id, Guid uid) =>
            {
                var item = items.Find(id, uid);
                if (item == null)
                {
                    return Refuse($"No {label} {uid} in set {id}");
                }
                items.List(id).Remove(item);
                return Envelope(item);
            });
            return items;
        }
    }
}
