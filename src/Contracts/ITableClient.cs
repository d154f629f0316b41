/*
 * Declares the table client: listing lookup tables, downloading one by its long id to a file, and
 * sending a whole table's rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PriraTor.AuthorityServer.Client;
using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts
{
    /// <summary>
    /// The calls of <see cref="TableClient"/>.
    /// </summary>
    public interface ITableClient
    {
        Task<ApiResult<IEnumerable<TableMetadata>>> GetAllTablesAsync();
        Task<ApiResult> DownloadTableToFileAsync(long table_id, string target_path);
        /// <summary>
        /// Takes the rows as IEnumerable&lt;TableRow&gt;, each row a list of strings.
        /// </summary>
        Task<ApiResult> UpdateWholeTableAsync(long table_id, IEnumerable<TableRow> rows);
    }
}
