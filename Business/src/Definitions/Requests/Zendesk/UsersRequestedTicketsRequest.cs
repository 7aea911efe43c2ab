/*
 * Paged request for the tickets requested by one Zendesk user, whose numeric id is fixed at
 * construction.
 */
namespace Business.Definitions.Requests.Zendesk
{
    public class UsersRequestedTicketsRequest : PageableRequest
    {
        public UsersRequestedTicketsRequest(long userId, int page = 1, int perPage = 15) : base(page, perPage)
        {
            UserId = userId;
        }

        public long UserId { get; }
    }
}
