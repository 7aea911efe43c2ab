/*
 * Shared date formats: unpadded day, abbreviated month, four-digit year and 24-hour time.
 */
namespace MelneLin.Definitions.Constants
{
    public class CommonConstants
    {
        public const string DATE_FORMAT = "d MMM yyyy";
        public const string DATE_TIME_FORMAT = "d MMM yyyy H:mm";
    }
}
