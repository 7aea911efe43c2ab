/*
 * Comment part of a Zendesk ticket; the author id goes out under the key author_id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Requests.Zendesk
{
    public class CreateTicketComment
    {
        public string Body { get; set; }
        public string Priority { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a comment can be built without an author.
        /// </summary>
        [JsonProperty("author_id")]
        public long? AuthorId { get; set; }

        public IEnumerable<string> Uploads { get; set; }
    }
}
