/*
 * Describes one postal address of a partner, deserialized from JSON, with a default flag, contact
 * phone and optional coordinates.
 */
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class AddressItem
    {
        /// <summary>
        /// Read from is_default and stays null when that key is missing.
        /// </summary>
        [JsonProperty("is_default")]
        public bool? IsDefault { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
