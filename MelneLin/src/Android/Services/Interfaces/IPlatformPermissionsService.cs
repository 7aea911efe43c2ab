/*
 * Declares one parameterless call for requesting push-notification permission only when it is
 * still needed.
 */
namespace MelneLin.Android.Services.Interfaces
{
    public interface IPlatformPermissionsService
    {
        void RequestPushNotificationsPermissionIfNeeded();
    }
}
