namespace PriraTor.AuthorityServer.Contracts.Response
{
    /// <summary>
    /// The ok/result envelope of the server; ErrorMessage says why ok is false.
    /// </summary>
    public class WebApiResult
    {
        public bool ok { get; set; }
        public string ErrorMessage { get; set; }
    }
}
