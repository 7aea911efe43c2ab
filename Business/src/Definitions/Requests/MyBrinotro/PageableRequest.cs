/*
 * Authorized MyBrinotro request that adds paging; the page size goes out under the JSON key
 * per_page.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Requests.MyBrinotro
{
    public class PageableRequest : AuthorizedRequest
    {
        /// <summary>
        /// Defaults ask for page 0 with 10 items; platform and version are passed to the
        /// AuthorizedRequest constructor.
        /// </summary>
        public PageableRequest(string platform, string version, int page = 0, int perPage = 10) : base(platform, version)
        {
            Page = page;
            PerPage = perPage;
        }

        public int Page { get; set; }

        [JsonProperty("per_page")]
        public int PerPage { get; set; }
    }
}
