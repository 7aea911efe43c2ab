/*
 * Immutable error value whose only data is a numeric code, set once by the constructor.
 */
namespace Business.Definitions.Responses.MyBrinotro
{
    public class SocialAuthError
    {
        public SocialAuthError(int errorCode)
        {
            ErrorCode = errorCode;
        }
        
        public int ErrorCode { get; }
    }
}
