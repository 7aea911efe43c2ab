/*
 * Describes one ticket with its timestamps, text, priority, status, assignee, CC list, due date,
 * tags, and both custom and standard field lists.
 */
using System;
using System.Collections.Generic;
using Business.Definitions.Types.Zendesk;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Zendesk
{
    public class TicketItemResponse
    {
        public long Id { get; set; }

        public string Url { get; set; }
	
        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        public string Type { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Type and Priority stay raw strings, unlike Status.
        /// </summary>
        public string Priority { get; set; }
        /// <summary>
        /// Status is a non-nullable TicketStatusType, so a missing status yields the enum's
        /// default.
        /// </summary>
        public TicketStatusType Status { get; set; }
	
        public string Recipient { get; set; }
        [JsonProperty("assignee_id")]
        public long? AssigneeId { get; set; }
        [JsonProperty("email_cc_ids")]
        public IEnumerable<long> EmailCcIds { get; set; }
        [JsonProperty("due_at")]
        public DateTime? DueAt { get; set; }
        [JsonProperty("tags")]
        public IEnumerable<string> Tags { get; set; }
        /// <summary>
        /// custom_fields and fields both deserialize into TicketField lists, and the two lists are
        /// kept separate rather than merged.
        /// </summary>
        [JsonProperty("custom_fields")]
        public IEnumerable<TicketField> CustomFields { get; set; }
        [JsonProperty("fields")]
        public IEnumerable<TicketField> Fields { get; set; }
    }
}
