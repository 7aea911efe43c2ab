/*
 * Authorized request with a firebase_token field; it has the same shape as
 * DeleteFirebaseTokenRequest and differs only by type.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Requests.MyBrinotro
{
    public class SendFirebaseTokenRequest : AuthorizedRequest
    {
        public SendFirebaseTokenRequest(string platform, string version)
            : base(platform, version) {}


        [JsonProperty("firebase_token")]
        public string FirebaseToken { get; set; }
    }
}
