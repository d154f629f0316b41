using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts.LineItems
{
    /// <summary>
    /// An output document of a grid profile.
    /// </summary>
    public class OutputDocument
    {
        public Meta Meta { get; set; }
        public string Name { get; set; }
    }
}
