/*
 * Authorized request that also carries one Firebase token, serialized as firebase_token, next to
 * the inherited auth token.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Requests.MyBrinotro
{
    public class DeleteFirebaseTokenRequest : AuthorizedRequest
    {
        public DeleteFirebaseTokenRequest(string platform, string version)
            : base(platform, version) { }


        [JsonProperty("firebase_token")]
        public string FirebaseToken { get; set; }
    }
}
