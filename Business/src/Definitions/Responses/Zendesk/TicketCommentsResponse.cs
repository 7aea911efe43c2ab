/*
 * Holds one page of comments for a ticket, together with the paging fields.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.Zendesk
{
    public class TicketCommentsResponse : PageableResponse
    {
        public IEnumerable<TicketCommentItemResponse> Comments { get; set; }
    }
}
