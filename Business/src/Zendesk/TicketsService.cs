/*
 * Builds Zendesk ticket requests and hands each one to BaseService.ExecuteAsync, which sends it,
 * logs it and maps failures to BusinessException. Each method fixes the path and the verb, puts
 * ticket and user ids into the path, and sorts lists newest first.
 */
using Business.Clients;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using Microsoft.Extensions.Logging;
using RestSharp;
using System.Threading;
using System.Threading.Tasks;

namespace Business.Zendesk
{
    public class TicketsService : BaseService, ITicketsService
    {
        public TicketsService(IZendeskClient restClient, ILogger<TicketsService> logger)
            : base(restClient, logger)
        {
        }

        public Task<TicketResponse> CreateTicketAsync(CreateTicketRequest data, CancellationToken token)
        {
            // The request object is serialized as the JSON body.
            var request = new RestRequest("tickets", Method.POST)
                .AddJsonBody(data);

            return base.ExecuteAsync<TicketResponse>(request, token);
        }

        /// <summary>
        /// Uses the same request type as creation, sent as PUT to the ticket's own path.
        /// </summary>
        public Task<TicketResponse> UpdateTicketAsync(long ticketId, CreateTicketRequest data, CancellationToken token)
        {
            var request = new RestRequest($"tickets/{ticketId}", Method.PUT)
                .AddJsonBody(data);

            return base.ExecuteAsync<TicketResponse>(request, token);
        }

        public Task<TicketCommentsResponse> GetTicketCommentsAsync(long ticketId, CancellationToken token)
        {
            // sort_order desc returns the newest comments first.
            var request = new RestRequest($"tickets/{ticketId}/comments", Method.GET)
                .AddQueryParameter("sort_order", "desc");

            return base.ExecuteAsync<TicketCommentsResponse>(request, token);
        }

        public Task<TicketResponse> GetTicketAsync(long ticketId, CancellationToken token)
        {
            var request = new RestRequest($"tickets/{ticketId}", Method.GET);

            return base.ExecuteAsync<TicketResponse>(request, token);
        }

        public Task<TicketsResponse> GetUsersRequestedTicketsAsync(UsersRequestedTicketsRequest data, CancellationToken token)
        {
            // Page and PerPage are sent as strings. For example, UserId 7, Page 2 and PerPage 25
            // give
            // users/7/tickets/requested?sort_by=updated_at&sort_order=desc&page=2&per_page=25.
            var request = new RestRequest($"users/{data.UserId}/tickets/requested", Method.GET)
                .AddQueryParameter("sort_by", "updated_at")
                .AddQueryParameter("sort_order", "desc")
                .AddQueryParameter("page", data.Page.ToString())
                .AddQueryParameter("per_page", data.PerPage.ToString());

            return base.ExecuteAsync<TicketsResponse>(request, token);
        }
    }
}
