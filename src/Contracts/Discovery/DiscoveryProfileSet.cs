using System;

namespace PriraTor.AuthorityServer.Contracts.Discovery
{
    /// <summary>
    /// A named set of discovery profiles.
    /// </summary>
    public class DiscoveryProfileSet
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
