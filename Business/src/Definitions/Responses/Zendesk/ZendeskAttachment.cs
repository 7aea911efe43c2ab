/*
 * Describes an attached file with id, name, content URL, MIME type, a deletion flag and a
 * thumbnail list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Zendesk
{
    public class ZendeskAttachment
    {
        public long Id { get; set; }

        [JsonProperty("file_name")]
        public string FileName { get; set; }

        [JsonProperty("content_url")]
        public string ContentUrl { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        /// <summary>
        /// Stays null when deleted is absent from the reply.
        /// </summary>
        [JsonProperty("deleted")]
        public bool? IsDeleted { get; set; }

        public IEnumerable<ZendeskThumbnail> Thumbnails { get; set; }
    }
}
