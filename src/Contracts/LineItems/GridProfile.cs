using System;

namespace PriraTor.AuthorityServer.Contracts.LineItems
{
    /// <summary>
    /// A grid profile that owns input and output documents.
    /// </summary>
    public class GridProfile
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
