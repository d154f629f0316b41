using NodaTime;

namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// A profile file and the time it was last modified.
    /// </summary>
    public class ConfigProfileUpdate
    {
        public string Path { get; set; }
        public Instant Modified { get; set; }
    }
}
