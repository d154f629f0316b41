namespace PriraTor.AuthorityServer.Contracts.Request
{
    /// <summary>
    /// Keeps the licence of a client alive.
    /// </summary>
    public class LicensingHeartbeatRequest
    {
        public string ClientId { get; set; }
    }
}
