/*
 * Names the failure kinds that BusinessException stores in its Type property.
 */
namespace Business.Definitions.Types
{
    /// <summary>
    /// Unknown is 0, so default(BusinessExceptionType) is Unknown.
    /// </summary>
    public enum BusinessExceptionType
    {
        Unknown = 0,
        /// <summary>
        /// Members count up from 1 here, so inserting one shifts every later numeric value.
        /// </summary>
        BadRequest,
        Unauthorized,
        Forbidden,
        NotFound,
        UnprocessableEntity,
        Timeout,
        ServerError,
        NoNetwork,
        ApiException,
        ValidationFailed,
        RequestToScannerError
    }
}
