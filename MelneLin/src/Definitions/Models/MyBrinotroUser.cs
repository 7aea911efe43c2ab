/*
 * User profile holding an auth token, contact and company address fields, and a list of linked
 * resellers.
 */
using System.Collections.Generic;

namespace MelneLin.Definitions.Models
{
    public class MyBrinotroUser
    {
        public string AuthToken { get; set; }
        public string Email { get; set; }
        public string Identity { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string WebSite { get; set; }
        /// <summary>
        /// Each reseller carries its own addresses, so address data appears at two levels: the
        /// user's flat fields and each reseller's list.
        /// </summary>
        public IEnumerable<MyBrinotroResellerItem> Resellers { get; set; }
    }
}
