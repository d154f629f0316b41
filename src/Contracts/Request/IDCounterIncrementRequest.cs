namespace PriraTor.AuthorityServer.Contracts.Request
{
    /// <summary>
    /// Adds Increment to the named counter.
    /// </summary>
    public class IDCounterIncrementRequest
    {
        public string Name { get; set; }
        public long Increment { get; set; }
    }
}
