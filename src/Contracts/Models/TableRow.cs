using System.Collections.Generic;

namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// One row of a lookup table.
    /// </summary>
    public class TableRow
    {
        public List<string> Values { get; set; }
    }
}
