// Stand-in for Mono.Android's Android.Runtime, Android.Util and Android.OS namespaces, as the
// Android head calls them: attributes are markers, Bundle keeps its values, Handler posts to the
// device's main queue (Looper.MainQueue), Build reports a fixed recent Android version.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Called by the generated Resource class; ids are compile-time constants here.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    /// <summary>The attributes of one layout XML element (names without their namespace prefix).</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public enum ComplexUnitType { Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;
        public float ScaledDensity { get; set; } = 3f;
        public int DensityDpi { get; set; } = 480;
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Xdpi { get; set; } = 480f;
        public float Ydpi { get; set; } = 480f;
        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density; ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi;
            WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Xdpi = o.Xdpi; Ydpi = o.Ydpi;
        }
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data;

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }

    /// <summary>Log lines go to the device's log list (and stderr when DeviceLog.Echo is on).</summary>
    public static class Log
    {
        public static readonly List<string> Lines = new List<string>();
        public static bool Echo { get; set; }
        private static int Write(string level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            lock (Lines) { Lines.Add(line); if (Lines.Count > 1000) Lines.RemoveAt(0); }
            if (Echo) Console.Error.WriteLine(line);
            return line.Length;
        }
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1, N = 24, O = 26, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public interface IParcelable : Android.Runtime.IJavaObject { }

    /// <summary>A key/value bag that keeps what is put into it.</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Bundle() { }

        public ICollection<string> KeySet() => _values.Keys;
        public void Clear() => _values.Clear();

        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        private T GetValue<T>(string key, T defaultValue) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public string GetString(string key) => GetValue<string>(key, null);
        public int GetInt(string key, int defaultValue) => GetValue(key, defaultValue);
        public Java.Lang.Object GetParcelable(string key) => GetValue<object>(key, null) as Java.Lang.Object;
    }

    /// <summary>
    /// The main thread's queue: posted actions wait here until the device drains it
    /// (<see cref="RunPending"/>), delayed ones until their time has come.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper _main = new Looper();
        private static readonly List<(DateTime due, long seq, Action action, object token)> _queue = new List<(DateTime, long, Action, object)>();
        private static long _seq;
        [ThreadStatic] private static bool _draining;

        public static Looper MainLooper => _main;
        private static int? _mainThreadId;
        /// <summary>True on the thread that drains the queue (the device's main thread), or before any drain.</summary>
        public static bool IsMainThread => _mainThreadId == null || _mainThreadId == System.Environment.CurrentManagedThreadId;

        internal static void Enqueue(Action action, long delayMillis, object token)
        {
            lock (_queue) _queue.Add((DateTime.UtcNow.AddMilliseconds(Math.Max(0, delayMillis)), Interlocked.Increment(ref _seq), action, token));
        }

        /// <summary>Runs every posted action that is due (and those they post that are due), in order.</summary>
        public static int RunPending()
        {
            _mainThreadId ??= System.Environment.CurrentManagedThreadId;
            if (_draining) return 0;
            _draining = true;
            var ran = 0;
            try
            {
                while (true)
                {
                    (DateTime due, long seq, Action action, object token) next = default;
                    var found = false;
                    lock (_queue)
                    {
                        var now = DateTime.UtcNow;
                        var best = -1;
                        for (var i = 0; i < _queue.Count; i++)
                            if (_queue[i].due <= now && (best < 0 || _queue[i].seq < _queue[best].seq)) best = i;
                        if (best >= 0) { next = _queue[best]; _queue.RemoveAt(best); found = true; }
                    }
                    if (!found || ran > 10000) break;
                    ran++;
                    try { next.action(); }
                    catch (Exception e) { Android.Util.Log.Error("Looper", e.ToString()); UnhandledException?.Invoke(e); }
                }
            }
            finally { _draining = false; }
            return ran;
        }

        /// <summary>Raised when a posted action throws (the device prints it).</summary>
        public static event Action<Exception> UnhandledException;
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        public Looper Looper => Looper.MainLooper;
        public bool Post(Action action) { Looper.Enqueue(action, 0, this); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(action, delayMillis, this); return true; }
    }

    public static class Environment
    {
    }
}
