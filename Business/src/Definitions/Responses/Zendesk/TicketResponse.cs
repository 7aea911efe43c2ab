/*
 * Envelope around one ticket in a single-ticket reply.
 */
namespace Business.Definitions.Responses.Zendesk
{
    public class TicketResponse
    {
        public TicketItemResponse Ticket { get; set; }
    }
}
