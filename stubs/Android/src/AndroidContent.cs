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
        public const string PowerService = "power";
        public const string VibratorService = "vibrator";
        public const string DownloadService = "download";

        private static readonly Dictionary<string, object> _services = new Dictionary<string, object>();
        private Resources.Theme _theme;

        public virtual Resources Resources => Resources.Instance;
        public virtual Context ApplicationContext => Application.Context;
        public virtual string PackageName => Application.PackageNameValue;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Looper MainLooper => Looper.MainLooper;
        public virtual Resources.Theme Theme => _theme ??= new Resources.Theme();
        public virtual ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName };

        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File CacheDir => Dir("cache");
        public virtual Java.IO.File ExternalCacheDir => Dir("external-cache");
        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(type == null ? "external-files" : System.IO.Path.Combine("external-files", type));
        private static Java.IO.File Dir(string name)
        {
            var path = System.IO.Path.Combine(Application.DataDirectory, name);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetString(resId);
        public Color GetColor(int id) => new Color(Resources.GetColorInt(id));
        public ColorStateList GetColorStateList(int id) => Resources.GetColorStateList(id, Theme);
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(Resources, set, attrs);
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(Resources, set, attrs);
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(Resources, null, attrs);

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
        public virtual void StartActivity(Intent intent, Bundle options) => DeviceScreen.StartActivity(this, intent, options);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void StartActivities(Intent[] intents) { foreach (var i in intents) StartActivity(i); }

        public virtual void SendBroadcast(Intent intent) => BroadcastRegistry.Send(this, intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { BroadcastRegistry.Register(receiver, filter); return null; }
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ActivityFlags flags) => RegisterReceiver(receiver, filter);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => RegisterReceiver(receiver, filter);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => BroadcastRegistry.Unregister(receiver);

        public virtual ComponentName StartService(Intent service) { DeviceScreen.StartService(this, service); return null; }
        public virtual ComponentName StartForegroundService(Intent service) => StartService(service);
        public virtual bool StopService(Intent service) => true;

        public Permission CheckSelfPermission(string permission) => PermissionState.Check(permission);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
    }

    public class ContextWrapper : Context
    {
        private Context _base;
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { _base = baseContext; }
        public Context BaseContext => _base;
        protected virtual void AttachBaseContext(Context @base) => _base = @base;
    }

    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768 }
    public enum ReceiverFlags { Exported = 2, NotExported = 4 }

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
        ClearTop = 0x04000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000, ClearTask = 0x00008000,
        GrantReadUriPermission = 0x00000001, GrantWriteUriPermission = 0x00000002, ReorderToFront = 0x00020000, MultipleTask = 0x08000000,
        NoAnimation = 0x00010000, ExcludeFromRecents = 0x00800000
    }

    /// <summary>An intent keeps its action, data, target type, flags and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        private Bundle _extras;
        private readonly List<string> _categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
        public Intent(Intent o)
        {
            if (o == null) return;
            Action = o.Action; Data = o.Data; Type = o.Type; Component = o.Component; Flags = o.Flags;
            _extras = o._extras == null ? null : new Bundle(o._extras); _categories.AddRange(o._categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras;
        public ICollection<string> Categories => _categories;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public Intent SetClass(Context context, Type type) { Component = new ComponentName(context, type); return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public string Package { get; private set; }

        private Bundle E => _extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { E.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { E.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { E.PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { E.PutBundle(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { E.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { E.PutAll(extras); return this; }
        public bool HasExtra(string name) => _extras?.ContainsKey(name) == true;
        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _extras == null ? defaultValue : _extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras == null ? defaultValue : _extras.GetBoolean(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => _extras?.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => _extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.GetParcelable(name);
        public T GetParcelableExtra<T>(string name) where T : class => _extras?.Get(name) as T;
        public Java.Lang.Object GetParcelableExtra(string name, Java.Lang.Class clazz) => _extras?.GetParcelable(name);

        public ComponentName ResolveActivity(PackageManager pm) => Component ?? new ComponentName("device", Action ?? "activity");

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra("android.intent.extra.INTENT", target);
            chooser.PutExtra("android.intent.extra.TITLE", title);
            chooser.Target = target;
            return chooser;
        }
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
        public void AddAction(string action) => _actions.Add(action);
        public bool HasAction(string action) => _actions.Contains(action);
        public IReadOnlyList<string> Actions => _actions;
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
        public static int Count { get { lock (_receivers) return _receivers.Count; } }
        public static int Send(Context context, Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (_receivers) targets = _receivers.Where(x => x.filter == null || x.filter.HasAction(intent?.Action)).Select(x => x.receiver).ToList();
            foreach (var r in targets) r.OnReceive(context ?? Application.Context, intent);
            return targets.Count;
        }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject { void OnClick(IDialogInterface dialog, int which); }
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
        public int ItemCount => 1;
        public Item GetItemAt(int index) => new Item(Text);
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
        public class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }
            public string Text { get; }
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
        public bool HasPrimaryClip => PrimaryClip != null;
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
        /// <summary>Opens a file: or content: uri as a file of this machine.</summary>
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(uri.Path);
        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri) => System.IO.File.Create(uri.Path);
        public string GetType(Android.Net.Uri uri) => null;
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        string GetString(string key, string defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private static readonly Dictionary<string, SharedPreferences> _all = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        public static SharedPreferences Get(string name) { lock (_all) return _all.TryGetValue(name, out var p) ? p : _all[name] = new SharedPreferences(); }
        public string GetString(string key, string defValue) { lock (_values) return _values.TryGetValue(key, out var v) ? v : defValue; }
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutString(string key, string value) { lock (_values) _values[key] = value; return this; }
        public ISharedPreferencesEditor Remove(string key) { lock (_values) _values.Remove(key); return this; }
        public ISharedPreferencesEditor Clear() { lock (_values) _values.Clear(); return this; }
        public bool Commit() => true;
        public void Apply() { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64, Orientation = 128,
        ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, Density = 4096, LayoutDirection = 8192, FontScale = 1073741824
    }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5, SensorLandscape = 6,
        SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, UserLandscape = 11, UserPortrait = 12, FullUser = 13, Locked = 14
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public Bundle MetaData { get; set; } = new Bundle();
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; } = "1.0";
        public long LongVersionCode { get; set; } = 1;
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        public const string FeatureCamera = "android.hardware.camera";
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { PackageName = packageName };
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { PackageName = packageName };
        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => new ApplicationInfo { PackageName = packageName };
        public bool HasSystemFeature(string name) => true;
        public Intent GetLaunchIntentForPackage(string packageName) => null;
    }
}
