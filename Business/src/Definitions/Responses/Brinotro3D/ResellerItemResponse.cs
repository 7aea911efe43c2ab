/*
 * Shape of one reseller in the Brinotro3D reseller list, as read by Json.NET.
 */
using System.Collections.Generic;
using Business.Definitions.Types.Brinotro3D;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Brinotro3D
{
    public class ResellerItemResponse
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Logo { get; set; }

        /// <summary>
        /// Nullable, so a missing ambassador field stays null instead of false.
        /// </summary>
        [JsonProperty("ambassador")]
        public bool? IsAmbassador { get; set; }

        /// <summary>
        /// Read from the JSON key certificates as one enum value through its string converter; it
        /// is nullable, so a missing value stays null rather than Silver.
        /// </summary>
        [JsonProperty("certificates")]
        public CertificationType? CertificateType { get; set; }

        public IEnumerable<string> Geomagic { get; set; }
        public string Country { get; set; }
        public IEnumerable<string> Scanners { get; set; }

        [JsonProperty("primary_address")]
        public ResellerAddressItem PrimaryAddress { get; set; }

        public IEnumerable<ResellerAddressItem> Addresses { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
    }
}
