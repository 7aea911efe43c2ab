/*
 * Declares the platform side of push notifications: showing one, removing from the tray by
 * identifiers or all, and fetching a Firebase token that may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelneLin.Definitions.PushNotifications;

namespace MelneLin.Services.Interfaces
{
    public interface IPushNotificationPlatformService
    {
        void ShowNotification(PushNotification pushNotification);
        void RemoveNotificationsFromTray(IEnumerable<int> identifiers);
        void RemoveNotificationsFromTray();
        Task<string?> GetFirebaseTokenAsync();
    }
}
