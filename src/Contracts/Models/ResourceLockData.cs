namespace PriraTor.AuthorityServer.Contracts.Models
{
    /// <summary>
    /// A lock on a resource and the owner that holds or claims it.
    /// </summary>
    public class ResourceLockData
    {
        public string Resource { get; set; }
        public string Owner { get; set; }
    }
}
