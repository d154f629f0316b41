/*
 * Lists tables, downloads one table as CSV into a local file, and replaces a table's rows, all
 * through the inherited HTTP helpers. The download bypasses the usual result parsing on success
 * and streams the raw body to disk.
 */
using System.IO;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Contracts;
using PriraTor.AuthorityServer.Contracts.Models;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Net.Http;

namespace PriraTor.AuthorityServer.Client
{
    public class TableClient : HttpClientBase, ITableClient
    {
        public async Task<ApiResult<IEnumerable<TableMetadata>>> GetAllTablesAsync()
        {
            using (var response = await GetAsync("api/v1/tables").ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync<IEnumerable<TableMetadata>>(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult> DownloadTableToFileAsync(long table_id, string target_path)
        {
            // table_id selects the table whose CSV export is streamed.
            using (var response = await GetAsync($"api/v1/tables/{table_id}/csv").ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    // File.Create overwrites any existing file at target_path, and it is reached
                    // only on a success status, so a failed request leaves an existing file
                    // untouched.
                    using (FileStream file_stream = File.Create(target_path))
                    {
                        await response.Content.CopyToAsync(file_stream).ConfigureAwait(false);
                        return ApiResult.Ok();
                    }
                }
                // Non-success statuses go to ProcessFailureResponseAsync, which builds the error
                // ApiResult from the response.
                return await ProcessFailureResponseAsync(response).ConfigureAwait(false);
            }
        }

        public async Task<ApiResult> UpdateWholeTableAsync(long table_id, IEnumerable<TableRow> rows)
        {
            // Every row is posted in one body to the table route, so the server receives the
            // complete replacement set at once.
            using (var response = await PostAsync($"api/v1/tables/{table_id}/table", rows).ConfigureAwait(false))
            {
                return await ProcessWebApiResponseAsync(response).ConfigureAwait(false);
            }
        }

        public TableClient(HttpClientOptions options, HttpMessageHandler message_handler, ILogger logger) : base(options, message_handler, logger)
        {
        }
    }
}
