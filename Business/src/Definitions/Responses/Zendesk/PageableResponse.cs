/*
 * Holds the paging fields shared by the list replies: next and previous page values plus a count.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Zendesk
{
    public class PageableResponse
    {
        [JsonProperty("next_page")]
        public string NextPage { get; set; }
        
        [JsonProperty("previous_page")]
        public string PreviousPage { get; set; }
        
        public int Count { get; set; }
    }
}
