/*
 * Holds one reseller address deserialized from JSON, with an optional main-address flag and
 * coordinates.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.Brinotro3D
{
    public class ResellerAddressItem
    {
        public string Address { get; set; }
        public string Phone { get; set; }

        /// <summary>
        /// Read from the JSON key mainAddress.
        /// </summary>
        [JsonProperty("mainAddress")]
        public bool? IsMainAddress { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
