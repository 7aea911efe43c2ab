/*
 * Contract for searching Zendesk users with a query string.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Responses.Zendesk;

namespace Business.Interfaces.Zendesk
{
    public interface IZendeskUsersService
    {
        Task<SearchUsersResponse> SearchUsersAsync(string query, CancellationToken token);
    }
}
