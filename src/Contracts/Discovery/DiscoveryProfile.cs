using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts.Discovery
{
    /// <summary>
    /// A discovery profile within a set.
    /// </summary>
    public class DiscoveryProfile
    {
        public Meta Meta { get; set; }
        public string Name { get; set; }
    }
}
