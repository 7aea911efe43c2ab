/*
 * One time-zone entry: offset, code and cities, all kept as text.
 */
namespace MelneLin.Definitions.Models
{
    public class TimeZoneFileItem
    {
        public string Offset { get; set; }
        public string Code { get; set; }
        public string Cities { get; set; }
    }
}
