/*
 * One CC entry on a ticket, with its address sent under user_email.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Requests.Zendesk
{
    public class EmailCc
    {
        [JsonProperty("user_email")]
        public string UserEmail { get; set; }

        public string Action { get; set; }
    }
}
