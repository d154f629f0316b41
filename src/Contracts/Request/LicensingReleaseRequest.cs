namespace PriraTor.AuthorityServer.Contracts.Request
{
    /// <summary>
    /// Gives back the licence of a client.
    /// </summary>
    public class LicensingReleaseRequest
    {
        public string ClientId { get; set; }
    }
}
