// Stand-in for Xamarin.Essentials' Preferences, SecureStorage and VersionTracking as the app calls
// them: each keeps its values in its own JSON file under DeviceHost.AppDataDirectory, so they
// survive restarts of the app like the phone's app storage. FileSystem.AppDataDirectory names that
// folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Key/value strings in one JSON file of the app's data folder.
    /// </summary>
    internal sealed class FileStore
    {
        private readonly string _fileName;

        public FileStore(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Runs a change (or read) on the file's values under a lock and writes them back when the
        /// change returns true.
        /// </summary>
        public T Use<T>(Func<Dictionary<string, string>, (T Result, bool Save)> change)
        {
            lock (this)
            {
                var path = Path.Combine(DeviceHost.AppDataDirectory, _fileName);
                var values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();

                var (result, save) = change(values);
                if (save)
                {
                    Directory.CreateDirectory(DeviceHost.AppDataDirectory);
                    File.WriteAllText(path, JsonSerializer.Serialize(values));
                }

                return result;
            }
        }
    }

    /// <summary>
    /// The app's preferences; a getter returns its default when the key is missing or holds a
    /// value of another type.
    /// </summary>
    public static class Preferences
    {
        private static readonly FileStore Store = new FileStore("preferences.json");

        public static bool ContainsKey(string key) => Store.Use(x => (x.ContainsKey(key), false));

        public static void Remove(string key) => Store.Use(x => (0, x.Remove(key)));

        public static void Clear() => Store.Use(x =>
        {
            x.Clear();
            return (0, true);
        });

        public static void Set(string key, string value) => Store.Use(x =>
        {
            x[key] = value;
            return (0, true);
        });

        public static void Set(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static string Get(string key, string defaultValue) =>
            Store.Use(x => (x.TryGetValue(key, out var value) ? value : defaultValue, false));

        public static int Get(string key, int defaultValue) =>
            int.TryParse(Get(key, (string)null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            bool.TryParse(Get(key, (string)null), out var value) ? value : defaultValue;
    }

    /// <summary>
    /// The app's secret values (kept apart from Preferences, so clearing those leaves these).
    /// </summary>
    public static class SecureStorage
    {
        private static readonly FileStore Store = new FileStore("securestorage.json");

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(Store.Use(x => (x.TryGetValue(key, out var value) ? value : null, false)));

        public static Task SetAsync(string key, string value) => Task.FromResult(Store.Use(x =>
        {
            x[key] = value;
            return (0, true);
        }));

        public static bool Remove(string key) => Store.Use(x =>
        {
            var removed = x.Remove(key);
            return (removed, removed);
        });

        public static void RemoveAll() => Store.Use(x =>
        {
            x.Clear();
            return (0, true);
        });
    }

    /// <summary>
    /// Remembers the app versions launched on this phone, in a file of its own.
    /// </summary>
    public static class VersionTracking
    {
        private static readonly FileStore Store = new FileStore("versiontracking.json");
        private static readonly Lazy<bool> FirstLaunchEver = new Lazy<bool>(Track);

        /// <summary>
        /// True for the whole run when no launch was recorded before this one.
        /// </summary>
        public static bool IsFirstLaunchEver => FirstLaunchEver.Value;

        /// <summary>
        /// Records this launch's version and tells whether any launch was recorded before it.
        /// </summary>
        private static bool Track()
        {
            var version = AppInfo.VersionString;
            return Store.Use(x =>
            {
                var first = !x.TryGetValue("versions", out var versions);
                var list = first ? new List<string>() : new List<string>(versions.Split('|'));
                if (!list.Contains(version))
                {
                    list.Add(version);
                }

                x["versions"] = string.Join("|", list);
                return (first, true);
            });
        }
    }

    /// <summary>
    /// The app's own folders.
    /// </summary>
    public static class FileSystem
    {
        /// <summary>
        /// The app's private data folder (DeviceHost.AppDataDirectory).
        /// </summary>
        public static string AppDataDirectory => DeviceHost.AppDataDirectory;
    }
}
