/*
 * Holds one page of users found by a search, together with the paging fields.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.Zendesk
{
    public class SearchUsersResponse : PageableResponse
    {
        public IEnumerable<UserResponse> Users { get; set; }
    }
}
