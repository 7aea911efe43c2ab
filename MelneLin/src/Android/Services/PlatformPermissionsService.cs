/*
 * On Android 13 (API 33) and later, asks the current top activity to request the
 * notification-posting permission.
 */
using MelneLin.Android.Services.Interfaces;
using MvvmCross.Platforms.Android;
using Android.OS;

namespace MelneLin.Android.Services
{
    public class PlatformPermissionsService : IPlatformPermissionsService
    {
        private readonly IMvxAndroidCurrentTopActivity _topActivity;

        const string NOTIFICATION_PERMISSION = "android.permission.POST_NOTIFICATIONS";

        public PlatformPermissionsService(IMvxAndroidCurrentTopActivity topActivity)
        {
            _topActivity = topActivity;
        }

        public void RequestPushNotificationsPermissionIfNeeded()
        {
            // No request is made while ShouldShowRequestPermissionRationale is true, as after an
            // earlier denial; the request code passed is 0.
            if ((int)Build.VERSION.SdkInt >= 33 && !_topActivity.Activity.ShouldShowRequestPermissionRationale(NOTIFICATION_PERMISSION))
            {
                _topActivity.Activity.RequestPermissions(new[] { NOTIFICATION_PERMISSION }, 0);
            }
        }
    }
}
