namespace PriraTor.AuthorityServer.Contracts.Request
{
    /// <summary>
    /// Asks for the licence file of a client.
    /// </summary>
    public class LicensingGetFileRequest
    {
        public string ClientId { get; set; }
    }
}
