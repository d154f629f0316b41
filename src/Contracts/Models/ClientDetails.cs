namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// The client that holds a licence.
    /// </summary>
    public class ClientDetails
    {
        public string ClientId { get; set; }
        public string MachineName { get; set; }
        public string UserName { get; set; }
    }
}
