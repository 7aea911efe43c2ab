/*
 * Reseller record with an id, name, website and a list of addresses, which may be null.
 */
using System.Collections.Generic;

namespace MelneLin.Definitions.Models
{
    public class MyBrinotroResellerItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string WebSite { get; set; }
        public IEnumerable<MyBrinotroAddressItem> Addresses { get; set; }
    }
}
