/*
 * Describes a user record with contact data, timestamps, time zone, photo, organization, flags and
 * tags, while UserFields holds custom address, country and website values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Zendesk
{
    /// <summary>
    /// Maps only three entries of the user_fields object.
    /// </summary>
    public class UserFields
    {
        public string Address { get; set; }
        public string Country { get; set; }
        public string Website { get; set; }
    }

    public class UserResponse
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
	
        [JsonProperty("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonProperty("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonProperty("iana_time_zone")]
        public string IanaTimeZone { get; set; }
	
        public string Phone { get; set; }
	
        [JsonProperty("shared_phone_number")]
        public bool? IsSharedPhoneNumber { get; set; }
	
        /// <summary>
        /// The photo reuses the attachment shape, so it carries its own URL, content type and
        /// thumbnails.
        /// </summary>
        public ZendeskAttachment Photo { get; set; }

        [JsonProperty("organization_id")]
        public long? OrganizationId { get; set; }
	
        [JsonProperty("verified")]
        public bool? IsVerified { get; set; }
        public IEnumerable<string> Tags { get; set; }

        /// <summary>
        /// The flags are nullable, so an omitted key stays null instead of becoming false.
        /// </summary>
        [JsonProperty("active")]
        public bool? IsActive { get; set; }
        [JsonProperty("user_fields")]
        public UserFields UserFields { get; set; }
    }
}
