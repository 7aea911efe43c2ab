/*
 * JSON shapes for a new Zendesk ticket comment and its payload; the payload's ticket id is read
 * from the ticket_id field.
 */
using Newtonsoft.Json;

namespace MelneLin.Definitions.PushNotifications
{
    public class ZendeskTicketNewComment
    {
        public long Id { get; set; }
        public string Body { get; set; }
    }

    public class ZendeskTicketNewCommentPayload
    {
        [JsonProperty("ticket_id")]
        public long TicketId { get; set; }
    }
}
