/*
 * Request without an auth token that carries the user's login data in User, which has no explicit
 * JSON name.
 */
namespace Business.Definitions.Requests.MyBrinotro
{
    public class LoginRequest : BaseRequest
    {
        public LoginRequest(string platform, string version)
            : base(platform: platform, version: version) { }

        public LoginUserData User { get; set; }
    }
}
