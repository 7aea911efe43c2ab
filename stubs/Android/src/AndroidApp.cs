// Stand-in for Mono.Android's Android.App namespace as the Android head calls it: activities run
// their lifecycle under the device screen (DeviceScreen: activity stack, shown dialogs, toasts,
// notifications, intents for other apps), dialogs are recorded there instead of drawn, and the
// manifest attributes are plain markers the device reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    #region manifest attributes
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public Type ParentActivity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string[] DataHosts { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public string[] DataPathPrefixes { get; set; }
        public bool AutoVerify { get; set; }
        public string Label { get; set; }
    }
    #endregion

    /// <summary>The application object; <see cref="Context"/> is the one the whole app shares.</summary>
    public class Application : ContextWrapper
    {
        private static Application _current;
        private static string _dataDirectory;

        public Application() { }

        public static Context Context => _current ??= new Application();

        public static string PackageNameValue { get; set; } = "com.brinotro3d.BrinotroRemote";

        /// <summary>Folder of the app's files (FilesDir, CacheDir, ...); the device names it.</summary>
        public static string DataDirectory
        {
            // Defaults to a folder under the host machine's temp directory, not a per-app private
            // folder as on a device.
            get => _dataDirectory ??= System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-device-data");
            set => _dataDirectory = value;
        }

        /// <summary>Registration point for the head's generated Resource class, its res folder and assets folder.</summary>
        public static void RegisterResources(Type resourceClass, string resourcesFolder, string assetsFolder = null)
            => ResourceTable.Register(resourceClass, resourcesFolder, assetsFolder);

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => DeviceScreen.LifecycleCallbacks.Add(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    /// <summary>
    /// An activity: its window holds the content view; lifecycle calls come from the device screen.
    /// </summary>
    public class Activity : Android.Views.ContextThemeWrapper, Window.ICallback
    {
        private Window _window;
        private Intent _intent;
        private LayoutInflater _inflater;

        public Activity() { }

        public override Context ApplicationContext => Application.Context;

        public Window Window => _window ??= new Window(this);
        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public virtual LayoutInflater LayoutInflater => _inflater ??= LayoutInflater.FromContext(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public Intent Intent { get => _intent ??= new Intent(); set => _intent = value; }
        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public string Title { get => _title; set { _title = value; OnTitleChanged(value); } }
        private string _title;
        protected virtual void OnTitleChanged(string title) { }
        public View CurrentFocus => Window.DecorView.FindFocus();

        /// <summary>Which lifecycle step the activity is at (for the device's screen print).</summary>
        public string LifecycleState { get; internal set; } = "initialized";
        internal int ResultCode { get; private set; }
        internal Intent ResultData { get; private set; }
        internal (Activity from, int requestCode)? ResultTarget { get; set; }

        #region lifecycle (called by the device screen through Host*)
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() => DeviceScreen.DefaultBack(this);
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (Window.DecorView.DispatchTouchEvent(ev)) return true;
            return OnTouchEvent(ev);
        }

        public void HostCreate(Bundle savedInstanceState)
        {
            ApplyManifest();
            LifecycleState = "created";
            OnCreate(savedInstanceState);
            DeviceScreen.NotifyLifecycle(this, "created");
            OnPostCreate(savedInstanceState);
        }

        public void HostStart() { LifecycleState = "started"; OnStart(); AfterStart(); DeviceScreen.NotifyLifecycle(this, "started"); }
        public void HostRestart() { OnRestart(); }
        public void HostResume() { LifecycleState = "resumed"; OnResume(); OnPostResume(); AfterResume(); DeviceScreen.NotifyLifecycle(this, "resumed"); }
        public void HostPause() { LifecycleState = "paused"; BeforePause(); OnPause(); DeviceScreen.NotifyLifecycle(this, "paused"); }
        public void HostStop() { LifecycleState = "stopped"; BeforeStop(); OnStop(); DeviceScreen.NotifyLifecycle(this, "stopped"); }
        public void HostDestroy() { LifecycleState = "destroyed"; IsDestroyed = true; BeforeDestroy(); OnDestroy(); DeviceScreen.NotifyLifecycle(this, "destroyed"); }
        public void HostNewIntent(Intent intent) => OnNewIntent(intent);
        public void HostActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public void HostBackPressed() => OnBackPressed();
        public void HostConfigurationChanged(Configuration newConfig) { OnConfigurationChanged(newConfig); Window.DecorView.DispatchConfigurationChanged(newConfig); }
        public void HostRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);
        public bool HostOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);

        private protected virtual void AfterStart() { }
        private protected virtual void AfterResume() { }
        private protected virtual void BeforePause() { }
        private protected virtual void BeforeStop() { }
        private protected virtual void BeforeDestroy() { }

        private void ApplyManifest()
        {
            var attr = GetType().GetCustomAttribute<ActivityAttribute>(false);
            if (attr == null) return;
            if (attr.ScreenOrientation != ScreenOrientation.Unspecified) RequestedOrientation = attr.ScreenOrientation;
            if (attr.Label != null && _title == null) _title = ResourceTable.ResolveString(attr.Label);
        }
        #endregion

        public virtual void SetContentView(int layoutResId)
        {
            var content = Window.ContentParent;
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResId, content, true);
            OnContentChanged();
        }

        public virtual void OnContentChanged() { }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;

        /// <summary>
        /// The action runs at once on the calling thread, while Android posts it to the UI thread's
        /// queue when the caller is on another thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action?.Invoke();

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            DeviceScreen.Finish(this);
        }

        public void FinishAffinity()
        {
            foreach (var a in DeviceScreen.Activities.ToList()) a.Finish();
        }

        public void RequestPermissions(string[] permissions, int requestCode) => DeviceScreen.RequestPermissions(this, permissions, requestCode);
        /// <summary>
        /// Always false here, while Android returns true after the user has once denied the
        /// permission without choosing not to be asked again.
        /// </summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        internal int ResultCodeValue => ResultCode;
        internal Intent ResultDataValue => ResultData;

        public override string ToString() => GetType().Name;
    }

    /// <summary>A dialog window: shown dialogs are listed by the device screen.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface, Window.ICallback
    {
        private Window _window;
        private readonly List<IDialogInterfaceOnDismissListener> _dismissListeners = new List<IDialogInterfaceOnDismissListener>();
        private IDialogInterfaceOnShowListener _showListener;
        private IDialogInterfaceOnCancelListener _cancelListener;
        private bool _created;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId) { Context = context; ThemeResId = themeResId; OwnerActivity = context as Activity; }
        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context, 0) { Cancelable = cancelable; _cancelListener = cancelListener; }

        public Context Context { get; }
        public int ThemeResId { get; }
        public Activity OwnerActivity { get; set; }
        public Window Window => _window ??= new Window(Context);
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public LayoutInflater LayoutInflater => LayoutInflater.FromContext(Context);

        /// <summary>The dialog fragment that owns this dialog, if any (for the screen print).</summary>
        public Java.Lang.Object OwnerFragment { get; set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        public void Create() { if (_created) return; _created = true; OnCreate(null); }

        public virtual void Show()
        {
            if (IsShowing) return;
            Create();
            IsShowing = true;
            OnStart();
            DeviceScreen.AddDialog(this);
            _showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DeviceScreen.RemoveDialog(this);
            OnStop();
            foreach (var l in _dismissListeners.ToList()) l.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public virtual void SetContentView(View view)
        {
            var content = Window.ContentParent;
            content.RemoveAllViews();
            if (view != null)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                content.AddView(view);
            }
        }
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById(id) as T;
        public virtual void SetCancelable(bool flag) => Cancelable = flag;
        public string Title { get; set; }
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _showListener = listener;
        /// <summary>
        /// Each call adds one more listener and null is skipped, whereas Android's
        /// setOnDismissListener keeps a single listener that the next call replaces and null
        /// clears.
        /// </summary>
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { if (listener != null) _dismissListeners.Add(listener); }
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;
        internal void AddDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListeners.Add(listener);
    }

    /// <summary>An alert dialog; the device answers it through <see cref="ClickButton"/>.</summary>
    public class AlertDialog : Dialog
    {
        internal readonly Dictionary<int, (string text, Action<IDialogInterface, int> handler)> Buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();
        private readonly Dictionary<int, Button> _buttonViews = new Dictionary<int, Button>();

        protected internal AlertDialog(Context context) : base(context) { }
        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public string Message { get; set; }
        public string[] Items { get; internal set; }
        internal Action<IDialogInterface, int> ItemHandler { get; set; }
        public View CustomView { get; internal set; }
        public void SetView(View view) { CustomView = view; SetContentView(view); }

        /// <summary>The button's view; a click runs its handler and closes the dialog.</summary>
        public Button GetButton(int whichButton)
        {
            if (!Buttons.ContainsKey(whichButton)) return null;
            if (!_buttonViews.TryGetValue(whichButton, out var b))
            {
                b = new Button(Context) { Text = Buttons[whichButton].text };
                b.Click += (s, e) => ClickButton(whichButton);
                _buttonViews[whichButton] = b;
            }
            return b;
        }

        /// <summary>The device presses a button (DialogInterface.ButtonPositive/Negative/Neutral).</summary>
        public bool ClickButton(int whichButton)
        {
            if (!Buttons.TryGetValue(whichButton, out var button)) return false;
            button.handler?.Invoke(this, whichButton);
            Dismiss();
            return true;
        }

        /// <summary>The device picks a list item.</summary>
        public bool ClickItem(int index)
        {
            if (Items == null || index < 0 || index >= Items.Length) return false;
            ItemHandler?.Invoke(this, index);
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly int _theme;
            private string _title, _message;
            private View _view;
            private bool _cancelable = true;
            private string[] _items;
            private Action<IDialogInterface, int> _itemHandler;
            private IDialogInterfaceOnDismissListener _dismiss;
            private IDialogInterfaceOnCancelListener _cancel;
            private readonly Dictionary<int, (string, Action<IDialogInterface, int>)> _buttons = new Dictionary<int, (string, Action<IDialogInterface, int>)>();

            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int themeResId) { _context = context; _theme = themeResId; }
            public Context Context => _context;

            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { _dismiss = l; return this; }

            private Builder Button(int which, string text, Action<IDialogInterface, int> handler) { _buttons[which] = (text, handler); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonPositive, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogInterface.ButtonNegative, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)));
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _items = items; _itemHandler = (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)); return this; }

            public AlertDialog Create()
            {
                var d = new AlertDialog(_context, _theme) { Title = _title, Message = _message, Items = _items, ItemHandler = _itemHandler };
                foreach (var kv in _buttons) d.Buttons[kv.Key] = kv.Value;
                if (_view != null) d.SetView(_view);
                d.SetCancelable(_cancelable);
                if (_dismiss != null) d.SetOnDismissListener(_dismiss);
                if (_cancel != null) d.SetOnCancelListener(_cancel);
                return d;
            }

            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }

    #region notifications and services
    public enum NotificationImportance { Low = 2, High = 4, Max = 5 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 1073741824, Immutable = 67108864, UpdateCurrent = 134217728 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public const int PriorityMax = 2;
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string BigText { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public bool AutoCancel { get; set; }
        public override string ToString() => Title + ": " + Text;
    }

    /// <summary>A pending intent keeps the intents it will start (the device starts them on a notification tap).</summary>
    public class PendingIntent : Java.Lang.Object
    {
        internal PendingIntent(Context context, Intent[] intents) { Context = context; Intents = intents; }
        public Context Context { get; }
        public IReadOnlyList<Intent> Intents { get; }
        /// <summary>
        /// The request code and flags are ignored and a new object is made on every call, while
        /// Android uses them to find, reuse or update a matching pending intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, new[] { intent });
        /// <summary>
        /// Like GetActivity, the request code and flags take no part here.
        /// </summary>
        public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags) => new PendingIntent(context, intents);
        public void Send() { foreach (var i in Intents) DeviceScreen.StartActivity(Context ?? Application.Context, i, null); }
    }

    /// <summary>Posted notifications are listed in DeviceScreen.Notifications.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly List<NotificationChannel> _channels = new List<NotificationChannel>();
        /// <summary>
        /// A channel whose id is already registered is ignored here, while Android updates that
        /// channel's name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { if (_channels.All(c => c.Id != channel.Id)) _channels.Add(channel); }
        public void Notify(string tag, int id, Notification notification) => DeviceScreen.PostNotification(tag, id, notification);
        public void Cancel(int id) => DeviceScreen.CancelNotification(null, id);
        public void Cancel(string tag, int id) => DeviceScreen.CancelNotification(tag, id);
        public void CancelAll() => DeviceScreen.CancelAllNotifications();
    }

    public class ActivityManager : Java.Lang.Object
    {
        public static void GetMyMemoryState(RunningAppProcessInfo outState) => outState.Importance = DeviceScreen.Current != null && DeviceScreen.Current.LifecycleState == "resumed" ? Importance.Foreground : Importance.Background;

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            public Importance Importance { get; set; }
        }
    }

    public enum Importance { Foreground = 100, Visible = 200, Service = 300, Background = 400 }

    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        public virtual void OnCreate() { }
    }

    public interface IBinder : Android.Runtime.IJavaObject { }
    #endregion

    /// <summary>A toast shown (or a snackbar): text and when.</summary>
    public sealed class ShownMessage
    {
        public ShownMessage(string kind, string text, string action = null) { Kind = kind; Text = text; Action = action; At = DateTime.Now; }
        public string Kind { get; }
        public string Text { get; }
        public string Action { get; }
        public DateTime At { get; }
        private Action _actionHandler;
        /// <summary>Runs the snackbar's action (the device's tap on it).</summary>
        public void Tap() => _actionHandler?.Invoke();
        public override string ToString() => Kind + ": " + Text + (Action != null ? " [" + Action + "]" : string.Empty);
    }

    /// <summary>
    /// What the device shows: the activity stack (lifecycle run here), shown dialogs, toasts and
    /// snackbars, posted notifications and intents meant for other apps. The device prints these
    /// and answers them (Back, AnswerDialog, TapNotification).
    /// </summary>
    public static class DeviceScreen
    {
        private static readonly List<Activity> _activities = new List<Activity>();
        private static readonly List<Dialog> _dialogs = new List<Dialog>();
        private static readonly List<ShownMessage> _messages = new List<ShownMessage>();
        private static readonly List<Intent> _external = new List<Intent>();
        private static readonly List<(string tag, int id, Notification n)> _notifications = new List<(string, int, Notification)>();
        internal static readonly List<Application.IActivityLifecycleCallbacks> LifecycleCallbacks = new List<Application.IActivityLifecycleCallbacks>();

        public static IReadOnlyList<Activity> Activities { get { lock (_activities) return _activities.ToList(); } }
        public static Activity Current { get { lock (_activities) return _activities.LastOrDefault(); } }
        public static IReadOnlyList<Dialog> Dialogs { get { lock (_dialogs) return _dialogs.ToList(); } }
        public static IReadOnlyList<ShownMessage> Messages { get { lock (_messages) return _messages.ToList(); } }
        public static IReadOnlyList<Intent> ExternalIntents { get { lock (_external) return _external.ToList(); } }
        public static IReadOnlyList<(string tag, int id, Notification notification)> Notifications { get { lock (_notifications) return _notifications.ToList(); } }

        /// <summary>Raised on every activity lifecycle step (activity, step name).</summary>
        public static event Action<Activity, string> Lifecycle;
        /// <summary>Asked when the app requests permissions; returns the answers (default: all granted).</summary>
        public static Func<string[], Permission[]> PermissionAnswer { get; set; }
        /// <summary>Records a toast or snackbar (the head's own toast views may call this too).</summary>
        public static void AddMessage(ShownMessage m) { lock (_messages) _messages.Add(m); }

        internal static void NotifyLifecycle(Activity a, string step)
        {
            foreach (var cb in LifecycleCallbacks.ToList())
            {
                switch (step)
                {
                    case "created": cb.OnActivityCreated(a, null); break;
                    case "started": cb.OnActivityStarted(a); break;
                    case "resumed": cb.OnActivityResumed(a); break;
                    case "paused": cb.OnActivityPaused(a); break;
                    case "stopped": cb.OnActivityStopped(a); break;
                    case "destroyed": cb.OnActivityDestroyed(a); break;
                }
            }
            Lifecycle?.Invoke(a, step);
        }

        /// <summary>The activity type an intent names (by its class, or by an [IntentFilter] that takes the uri).</summary>
        public static Type ResolveActivity(Intent intent)
        {
            if (intent?.Component?.Type != null) return intent.Component.Type;
            if (intent?.Component?.ClassName != null) return FindType(intent.Component.ClassName);
            if (intent?.Action == null) return null;
            foreach (var t in ActivityTypes())
                foreach (var f in t.GetCustomAttributes<IntentFilterAttribute>(false))
                {
                    if (f.Actions?.Contains(intent.Action) != true) continue;
                    if (intent.Data == null) continue;
                    var schemes = (f.DataSchemes ?? new string[0]).Concat(f.DataScheme != null ? new[] { f.DataScheme } : new string[0]).ToList();
                    // Android matches schemes case-sensitively.
                    if (schemes.Count > 0 && !schemes.Contains(intent.Data.Scheme)) continue;
                    var hosts = (f.DataHosts ?? new string[0]).Concat(f.DataHost != null ? new[] { f.DataHost } : new string[0]).ToList();
                    if (hosts.Count > 0 && !hosts.Contains(intent.Data.Host)) continue;
                    var prefixes = (f.DataPathPrefixes ?? new string[0]).Concat(f.DataPathPrefix != null ? new[] { f.DataPathPrefix } : new string[0]).ToList();
                    if (prefixes.Count > 0 && !prefixes.Any(p => (intent.Data.Path ?? string.Empty).StartsWith(p, StringComparison.Ordinal))) continue;
                    if (f.DataPath != null && intent.Data.Path != f.DataPath) continue;
                    return t;
                }
            return null;
        }

        /// <summary>Every loaded activity class (the manifest).</summary>
        public static IEnumerable<Type> ActivityTypes()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if (!t.IsAbstract && typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>(false) != null) yield return t;
            }
        }

        /// <summary>The [Activity(MainLauncher = true)] class.</summary>
        public static Type MainLauncher => ActivityTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>(false).MainLauncher);

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name, false);
                if (t != null) return t;
            }
            return ActivityTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>(false).Name == name);
        }

        /// <summary>Starts an activity as the launcher (or a link, or a notification tap) would.</summary>
        public static Activity Launch(Intent intent) => StartActivity(Application.Context, intent, null);

        internal static Activity StartActivity(Context from, Intent intent, Bundle options, int requestCode = -1)
        {
            if (intent == null) return null;
            // A chooser intent goes straight to its target here, with no app picker shown as on
            // Android.
            var target = intent.Action == Intent.ActionChooser && intent.Target != null ? intent.Target : intent;
            var type = ResolveActivity(target);
            if (type == null)
            {
                lock (_external) _external.Add(target);
                return null;
            }
            var attr = type.GetCustomAttribute<ActivityAttribute>(false);
            var launchMode = attr?.LaunchMode ?? LaunchMode.Multiple;
            var top = Current;

            if ((target.Flags & ActivityFlags.ClearTask) != 0 && (target.Flags & ActivityFlags.NewTask) != 0)
            {
                foreach (var a in Activities.Reverse()) if (a != null) a.Finish();
                top = Current;
            }
            else if ((target.Flags & ActivityFlags.ClearTop) != 0 || launchMode == LaunchMode.SingleTask)
            {
                var existing = Activities.LastOrDefault(a => a.GetType() == type);
                if (existing != null)
                {
                    foreach (var a in Activities.Reverse().TakeWhile(a => a != existing).ToList()) a.Finish();
                    if (launchMode != LaunchMode.Multiple || (target.Flags & ActivityFlags.SingleTop) != 0)
                    {
                        existing.HostNewIntent(target);
                        existing.Intent = target;
                        return existing;
                    }
                    existing.Finish();
                    top = Current;
                }
            }

            if (top != null && top.GetType() == type && (launchMode == LaunchMode.SingleTop || (target.Flags & ActivityFlags.SingleTop) != 0))
            {
                top.HostNewIntent(target);
                return top;
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = target;
            if (requestCode >= 0 && from is Activity caller) activity.ResultTarget = (caller, requestCode);

            if (top != null && top.LifecycleState == "resumed") top.HostPause();
            lock (_activities) _activities.Add(activity);
            activity.HostCreate(null);
            if (!activity.IsFinishing)
            {
                activity.HostStart();
                if (!activity.IsFinishing) activity.HostResume();
            }
            if (top != null && _activities.Contains(top))
            {
                if (top.LifecycleState == "paused") top.HostStop();
                if (top.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true) top.Finish();
            }
            return activity;
        }

        internal static void Finish(Activity activity)
        {
            bool wasTop;
            lock (_activities)
            {
                if (!_activities.Contains(activity)) return;
                wasTop = _activities.LastOrDefault() == activity;
            }
            foreach (var d in Dialogs.Where(d => d.OwnerActivity == activity || d.Context == activity).ToList()) d.Dismiss();
            if (activity.LifecycleState == "resumed") activity.HostPause();
            lock (_activities) _activities.Remove(activity);
            if (wasTop)
            {
                var next = Current;
                if (next != null && next.LifecycleState != "resumed")
                {
                    // The result arrives here before OnRestart and OnStart, while Android delivers
                    // onActivityResult after onStart, just before onResume.
                    if (activity.ResultTarget is { } rt && rt.from == next)
                        next.HostActivityResult(rt.requestCode, (Result)activity.ResultCodeValue, activity.ResultDataValue);
                    if (next.LifecycleState == "stopped") { next.HostRestart(); next.HostStart(); }
                    next.HostResume();
                }
            }
            if (activity.LifecycleState == "paused" || activity.LifecycleState == "started") activity.HostStop();
            if (!activity.IsDestroyed) activity.HostDestroy();
        }

        internal static void DefaultBack(Activity activity) => activity.Finish();

        /// <summary>Presses a button of the top dialog by its text (or positive/negative/neutral), or an item by index.</summary>
        public static bool AnswerDialog(string answer)
        {
            var dialog = Dialogs.LastOrDefault() as AlertDialog;
            if (dialog == null || answer == null) return false;
            foreach (var kv in dialog.Buttons)
                if (string.Equals(kv.Value.text, answer, StringComparison.OrdinalIgnoreCase)) return dialog.ClickButton(kv.Key);
            switch (answer.ToLowerInvariant())
            {
                case "positive": case "ok": case "yes": return dialog.ClickButton(DialogInterface.ButtonPositive);
                case "negative": case "cancel": case "no": return dialog.ClickButton(DialogInterface.ButtonNegative);
                case "neutral": return dialog.ClickButton(DialogInterface.ButtonNeutral);
            }
            if (dialog.Items != null)
            {
                var i = Array.FindIndex(dialog.Items, x => string.Equals(x, answer, StringComparison.OrdinalIgnoreCase));
                if (i < 0 && int.TryParse(answer, out var n)) i = n;
                return dialog.ClickItem(i);
            }
            return false;
        }

        internal static void AddDialog(Dialog d) { lock (_dialogs) if (!_dialogs.Contains(d)) _dialogs.Add(d); }
        internal static void RemoveDialog(Dialog d) { lock (_dialogs) _dialogs.Remove(d); }

        internal static void PostNotification(string tag, int id, Notification n)
        {
            lock (_notifications) { _notifications.RemoveAll(x => x.tag == tag && x.id == id); _notifications.Add((tag, id, n)); }
        }
        internal static void CancelNotification(string tag, int id) { lock (_notifications) _notifications.RemoveAll(x => x.tag == tag && x.id == id); }
        internal static void CancelAllNotifications() { lock (_notifications) _notifications.Clear(); }

        /// <summary>Taps a posted notification: its content intent is sent, and it is removed when auto-cancel.</summary>
        public static bool TapNotification(int index)
        {
            (string tag, int id, Notification n) item;
            lock (_notifications) { if (index < 0 || index >= _notifications.Count) return false; item = _notifications[index]; }
            if (item.n.AutoCancel) CancelNotification(item.tag, item.id);
            item.n.ContentIntent?.Send();
            return true;
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var answers = PermissionAnswer?.Invoke(permissions) ?? permissions.Select(PermissionState.Check).ToArray();
            lock (PermissionState.Answers) for (var i = 0; i < permissions.Length && i < answers.Length; i++) PermissionState.Answers[permissions[i]] = answers[i];
            // As on Android, the answer is not given inside the call but posted to the handler's
            // queue.
            new Handler().Post(() => activity.HostRequestPermissionsResult(requestCode, permissions, answers));
        }

        /// <summary>Changes the screen (size, orientation) and tells the activities and their views.</summary>
        public static void SetConfiguration(Configuration configuration)
        {
            Resources.SetDeviceConfiguration(configuration);
            foreach (var a in Activities) a.HostConfigurationChanged(ResourceTable.Config);
            foreach (var d in Dialogs) d.Window.DecorView.DispatchConfigurationChanged(ResourceTable.Config);
        }

        /// <summary>Forgets everything (a new run of the device in the same process).</summary>
        public static void Reset()
        {
            lock (_activities) _activities.Clear();
            lock (_dialogs) _dialogs.Clear();
            lock (_messages) _messages.Clear();
            lock (_external) _external.Clear();
            lock (_notifications) _notifications.Clear();
        }
    }
}
