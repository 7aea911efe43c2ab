/*
 * Holds lowercase key names for push notification data entries (title, body, type and payload),
 * plus a camelCase notificationId.
 */
namespace MelneLin.Definitions.PushNotifications
{
    public static class PushNotificationConstants
    {
        public const string DATA_TITLE = "title";
        public const string DATA_BODY = "body";
        public const string DATA_TYPE = "type";
        public const string DATA_PAYLOAD = "payload";
        public const string DATA_NOTIFICATION_ID = "notificationId";
    }
}
