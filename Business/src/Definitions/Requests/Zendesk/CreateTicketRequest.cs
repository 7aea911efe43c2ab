/*
 * Outer JSON object that nests the ticket data under one Ticket property.
 */
namespace Business.Definitions.Requests.Zendesk
{
    public class CreateTicketRequest
    {
        public CreateTicketData Ticket { get; set; }
    }
}
