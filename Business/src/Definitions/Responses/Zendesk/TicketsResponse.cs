/*
 * Holds one page of tickets, together with the paging fields.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.Zendesk
{
    public class TicketsResponse : PageableResponse
    {
        public IEnumerable<TicketItemResponse> Tickets { get; set; }
    }
}
