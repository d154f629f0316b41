namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// Name and version of the server.
    /// </summary>
    public class ServerInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
