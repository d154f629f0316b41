namespace PriraTor.AuthorityServer.Contracts.Definitions
{
    /// <summary>
    /// Predefined list of API error codes carried in ErrorResponse.ErrorCode.
    /// </summary>
    public static class ApiErrorCodes
    {
        public const string NOT_FOUND = "NOT_FOUND";
        public const string LOCK_NOT_HELD = "LOCK_NOT_HELD";
    }
}
