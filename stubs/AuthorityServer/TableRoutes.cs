// Stand-in for the authority server: lookup tables, named by the Tables setting, rows in memory.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using PriraTor.AuthorityServer.Contracts.Definitions;
using PriraTor.AuthorityServer.Contracts.Models;
using PriraTor.AuthorityServer.Contracts.Response;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.AuthorityServer.StandIn
{
    public sealed partial class StandInServer
    {
        private static void MapTableRoutes(WebApplication app)
        {
            var tables = app.Configuration.GetSection("Tables").Get<List<TableMetadata>>() ?? new List<TableMetadata>();
            var rows = tables.ToDictionary(table => table.Id, table => new List<TableRow>());

            app.MapGet("api/v1/tables", () => Envelope(tables));
            app.MapGet("api/v1/tables/{id:long}/csv", (long id) =>
            {
                if (!rows.TryGetValue(id, out var table_rows))
                {
                    return Error(StatusCodes.Status404NotFound, ApiErrorCodes.NOT_FOUND, $"No table with id {id}");
                }
                var lines = table_rows.Select(row => string.Join(",", row.Values.Select(CsvField)));
                return Results.Text(string.Concat(lines.Select(line => line + "\r\n")), "text/csv");
            });
            app.MapPost("api/v1/tables/{id:long}/table", async (long id, HttpRequest request) =>
            {
                var new_rows = await ReadAsync<List<TableRow>>(request).ConfigureAwait(false);
                if (!rows.ContainsKey(id))
                {
                    return Refuse($"No table with id {id}");
                }
                rows[id] = new_rows;
                return Json(new WebApiResult { ok = true });
            });
        }

        /// <summary>
        /// A field with a comma, quote or line break is quoted, its quotes doubled.
        /// </summary>
        private static string CsvField(string value)
        {
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
