/*
 * Request without an auth token that carries password reset data for the user in User, with no
 * explicit JSON name.
 */
namespace Business.Definitions.Requests.MyBrinotro
{
    public class ResetPasswordRequest : BaseRequest
    {
        public ResetPasswordRequest(string platform, string version)
            : base(platform: platform, version: version) { }

        public ResetPasswordData User { get; set; }
    }
}
