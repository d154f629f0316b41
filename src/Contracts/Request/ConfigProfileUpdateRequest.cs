using NodaTime;

namespace PriraTor.AuthorityServer.Contracts.Request
{
    /// <summary>
    /// Asks for the profiles modified after a time; all when null.
    /// </summary>
    public class ConfigProfileUpdateRequest
    {
        public Instant? ModifiedAfter { get; set; }
    }
}
