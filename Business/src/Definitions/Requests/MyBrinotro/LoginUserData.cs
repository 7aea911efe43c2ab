/*
 * Email and password credentials for a MyBrinotro login.
 */
namespace Business.Definitions.Requests.MyBrinotro
{
    public class LoginUserData
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
