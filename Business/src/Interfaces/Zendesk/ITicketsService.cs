/*
 * Contract for Zendesk tickets. Creating and updating share the CreateTicketRequest shape, and
 * single tickets and their comments are looked up by numeric id. A user's requested tickets come
 * back page by page.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;

namespace Business.Interfaces.Zendesk
{
    public interface ITicketsService
    {
        Task<TicketResponse> CreateTicketAsync(CreateTicketRequest data, CancellationToken token);
        Task<TicketResponse> UpdateTicketAsync(long ticketId, CreateTicketRequest data, CancellationToken token);
        Task<TicketCommentsResponse> GetTicketCommentsAsync(long ticketId, CancellationToken token);
        Task<TicketResponse> GetTicketAsync(long ticketId, CancellationToken token);
        Task<TicketsResponse> GetUsersRequestedTicketsAsync(UsersRequestedTicketsRequest data, CancellationToken token);
    }
}
