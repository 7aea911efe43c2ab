/*
 * Wraps the Xamarin.Essentials app info, secure storage, file picking, permissions, preferences,
 * device info and browser calls behind several small interfaces, so callers can depend on only the
 * part they use. The app-info, secure-storage, file-picker and permission calls first check
 * whether DeviceInfo reports an Unknown platform. If it does, they return a neutral value instead
 * of calling the platform API, while the preference and browser calls have no such check.
 * Permission checks and requests also pass through ShouldCheckPermissionStatus, which can report
 * Granted without asking the OS.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelneLin.Services.Interfaces;
using Xamarin.Essentials;

namespace MelneLin.Services
{
    public class XamarinEssentialsWrapper : IXamarinEssentialsWrapper,
        IXamarinEssentialsAppInfo,
        IXamarinEssentialsSecureStorage,
        IXamarinEssentialsFilePicker,
        IXamarinEssentialsPermissions,
        IXamarinEssentialsPreferences,
        IXamarinEssentialsDeviceInfo,
        IXamarinEssentialsBrowser
    {
        public string GetAppVersionString()
        {
            return DeviceInfo.Platform == DevicePlatform.Unknown ? string.Empty : AppInfo.VersionString;
        }

        public string GetAppName()
        {
            return DeviceInfo.Platform == DevicePlatform.Unknown ? string.Empty : AppInfo.Name;
        }

        public Task<string> GetSecureValueAsync(string key)
        {
            // Returning null on an Unknown platform gives callers the same result as a key that
            // was never stored.
            return DeviceInfo.Platform == DevicePlatform.Unknown ? Task.FromResult<string>(null) : SecureStorage.GetAsync(key);
        }

        public Task SetSecureValueAsync(string key, string value)
        {
            return DeviceInfo.Platform == DevicePlatform.Unknown ? Task.CompletedTask : SecureStorage.SetAsync(key, value);
        }

        public bool RemoveSecureValue(string key)
        {
            // Short-circuits to false on an Unknown platform, which is the same answer as removing
            // a missing key.
            return DeviceInfo.Platform != DevicePlatform.Unknown && SecureStorage.Remove(key);
        }

        public void RemoveAllSecureValues()
        {
            if (DeviceInfo.Platform == DevicePlatform.Unknown)
            {
                return;
            }

            SecureStorage.RemoveAll();
        }

        public Task<IEnumerable<FileResult>> PickMultipleFilesAsync()
        {
            // Returns null rather than an empty list on an Unknown platform, so callers must treat
            // null the same way as a cancelled pick.
            return DeviceInfo.Platform == DevicePlatform.Unknown
                ? Task.FromResult<IEnumerable<FileResult>>(null)
                : FilePicker.PickMultipleAsync();
        }

        public Task<FileResult> PickFileAsync()
        {
            return DeviceInfo.Platform == DevicePlatform.Unknown
                ? Task.FromResult<FileResult>(null)
                : FilePicker.PickAsync();
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                if (!ShouldCheckPermissionStatus<TPermission>())
                {
                    // Storage permissions on newer Android versions are reported as Granted
                    // without querying the OS, as decided in ShouldCheckPermissionStatus.
                    return Task.FromResult(PermissionStatus.Granted);
                }

                return Permissions.CheckStatusAsync<TPermission>();
            }

            // Unknown, rather than Denied, is returned off-platform so callers can tell this case
            // apart from a refusal.
            return Task.FromResult(PermissionStatus.Unknown);
        }

        public bool ShouldShowRationaleForPermission<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            // Returns true on an Unknown platform, so the rationale branch is taken there.
            return DeviceInfo.Platform == DevicePlatform.Unknown || Permissions.ShouldShowRationale<TPermission>();
        }

        public Task<PermissionStatus> RequestPermissionAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                if (!ShouldCheckPermissionStatus<TPermission>())
                {
                    return Task.FromResult(PermissionStatus.Granted);
                }

                return Permissions.RequestAsync<TPermission>();
            }

            return Task.FromResult(PermissionStatus.Unknown);
        }

        public bool ContainsPreference(string key)
        {
            return Preferences.ContainsKey(key);
        }

        public void RemovePreference(string key)
        {
            Preferences.Remove(key);
        }

        public void SetPreference(string key, int value)
        {
            Preferences.Set(key, value);
        }

        public void SetPreference(string key, bool value)
        {
            Preferences.Set(key, value);
        }

        public void SetPreference(string key, string value)
        {
            Preferences.Set(key, value);
        }

        public int GetPreference(string key, int defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public bool GetPreference(string key, bool defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public string GetPreference(string key, string defaultValue)
        {
            return Preferences.Get(key, defaultValue);
        }

        public Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            return Browser.OpenAsync(uri, launchMode);
        }

        /// <summary>
        /// Not guarded: it returns DevicePlatform.Unknown itself when no platform is detected,
        /// which is the value every check above compares against.
        /// </summary>
        public DevicePlatform Platform => DeviceInfo.Platform;

        private bool ShouldCheckPermissionStatus<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            // Only Android can skip the check, so on any other platform the permission is always
            // checked.
            if (Platform == DevicePlatform.Android)
            {
                var osVersion = DeviceInfo.Version.Major;
                var permissionType = typeof(TPermission);

                // Major version 13 or higher skips only StorageRead and StorageWrite. For example,
                // Android 13 with StorageRead gives false and the caller returns Granted, while
                // Android 12 gives true and the OS is asked.
                if (osVersion >= 13
                    && (permissionType == typeof(Permissions.StorageWrite)
                        || permissionType == typeof(Permissions.StorageRead)))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
