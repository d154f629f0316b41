namespace PriraTor.AuthorityServer.Contracts.Response
{
    /// <summary>
    /// The ok/result envelope with the payload in result.
    /// </summary>
    public class WebApiResult<T> : WebApiResult
    {
        public T result { get; set; }
    }
}
