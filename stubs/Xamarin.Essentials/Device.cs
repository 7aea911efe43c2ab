// Stand-in for Xamarin.Essentials' Platform, DeviceInfo, AppInfo, Connectivity, Permissions and
// Location, as the app calls them on an Android phone; the phone's state comes from DeviceHost.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Start-up hooks the head calls from its activities.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// Takes the first activity and makes sure the app's data folder exists.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
            DeviceHost.CurrentActivity = activity;
            Directory.CreateDirectory(DeviceHost.AppDataDirectory);
        }

        /// <summary>
        /// Permission requests here are answered at once from DeviceHost, so no request waits on
        /// these results.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }

    public enum DevicePlatform
    {
        Unknown,
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android: this stand-in is the Android phone.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static Version Version => DeviceHost.OsVersion;
    }

    /// <summary>
    /// Package name, version and label of the app, read from DeviceHost.ManifestPath; a missing
    /// manifest or value gives "com.example.app", "1.0" and "App".
    /// </summary>
    public static class AppInfo
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly object Sync = new object();
        private static string _readPath;
        private static string _packageName = "com.example.app";
        private static string _versionString = "1.0";
        private static string _name = "App";

        public static string PackageName
        {
            get
            {
                Read();
                return _packageName;
            }
        }

        public static string VersionString
        {
            get
            {
                Read();
                return _versionString;
            }
        }

        public static string Name
        {
            get
            {
                Read();
                return _name;
            }
        }

        /// <summary>
        /// Reads the manifest once per path the device sets.
        /// </summary>
        private static void Read()
        {
            var path = DeviceHost.ManifestPath;
            lock (Sync)
            {
                if (path == _readPath || path is null || !File.Exists(path))
                {
                    return;
                }

                var manifest = XDocument.Load(path).Root;
                _packageName = (string)manifest.Attribute("package") ?? _packageName;
                _versionString = (string)manifest.Attribute(AndroidNs + "versionName") ?? _versionString;
                _name = ResolveString(path, (string)manifest.Element("application")?.Attribute(AndroidNs + "label")) ?? _name;
                _readPath = path;
            }
        }

        /// <summary>
        /// A "@string/x" label is looked up in Resources/values/strings.xml beside the manifest or
        /// one folder up (the manifest usually sits in Properties/).
        /// </summary>
        private static string ResolveString(string manifestPath, string value)
        {
            if (value is null || !value.StartsWith("@string/", StringComparison.Ordinal))
            {
                return value;
            }

            var name = value.Substring("@string/".Length);
            var dir = Path.GetDirectoryName(Path.GetFullPath(manifestPath));
            var strings = new[] { dir, Path.GetDirectoryName(dir) }
                .Where(x => x is not null)
                .Select(x => Path.Combine(x, "Resources", "values", "strings.xml"))
                .FirstOrDefault(File.Exists);

            return strings is null
                ? null
                : XDocument.Load(strings).Root?.Elements("string").FirstOrDefault(x => (string)x.Attribute("name") == name)?.Value;
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess networkAccess)
        {
            NetworkAccess = networkAccess;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>
    /// The phone's network, as set on DeviceHost.NetworkAccess.
    /// </summary>
    public static class Connectivity
    {
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess => DeviceHost.NetworkAccess;

        internal static void OnConnectivityChanged(NetworkAccess networkAccess)
        {
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(networkAccess));
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    /// <summary>
    /// The user's answer for each permission is the one set by DeviceHost.SetPermission (by class
    /// name), Granted when none is set.
    /// </summary>
    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class NetworkState : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(DeviceHost.GetPermission(typeof(TPermission)));
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(DeviceHost.GetPermission(typeof(TPermission)));
        }

        /// <summary>
        /// True after the user denied the permission, as Android then asks for an explanation
        /// before asking again.
        /// </summary>
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
        {
            return DeviceHost.GetPermission(typeof(TPermission)) == PermissionStatus.Denied;
        }
    }

    /// <summary>
    /// A point on the map.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
