/*
 * Describes one ticket comment: id, type, author, body text, visibility, creation time and
 * attachments.
 */
using System;
using System.Collections.Generic;
using Business.Converters;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Zendesk
{
    public class TicketCommentItemResponse
    {
        public long Id { get; set; }
        public string Type { get; set; }
        
        [JsonProperty("author_id")]
        public long? AuthorId { get; set; }
        
        /// <summary>
        /// The body is read through the custom TicketCommentConverter rather than bound directly.
        /// </summary>
        [JsonConverter(typeof(TicketCommentConverter))] 
        public string Body { get; set; }
        
        [JsonProperty("public")]
        public bool? IsPublic { get; set; }
        
        /// <summary>
        /// The property is named CreateAt but maps the created_at key.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime? CreateAt { get; set; }
        
        public IEnumerable<ZendeskAttachment> Attachments { get; set; }
    }
}
