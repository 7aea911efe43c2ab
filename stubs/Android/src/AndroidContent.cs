// Stand-in for Mono.Android's Android.Content and Android.Content.PM namespaces as the Android head
// calls them: Context reads resources from the head's resource folder (ResourceTable), starts
// activities through the device screen (Android.App.DeviceScreen), keeps broadcast receivers and
// answers system services with plain stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string ConnectivityService = "connectivity";
        public const string WifiService = "wifi";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";
        public const string ClipboardService = "clipboard";
        public const string WindowService = "window";
        public const string ActivityService = "activity";
        public const string LayoutInflaterService = "layout_inflater";

        private static readonly Dictionary<string, object> _services = new Dictionary<string, object>();
        private Resources.Theme _theme;

        public virtual Resources Resources => Resources.Instance;
        public virtual Context ApplicationContext => Application.Context;
        public virtual string PackageName => Application.PackageNameValue;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual Resources.Theme Theme => _theme ??= new Resources.Theme();
        public Color GetColor(int id) => new Color(Resources.GetColorInt(id));
        public ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id, Theme);
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(Resources, set, attrs);

        /// <summary>The system services the head asks for, one instance each.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return Android.Views.LayoutInflater.FromContext(this);
            lock (_services)
            {
                if (!_services.TryGetValue(name ?? string.Empty, out var service))
                {
                    service = name switch
                    {
                        NotificationService => new NotificationManager(),
                        ConnectivityService => new Android.Net.ConnectivityManager(),
                        WifiService => new Android.Net.Wifi.WifiManager(),
                        LocationService => new Android.Locations.LocationManager(),
                        InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                        ClipboardService => new ClipboardManager(),
                        WindowService => new Android.Views.WindowManagerImpl(),
                        ActivityService => new ActivityManager(),
                        _ => null,
                    };
                    _services[name ?? string.Empty] = service;
                }
                return service as Java.Lang.Object;
            }
        }

        public virtual void StartActivity(Intent intent) => DeviceScreen.StartActivity(this, intent, null);
        public virtual void StartActivities(Intent[] intents) { foreach (var i in intents) StartActivity(i); }
        /// <summary>
        /// This stub always returns null after registering, while Android returns the current
        /// sticky broadcast that matches the filter, if there is one.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { BroadcastRegistry.Register(receiver, filter); return null; }
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => BroadcastRegistry.Unregister(receiver);
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// The base context is only stored. None of the members here forward to it, so resources,
        /// services and activity starts come from the shared stub instances whatever base is
        /// passed. Android's ContextWrapper instead sends its calls on to the base context.
        /// </summary>
        private Context _base;
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { _base = baseContext; }
        public Context BaseContext => _base;
    }

    /// <summary>Permission answers: granted unless the device says otherwise.</summary>
    public static class PermissionState
    {
        public static readonly Dictionary<string, Permission> Answers = new Dictionary<string, Permission>();
        public static Permission Default { get; set; } = Permission.Granted;
        public static Permission Check(string permission)
        {
            lock (Answers) return permission != null && Answers.TryGetValue(permission, out var p) ? p : Default;
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { ClassName = type.FullName; Type = type; PackageName = context?.PackageName; }
        public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
        public Type Type { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000, NewTask = 0x10000000, SingleTop = 0x20000000, ClearTask = 0x00008000,
        GrantReadUriPermission = 0x00000001
    }

    /// <summary>An intent keeps its action, data, target type, flags and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private Bundle _extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras;
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        private Bundle E => _extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { E.PutParcelable(name, value); return this; }
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name);

        /// <summary>
        /// This stub never returns null. It gives the intent's own component, or a made-up one
        /// under "device" named after the action. Android's resolveActivity returns null when no
        /// installed activity matches.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm) => Component ?? new ComponentName("device", Action ?? "activity");
        /// <summary>The intent a chooser wraps.</summary>
        public Intent Target { get; private set; }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add(Action);
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (Component != null) parts.Add(Component.ClassName);
            if (_extras != null) foreach (var k in _extras.KeySet()) parts.Add(k + "=" + _extras.Get(k));
            return "Intent{" + string.Join(" ", parts) + "}";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { _actions.Add(action); }
        /// <summary>
        /// A filter here only keeps actions, so matching looks only at the action string. Android
        /// filters also match on categories and data.
        /// </summary>
        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Registered receivers; the device can send broadcasts through <see cref="Send"/>.</summary>
    public static class BroadcastRegistry
    {
        private static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        public static void Register(BroadcastReceiver receiver, IntentFilter filter) { lock (_receivers) _receivers.Add((receiver, filter)); }
        public static void Unregister(BroadcastReceiver receiver) { lock (_receivers) _receivers.RemoveAll(x => ReferenceEquals(x.receiver, receiver)); }
        public static int Send(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers) targets = _receivers.Where(x => x.filter == null || x.filter.HasAction(intent?.Action)).Select(x => x.receiver).ToList();
            // Receivers are called at once, on the thread that calls Send, before Send returns.
            // Android queues broadcasts and delivers them to registered receivers later, on the
            // main thread.
            foreach (var r in targets) r.OnReceive(context ?? Application.Context, intent);
            return targets.Count;
        }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }
    public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnCancelListener : Android.Runtime.IJavaObject { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnShowListener : Android.Runtime.IJavaObject { void OnShow(IDialogInterface dialog); }

    public static class DialogInterface
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ClipData : Java.Lang.Object
    {
        private ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        public string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
        public class Item : Java.Lang.Object
        {
            public string Text { get; }
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
        ScreenLayout = 256, ScreenSize = 1024, SmallestScreenSize = 2048
    }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, SensorPortrait = 7, FullUser = 13
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2 }

    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
    }
}
