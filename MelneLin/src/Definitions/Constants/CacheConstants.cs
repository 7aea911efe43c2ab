/*
 * Holds string cache keys for scan settings, the active scan and a support draft comment, so
 * callers share identical key text.
 */
namespace MelneLin.Definitions.Constants
{
    public static class CacheConstants
    {
        public const string RTC_SCAN_SETTINGS_CACHE = "RtcScanSettingsCache";
        public const string RTC_ACTIVE_SCAN_CACHE = "RtcActiveScanCache";
        public const string SUPPORT_DRAFT_COMMENT = "SupportDraftComment";
    }
}
