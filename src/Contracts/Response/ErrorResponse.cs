namespace PriraTor.AuthorityServer.Contracts.Response
{
    /// <summary>
    /// The error body of a failed request.
    /// </summary>
    public class ErrorResponse
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
