/*
 * Holds snake_case event name strings for scans started on Ray one and Ray two.
 */
namespace MelneLin.Definitions.Constants
{
    public static class EventConstants
    {
        public const string RAY_ONE_SCAN_STARTED = "ray_one_scan_started";

        public const string RAY_TWO_SCAN_STARTED = "ray_two_scan_started";
    }
}
