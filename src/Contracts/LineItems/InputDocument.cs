using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts.LineItems
{
    /// <summary>
    /// An input document of a grid profile.
    /// </summary>
    public class InputDocument
    {
        public Meta Meta { get; set; }
        public string Name { get; set; }
    }
}
