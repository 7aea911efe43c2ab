/*
 * Searches Zendesk users by a free-text query and returns the parsed result through
 * BaseService.ExecuteAsync.
 */
using Business.Clients;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using Microsoft.Extensions.Logging;
using RestSharp;
using System.Threading;
using System.Threading.Tasks;

namespace Business.Zendesk
{
    public class ZendeskUsersService : BaseService, IZendeskUsersService
    {
        public ZendeskUsersService(IZendeskClient restClient, ILogger<ZendeskUsersService> logger)
            : base(restClient, logger)
        {
        }

        public Task<SearchUsersResponse> SearchUsersAsync(string query, CancellationToken token)
        {
            // The query is passed through unchanged for RestSharp to URL-encode, and no null or
            // empty check is made here.
            var request = new RestRequest("users/search", Method.GET)
                .AddQueryParameter("query", query);

            return base.ExecuteAsync<SearchUsersResponse>(request, token);
        }
    }
}
