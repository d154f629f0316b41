namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// A named ID counter and its current value.
    /// </summary>
    public class IDCounter
    {
        public string Name { get; set; }
        public long Value { get; set; }
    }
}
