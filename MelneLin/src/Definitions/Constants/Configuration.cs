/*
 * Collects string names for configuration entries: the environment, a base URL and API path,
 * several external APIs with their URL, user, password or key entries, a playlist id, and an SDK
 * file-logging switch. These constants hold only the entry names, so the values themselves are not
 * in this class.
 */
namespace MelneLin.Definitions.Constants
{
    public static class Configuration
    {
        public const string RAY_SCANNER_PASSWORD = "RayScannerPassword";

        public const string ENVIRONMENT = "Environment";

        public const string MY_BRINOTRO_BASE_URL = "MyBrinotroBaseUrl";

        public const string MY_BRINOTRO_API_PATH = "MyBrinotroApiPath";

        public const string ZENDESK_API_URL = "ZendeskApiUrl";

        public const string ZENDESK_USER = "ZendeskUser";

        public const string ZENDESK_PASSWORD = "ZendeskPassword";

        public const string BRINOTRO3D_API_URL = "Brinotro3DApiUrl";

        public const string BRINOTRO3D_API_USER = "Brinotro3DApiUser";

        public const string BRINOTRO3D_API_PASSWORD = "Brinotro3DApiPassword";

        public const string YOU_TUBE_API_KEY = "YouTubeApiKey";

        public const string YOU_TUBE_API_URL = "YouTubeApiUrl";

        public const string YOU_TUBE_RAY_VIDEOS_PLAYLIST_ID = "YouTubeRayVideosPlaylistId";

        public const string ALRINOR_RTC_API_KEY = "AlrinorRtcApiKey";

        /// <summary>
        /// The name suggests an on/off switch, but this class does not decide how its value is
        /// parsed.
        /// </summary>
        public const string ALRINOR_RTC_SDK_FILE_LOGGING_ENABLED = "AlrinorRtcSdkFileLoggingEnabled";
    }
}
