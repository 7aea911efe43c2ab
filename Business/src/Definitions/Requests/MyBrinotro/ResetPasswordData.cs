/*
 * New password, its confirmation and the reset token; the token and the confirmation are sent
 * under snake_case keys.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Requests.MyBrinotro
{
    public class ResetPasswordData
    {
        [JsonProperty("reset_password_token")]
        public string ResetPasswordToken { get; set; }

        public string Password { get; set; }

        [JsonProperty("password_confirmation")]
        public string PasswordConfirmation { get; set; }
    }
}
