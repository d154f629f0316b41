using System.Net;

namespace PriraTor.AuthorityServer.Client
{
    /// <summary>
    /// Generic API result type that can be converted easily into WebApi controller action result
    /// </summary>
    public class ApiResult
    {
        /// <summary>
        /// Indicates operation was a success or not
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Underlying HTTP response code
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; set; }

        /// <summary>
        /// Optional error code if not successful, from predefined list of API error codes
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// On error, provides a message describing why result was not successful
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// Success and ErrorMessage are fixed at construction; HttpStatusCode and ErrorCode stay
        /// settable so the HTTP helpers can stamp them after building the result.
        /// </summary>
        public ApiResult(bool success, string error_message)
        {
            Success = success;
            ErrorMessage = error_message;
        }

        public static ApiResult Ok()
        {
            return new ApiResult(true, null);
        }

        /// <summary>
        /// The data-carrying success result; ErrorMessage is null and the status code is left at
        /// its default until a caller sets it.
        /// </summary>
        public static ApiResult<TData> Ok<TData>(TData value)
        {
            return new ApiResult<TData>(true, value, null);
        }

        public static ApiResult Error(string error_message)
        {
            return new ApiResult(false, error_message);
        }

        /// <summary>
        /// Value is default(TData) on error, so null for reference types and zero for numbers;
        /// check Success before reading it.
        /// </summary>
        public static ApiResult<TData> Error<TData>(string error_message)
        {
            return new ApiResult<TData>(false, default(TData), error_message);
        }
    }

    /// <summary>
    /// Typed API result to capture data that can be serialised to WebAPi controller actions
    /// </summary>
    /// <typeparam name="TData"></typeparam>
    public class ApiResult<TData> : ApiResult
    {
        /// <summary>
        /// Value to be returned on success
        /// </summary>
        public TData Value { get; }

        /// <summary>
        /// Value is read-only, so a result's data cannot be swapped after construction.
        /// </summary>
        public ApiResult(bool success, TData value, string error_message) : base(success, error_message)
        {
            Value = value;
        }
    }
}
