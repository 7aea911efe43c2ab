/*
 * Holds a login result carrying the auth_token value and the account identity.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class LoginResponse
    {
        [JsonProperty("auth_token")]
        public string AuthToken { get; set; }
        public string Identity { get; set; }
    }
}
