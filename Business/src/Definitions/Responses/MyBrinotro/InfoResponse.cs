/*
 * Holds the account profile returned by GetInfoAsync: identity, contact and address fields, web
 * site and the associated resellers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class InfoResponse
    {
        public string Email { get; set; }
        public string Identity { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Snake-case keys such as company_name and web_site are mapped explicitly.
        /// </summary>
        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }

        [JsonProperty("web_site")]
        public string WebSite { get; set; }

        /// <summary>
        /// Resellers reuse the partner shape, including each partner's addresses and its
        /// IsMyPartner flag.
        /// </summary>
        public IEnumerable<PartnerItemResponse> Resellers { get; set; }
    }
}
