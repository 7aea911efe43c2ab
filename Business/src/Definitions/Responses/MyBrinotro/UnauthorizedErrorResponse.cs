/*
 * Holds the body of a 401 reply, which BaseService attaches to the Unauthorized exception.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class UnauthorizedErrorResponse
    {
        public string Response { get; set; }
        [JsonProperty("msg")]
        public string Message { get; set; }
    }
}
