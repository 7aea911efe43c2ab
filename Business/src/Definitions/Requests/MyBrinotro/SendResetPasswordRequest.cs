/*
 * Request without an auth token that carries the data for sending a password reset in User.
 */
namespace Business.Definitions.Requests.MyBrinotro
{
    public class SendResetPasswordRequest : BaseRequest
    {
        public SendResetPasswordRequest(string platform, string version)
            : base(platform: platform, version: version) { }

        public SendResetPasswordData User { get; set; }
    }
}
