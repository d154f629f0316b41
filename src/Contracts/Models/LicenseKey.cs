namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// A licence key handed out by the server.
    /// </summary>
    public class LicenseKey
    {
        public string Key { get; set; }
    }
}
