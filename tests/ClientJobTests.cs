using NodaTime;
using PriraTor.AuthorityServer.Contracts.Discovery;
using PriraTor.AuthorityServer.Contracts.LineItems;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Request;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace PriraTor.AuthorityServer.Client.Tests
{
    /// <summary>
    /// One test a job, through the real clients against the stand-in server.
    /// </summary>
    [Collection("stand-in")]
    public class ClientJobTests
    {
        private readonly StandInFixture _standIn;

        public ClientJobTests(StandInFixture stand_in)
        {
            _standIn = stand_in;
        }

        [Fact]
        public async Task ServerInfo_IsRead()
        {
            using (var client = _standIn.Client<ServerClient>())
            {
                var result = await client.GetServerInfoAsync();

                Assert.True(result.Success);
                Assert.Equal(Environment.MachineName, result.Value.Name);
                Assert.False(string.IsNullOrEmpty(result.Value.Version));
            }
        }

        [Fact]
        public async Task IDCounters_AreIncrementedAndListed()
        {
            using (var client = _standIn.Client<IDCounterClient>())
            {
                // A counter missing from the list starts at zero and each increment adds to it: 0
                // + 2 gives 2, then 2 + 3 gives 5, and the listing shows that same stored counter.
                // These totals hold only while no other call on the server uses the name invoices.
                var first = await client.IncrementCounterAsync(new IDCounterIncrementRequest { Name = "invoices", Increment = 2 });
                var second = await client.IncrementCounterAsync(new IDCounterIncrementRequest { Name = "invoices", Increment = 3 });
                var all = await client.GetAllCountersAsync();

                Assert.Equal(2, first.Value.Value);
                Assert.Equal(5, second.Value.Value);
                Assert.Equal(5, all.Value.Single(c => c.Name == "invoices").Value);
            }
        }

        [Fact]
        public async Task ConfigUpdates_AreFilteredAndDownloaded()
        {
            using (var client = _standIn.Client<ConfigProfileClient>())
            {
                // Both listings are taken before the download writes downloaded.xml into the same
                // folder; taken afterwards, the unfiltered one would show three files and the
                // filtered one would no longer hold a single entry.
                var all = await client.GetUpdatesAsync(new ConfigProfileUpdateRequest());
                // A file is listed only when its last write time is strictly later than
                // ModifiedAfter, and an empty request lists every file. The expected results need
                // the folder to hold just old.ini and scan/profile.xml, with only the latter
                // written after this cut-off.
                var newer = await client.GetUpdatesAsync(new ConfigProfileUpdateRequest { ModifiedAfter = Instant.FromUtc(2024, 1, 1, 0, 0) });
                var target_path = Path.Combine(_standIn.ProfilesFolder, "downloaded.xml");
                // The path comes back relative to the profiles folder with '/' separators, and the
                // download passes it straight back to fetch that same file.
                var download = await client.DownloadFileAsync(newer.Value.Single().Path, target_path);

                Assert.Equal(new[] { "old.ini", "scan/profile.xml" }, all.Value.Select(u => u.Path).OrderBy(p => p));
                Assert.Equal(Instant.FromUtc(2025, 1, 1, 0, 0), newer.Value.Single().Modified);
                Assert.True(download.Success);
                Assert.Equal("<profile/>", File.ReadAllText(target_path));
                // The listing would otherwise count this file on its next read; a failing
                // assertion above skips this delete and leaves the file behind.
                File.Delete(target_path);
            }
        }

        [Fact]
        public async Task Licensing_IsRefused()
        {
            using (var client = _standIn.Client<LicensingClient>())
            {
                var grab = await client.GrabLicenseAsync(new LicensingGrabRequest { NetworkKey = "net-key", MachineName = "m", UserName = "u" });
                var heartbeat = await client.HeartbeatAsync(new LicensingHeartbeatRequest { ClientId = "client-1" });
                var release = await client.ReleaseLicenseAsync(new LicensingReleaseRequest { ClientId = "client-2" });
                var file = await client.GetFileAsync(new LicensingGetFileRequest { ClientId = "client-3" });

                Assert.False(grab.Success);
                Assert.Contains("net-key", grab.ErrorMessage);
                Assert.False(heartbeat.Success);
                Assert.Contains("client-1", heartbeat.ErrorMessage);
                Assert.False(release.Success);
                Assert.Contains("client-2", release.ErrorMessage);
                Assert.False(file.Success);
                Assert.Contains("client-3", file.ErrorMessage);
            }
        }

        [Fact]
        public async Task Throughput_IsCheckedIncrementedAndListed()
        {
            using (var client = _standIn.Client<ThroughputClient>())
            {
                // Before any increment the name is unknown, so the check fails with the name in
                // its message; the increments then create the counter and add 4 + 1 = 5, which the
                // check and the listing both read back.
                var unknown = await client.CheckCounterAsync("pages");
                await client.IncrementCounterAsync("pages", new ThroughputStatus { Count = 4 });
                var incremented = await client.IncrementCounterAsync("pages", new ThroughputStatus { Count = 1 });
                var check = await client.CheckCounterAsync("pages");
                var all = await client.GetAllCountersAsync();

                Assert.False(unknown.Success);
                Assert.Contains("pages", unknown.ErrorMessage);
                Assert.Equal(5, incremented.Value.Count);
                Assert.Equal(5, check.Value.Count);
                Assert.Equal(5, all.Value.Single(t => t.Name == "pages").Count);
            }
        }

        [Fact]
        public async Task DiscoveryProfileSets_AreCreatedReadListedUpdatedAndDeleted()
        {
            using (var client = _standIn.Client<DiscoveryClient>())
            {
                var created = await client.CreateDiscoveryProfileSetAsync(new DiscoveryProfileSet { Name = "north" });
                var id = created.Value.Id;
                var updated = await client.UpdateDiscoveryProfileSetAsync(id, new DiscoveryProfileSet { Name = "south" });
                var read = await client.GetDiscoveryProfileSetAsync(id);
                var listed = await client.GetAllDiscoveryProfileSetsAsync();
                var deleted = await client.DeleteDiscoveryProfileSetAsync(id);
                // Reading the set after its deletion must fail with the deleted id in the error
                // message.
                var gone = await client.GetDiscoveryProfileSetAsync(id);

                Assert.NotEqual(Guid.Empty, id);
                Assert.Equal("south", updated.Value.Name);
                Assert.Equal("south", read.Value.Name);
                Assert.Contains(listed.Value, s => s.Id == id);
                Assert.Equal(id, deleted.Value.Id);
                Assert.False(gone.Success);
                Assert.Contains(id.ToString(), gone.ErrorMessage);
            }
        }

        [Fact]
        public async Task DiscoveryProfiles_AreFilteredReorderedAndDeleted()
        {
            using (var client = _standIn.Client<DiscoveryClient>())
            {
                var id = (await client.CreateDiscoveryProfileSetAsync(new DiscoveryProfileSet { Name = "set" })).Value.Id;
                var first = (await client.CreateDiscoveryProfileAsync(id, new DiscoveryProfile { Name = "first" })).Value;
                // The 10 ms pauses keep the creation of first, the creation of second and the
                // update of first at separate times, so each time compared below is later than the
                // one before it.
                await Task.Delay(10);
                var second = (await client.CreateDiscoveryProfileAsync(id, new DiscoveryProfile { Name = "second" })).Value;
                await Task.Delay(10);
                // first keeps the meta of its creation reply and only its name changes, so
                // first.Meta.Created and first.Meta.Uid below still refer to that creation.
                first.Name = "first renamed";
                var updated = await client.UpdateDiscoveryProfileAsync(id, first);

                // Only profiles created strictly after first are expected, so first itself,
                // created at exactly that time, is left out and only second remains.
                var created_after = await client.GetDiscoveryProfilesAsync(id, created_after: first.Meta.Created.ToDateTimeOffset());
                // second was last modified when it was created, before first was updated, so only
                // the renamed first is expected.
                var modified_after = await client.GetDiscoveryProfilesAsync(id, modified_after: second.Meta.Modified.ToDateTimeOffset());
                // This list names only one of the set's two profiles, so the reorder must fail;
                // the next list names both in the new order and must succeed.
                var bad_order = await client.ReOrderDiscoveryProfilesAsync(id, new List<Guid> { second.Meta.Uid });
                var reorder = await client.ReOrderDiscoveryProfilesAsync(id, new List<Guid> { second.Meta.Uid, first.Meta.Uid });
                var ordered = await client.GetDiscoveryProfilesAsync(id);
                var deleted = await client.DeleteDiscoveryProfileAsync(id, first);
                var left = await client.GetDiscoveryProfilesAsync(id);

                Assert.Equal("first renamed", updated.Value.Name);
                Assert.True(updated.Value.Meta.Modified > first.Meta.Created);
                Assert.Equal(new[] { "second" }, created_after.Value.Select(p => p.Name));
                Assert.Equal(new[] { "first renamed" }, modified_after.Value.Select(p => p.Name));
                Assert.False(bad_order.Success);
                Assert.True(reorder.Success);
                Assert.Equal(new[] { "second", "first renamed" }, ordered.Value.Select(p => p.Name));
                Assert.Equal(first.Meta.Uid, deleted.Value.Meta.Uid);
                Assert.Equal(new[] { "second" }, left.Value.Select(p => p.Name));
            }
        }

        [Fact]
        public async Task Tables_AreListedReplacedAndDownloadedAsCsv()
        {
            using (var client = _standIn.Client<TableClient>())
            {
                var tables = await client.GetAllTablesAsync();
                // The posted rows replace whatever table 7 held. Table 7 must be one of the tables
                // of the Tables setting, named Prices, otherwise the update is refused.
                var update = await client.UpdateWholeTableAsync(7, new[]
                {
                    new TableRow { Values = new List<string> { "apple", "1,50" } },
                    new TableRow { Values = new List<string> { "say \"hi\"", "2" } }
                });
                var target_path = Path.Combine(_standIn.ProfilesFolder, "prices.csv");
                var download = await client.DownloadTableToFileAsync(7, target_path);

                Assert.Equal("Prices", tables.Value.Single(t => t.Id == 7).Name);
                Assert.True(update.Success);
                Assert.True(download.Success);
                // CsvField quotes only fields with a comma, quote or line break: apple stays bare,
                // 1,50 becomes "1,50", and say "hi" becomes "say ""hi""" with each quote doubled;
                // every row ends with CR LF.
                Assert.Equal("apple,\"1,50\"\r\n\"say \"\"hi\"\"\",2\r\n", File.ReadAllText(target_path));
                File.Delete(target_path);
            }
        }

        [Fact]
        public async Task ResourceLocks_FollowTheirConflictRules()
        {
            using (var client = _standIn.Client<ResourceLockClient>())
            {
                ResourceLockData Claim(string resource, string owner) => new ResourceLockData { Resource = resource, Owner = owner };

                // A claim granted now, or repeated by the owner who already holds it, is expected
                // to answer with a null Value; a claim on a lock held by another owner answers
                // with that holder's lock.
                var granted = await client.LockAsync(Claim("doc-a", "ann"));
                var again = await client.LockAsync(Claim("doc-a", "ann"));
                var refused = await client.LockAsync(Claim("doc-a", "bob"));
                // LockManyAsync is expected to answer with only the conflicting claims, here doc-a
                // still held by ann, and not with the free doc-b.
                var many = await client.LockManyAsync(new[] { Claim("doc-b", "bob"), Claim("doc-a", "bob") });
                // LockAllAsync is expected to take nothing when any claim conflicts: doc-a still
                // belongs to ann, so doc-c stays free and cat's claim on it is granted.
                var all = await client.LockAllAsync(new[] { Claim("doc-c", "bob"), Claim("doc-a", "bob") });
                var c_still_free = await client.LockAsync(Claim("doc-c", "cat"));
                var release = await client.ReleaseAsync(Claim("doc-a", "ann"));
                // Once ann has released doc-a, the same all-or-nothing call by bob succeeds with
                // an empty conflict list.
                var a_now_free = await client.LockAllAsync(new[] { Claim("doc-a", "bob"), Claim("doc-d", "bob") });
                var release_many = await client.ReleaseManyAsync(new[] { Claim("doc-a", "bob"), Claim("doc-b", "bob"), Claim("doc-d", "bob") });
                var b_now_free = await client.LockAsync(Claim("doc-b", "cat"));

                Assert.True(granted.Success);
                Assert.Null(granted.Value);
                Assert.Null(again.Value);
                Assert.Equal("ann", refused.Value.Owner);
                Assert.Equal(new[] { "doc-a:ann" }, many.Value.Select(l => l.Resource + ":" + l.Owner));
                Assert.Equal(new[] { "doc-a:ann" }, all.Value.Select(l => l.Resource + ":" + l.Owner));
                Assert.Null(c_still_free.Value);
                Assert.True(release.Success);
                Assert.Empty(a_now_free.Value);
                Assert.True(release_many.Success);
                Assert.Null(b_now_free.Value);
            }
        }

        [Fact]
        public async Task GridProfiles_AreCreatedReadListedUpdatedAndDeleted()
        {
            using (var client = _standIn.Client<LineItemsClient>())
            {
                var id = (await client.CreateGridProfileAsync(new GridProfile { Name = "grid" })).Value.Id;
                var updated = await client.UpdateGridProfileAsync(id, new GridProfile { Name = "grid 2" });
                var read = await client.GetGridProfileAsync(id);
                var listed = await client.GetAllGridProfilesAsync();
                // Deletion is passed the profile as it was read back, and a read after the
                // deletion must fail.
                var deleted = await client.DeleteGridProfileAsync(id, read.Value);
                var gone = await client.GetGridProfileAsync(id);

                Assert.Equal("grid 2", updated.Value.Name);
                Assert.Equal("grid 2", read.Value.Name);
                // Contains rather than an exact list, because the documents test also creates grid
                // profiles and never deletes them.
                Assert.Contains(listed.Value, g => g.Id == id);
                Assert.Equal(id, deleted.Value.Id);
                Assert.False(gone.Success);
            }
        }

        [Fact]
        public async Task InputAndOutputDocuments_AreFilteredUpdatedAndDeleted()
        {
            using (var client = _standIn.Client<LineItemsClient>())
            {
                // A new grid profile for this test alone, so its input and output document lists
                // start empty.
                var id = (await client.CreateGridProfileAsync(new GridProfile { Name = "documents" })).Value.Id;
                var input = (await client.CreateInputDocumentAsync(id, new InputDocument { Name = "in 1" })).Value;
                await Task.Delay(10);
                await client.CreateInputDocumentAsync(id, new InputDocument { Name = "in 2" });
                var output = (await client.CreateOutputDocumentAsync(id, new OutputDocument { Name = "out 1" })).Value;
                await Task.Delay(10);
                output.Name = "out 1 renamed";
                var updated = await client.UpdateOutputDocumentAsync(id, output);

                // Only documents created strictly after in 1 are expected, which leaves in 2; in 2
                // is never deleted, so it is also all that remains at the end.
                var inputs_after = await client.GetInputDocumentsAsync(id, created_after: input.Meta.Created.ToDateTimeOffset());
                // Filtered on the output's creation time: the rename 10 ms later moved its
                // modified time past that point, so the output is still listed.
                var outputs_after = await client.GetOutputDocumentsAsync(id, modified_after: output.Meta.Created.ToDateTimeOffset());
                var deleted_input = await client.DeleteInputDocumentAsync(id, input);
                var deleted_output = await client.DeleteOutputDocumentAsync(id, output);
                var inputs_left = await client.GetInputDocumentsAsync(id);
                var outputs_left = await client.GetOutputDocumentsAsync(id);

                Assert.Equal("out 1 renamed", updated.Value.Name);
                Assert.Equal(new[] { "in 2" }, inputs_after.Value.Select(d => d.Name));
                Assert.Equal(new[] { "out 1 renamed" }, outputs_after.Value.Select(d => d.Name));
                Assert.Equal(input.Meta.Uid, deleted_input.Value.Meta.Uid);
                Assert.Equal(output.Meta.Uid, deleted_output.Value.Meta.Uid);
                Assert.Equal(new[] { "in 2" }, inputs_left.Value.Select(d => d.Name));
                Assert.Empty(outputs_left.Value);
            }
        }
    }
}
