namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// A named throughput counter and its count.
    /// </summary>
    public class ThroughputStatus
    {
        public string Name { get; set; }
        public long Count { get; set; }
    }
}
