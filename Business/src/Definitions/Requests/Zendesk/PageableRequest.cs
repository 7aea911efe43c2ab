/*
 * Base for Zendesk listing requests, holding a read-only page number and page size.
 */
namespace Business.Definitions.Requests.Zendesk
{
    public abstract class PageableRequest
    {
        /// <summary>
        /// Defaults are page 1 with 15 items per page.
        /// </summary>
        public PageableRequest(int page = 1, int perPage = 15)
        {
            Page = page;
            PerPage = perPage;
        }

        public int Page { get; }
        public int PerPage { get; }
    }
}
