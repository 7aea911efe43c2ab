/*
 * Base for requests that need an auth token, which is serialized as auth_token; platform and
 * version go to BaseRequest.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Requests.MyBrinotro
{
    public class AuthorizedRequest : BaseRequest
    {
        public AuthorizedRequest(string platform, string version)
            : base(
                  platform: platform,
                  version: version)
        {

        }

        [JsonProperty("auth_token")]
        public string AuthToken { get; set; }
    }
}
