namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// Id and name of a lookup table.
    /// </summary>
    public class TableMetadata
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
