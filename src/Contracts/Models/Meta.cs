using System;
using NodaTime;

namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// Identity and timestamps that the server keeps for an item.
    /// </summary>
    public class Meta
    {
        public Guid Uid { get; set; }
        public Instant Created { get; set; }
        public Instant Modified { get; set; }
    }
}
