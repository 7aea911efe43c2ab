/*
 * Declares push notification handling: processing incoming title, body, payload and type strings,
 * all nullable, handling taps by identifier, and marking seen or removing by identifiers or all.
 */
namespace MelneLin.Services.Interfaces
{
    public interface IPushNotificationHandler
    {
        void ProcessPushNotification(string? title, string? body, string? stringPayload, string? pushNotificationType);
        void ProcessPushNotificationTap(int identifier);
        void MarkAsSeenPushNotifications(int[] identifiers);
        void RemovePushNotifications(int[] identifiers);
        void RemovePushNotifications();
    }
}
