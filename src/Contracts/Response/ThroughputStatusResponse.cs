using PriraTor.AuthorityServer.Contracts.Models;

namespace PriraTor.AuthorityServer.Contracts.Response
{
    /// <summary>
    /// A throughput status with the server's ok flag and error message.
    /// </summary>
    public class ThroughputStatusResponse : ThroughputStatus
    {
        public bool ok { get; set; }
        public string ErrorMessage { get; set; }
    }
}
