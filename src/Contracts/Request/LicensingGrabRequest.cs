namespace PriraTor.AuthorityServer.Contracts.Request
{
    /// <summary>
    /// Asks for a licence for a machine and user.
    /// </summary>
    public class LicensingGrabRequest
    {
        public string NetworkKey { get; set; }
        public string MachineName { get; set; }
        public string UserName { get; set; }
    }
}
