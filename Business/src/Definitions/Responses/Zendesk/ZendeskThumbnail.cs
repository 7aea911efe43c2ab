/*
 * Describes a thumbnail of an attachment, known only by its content_url.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Zendesk
{
    public class ZendeskThumbnail
    {
        [JsonProperty("content_url")]
        public string ContentUrl { get; set; }
    }
}
