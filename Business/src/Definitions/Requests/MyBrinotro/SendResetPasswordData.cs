/*
 * Email address for which a MyBrinotro password reset is requested.
 */
namespace Business.Definitions.Requests.MyBrinotro
{
    public class SendResetPasswordData
    {
        public string Email { get; set; }
    }
}
