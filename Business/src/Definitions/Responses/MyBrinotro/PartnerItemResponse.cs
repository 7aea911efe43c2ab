/*
 * Describes a partner with id, name, web site, its addresses and the nullable my_partner flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class PartnerItemResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }

        [JsonProperty("web_site")]
        public string WebSite { get; set; }

        /// <summary>
        /// Stays null when the reply omits my_partner.
        /// </summary>
        [JsonProperty("my_partner")]
        public bool? IsMyPartner { get; set; }
        public IEnumerable<AddressItem> Addresses { get; set; }
    }
}
