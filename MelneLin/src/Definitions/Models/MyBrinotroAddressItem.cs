/*
 * Plain address record used by resellers. IsDefault and the coordinates are nullable, so a missing
 * value stays distinct from false or zero.
 */
namespace MelneLin.Definitions.Models
{
    public class MyBrinotroAddressItem
    {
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
