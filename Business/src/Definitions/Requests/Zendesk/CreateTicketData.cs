/*
 * Ticket fields for a Zendesk create or update: the comment, CC'd addresses under email_ccs, and
 * the requester.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Requests.Zendesk
{
    public class CreateTicketData
    {
        public CreateTicketComment Comment { get; set; }

        [JsonProperty("email_ccs")]
        public IEnumerable<EmailCc> EmailCcs { get; set; }

        public Requester Requester { get; set; }
    }
}
