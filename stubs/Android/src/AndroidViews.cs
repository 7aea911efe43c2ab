// Stand-in for Mono.Android's Android.Views namespace (View, ViewGroup, Window, menus, motion and
// key events, gesture detectors, window insets, ViewPropertyAnimator) as the Android head calls
// it. Views keep their properties and raise their events; sizes come from layout params and the
// device's screen; nothing is drawn. Posted work waits in Android.OS.Looper for the device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Behaviour here follows fixed rules rather than a device. Motion times come from a stopwatch
    /// in the process. Insets are fixed dp sizes scaled by screen density. Layout listeners run
    /// only when the queued DispatchAll is drained. The gesture detectors keep state between calls,
    /// so events must reach them in order.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        Top = 48, Bottom = 80, CenterHorizontal = 1
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6 }

    [Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 3, StateAlwaysVisible = 5,
        AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 8, NotTouchable = 16
    }

    [Flags]
    public enum SystemUiFlags { Visible = 0, LightStatusBar = 8192 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0 }

    public enum MeasureSpecMode { Unspecified = 0, AtMost = -2147483648, Exactly = 1073741824 }

    public enum ImeAction { Unspecified = 0, Search = 3, Send = 4, Next = 5, Done = 6 }

    public enum KeyEventActions { }

    public enum Keycode { Unknown = 0, Enter = 66, Space = 62 }

    public enum FocusSearchDirection { Down = 130 }

    public interface IViewParent : Android.Runtime.IJavaObject
    {
        IViewParent Parent { get; }
        void RequestLayout();
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        Drawable Icon { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool isChecked);
        IMenuItem SetIcon(int iconRes);
    }

    public interface IMenu : Android.Runtime.IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void Clear();
        bool HasVisibleItems { get; }
        bool PerformIdentifierAction(int id, MenuPerformFlags flags);
    }

    [Flags]
    public enum MenuPerformFlags { None = 0 }

    /// <summary>A menu built from the head's menu XML; a performed item goes to <see cref="ItemClicked"/>.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();
        public Func<IMenuItem, bool> ItemClicked { get; set; }
        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
        public IMenuItem FindItem(int id) => _items.FirstOrDefault(x => x.ItemId == id);
        public IMenuItem Add(string title) => Add(0, 0, _items.Count, title);
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, order, title);
            _items.Add(item);
            return item;
        }
        public void Clear() => _items.Clear();
        public bool HasVisibleItems => _items.Any(x => x.IsVisible);
        public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
        {
            var item = FindItem(id);
            return item != null && item.IsEnabled && ((item as MenuItem)?.RunClick() == true || ItemClicked?.Invoke(item) == true);
        }
    }

    public interface IMenuItemOnMenuItemClickListener : Android.Runtime.IJavaObject { bool OnMenuItemClick(IMenuItem item); }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private readonly Menu _menu;
        internal MenuItem(Menu menu, int groupId, int itemId, int order, string title) { _menu = menu; GroupId = groupId; ItemId = itemId; Order = order; TitleFormatted = title; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public Drawable Icon { get; private set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = ResourceTable.DrawableOf(iconRes); return this; }
        private IMenuItemOnMenuItemClickListener _listener;
        internal bool RunClick() => _listener?.OnMenuItemClick(this) == true;
        public override string ToString() => TitleFormatted;
    }

    /// <summary>Fills a menu from res/menu/{name}.xml (items with id, title, icon, visible, enabled, checked).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;
        public MenuInflater(Context context) { _context = context; }
        public void Inflate(int menuRes, IMenu menu)
        {
            var doc = ResourceTable.LoadXml("menu", menuRes);
            // A missing resource is logged and skipped here, where Android throws
            // Resources.NotFoundException.
            if (doc?.Root == null) { Log.Error("MenuInflater", "menu not found: " + ResourceTable.NameOf(menuRes)); return; }
            // Descendants also reaches items inside nested menu elements, so a submenu's items are
            // added flat to this menu and not as a submenu. The group id is always 0, and the
            // order is the running count, since orderInCategory is not read.
            foreach (var item in doc.Root.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var attrs = new LayoutAttributeSet(item);
                var id = ResourceTable.ParseReference(attrs.GetAttributeValue(null, "id") ?? string.Empty) ?? 0;
                var title = ResourceTable.ResolveString(attrs.GetAttributeValue(null, "title"));
                var mi = menu.Add(0, id, menu.Size(), title);
                if (attrs.GetAttributeValue(null, "visible") == "false") mi.SetVisible(false);
                if (attrs.GetAttributeValue(null, "enabled") == "false") mi.SetEnabled(false);
                if (attrs.GetAttributeValue(null, "checked") == "true") mi.SetChecked(true);
                if (ResourceTable.ParseReference(attrs.GetAttributeValue(null, "icon") ?? string.Empty) is int icon) mi.SetIcon(icon);
            }
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEventActions Action { get; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float[] _xs, _ys;
        private MotionEvent(MotionEventActions action, float[] xs, float[] ys, int actionIndex)
        {
            _xs = xs; _ys = ys; ActionIndex = actionIndex;
            Action = actionIndex > 0 && (action == MotionEventActions.PointerDown || action == MotionEventActions.PointerUp)
                ? (MotionEventActions)((int)action | (actionIndex << 8)) : action;
            // Both times are the uptime at construction. Obtain therefore ignores its downTime and
            // eventTime arguments, and Obtain(other) does not copy the other event's times, unlike
            // Android.
            EventTime = DownTime = SystemClock.UptimeMillis();
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent(action, new[] { x }, new[] { y }, 0);
        public static MotionEvent Obtain(MotionEvent other) => new MotionEvent(other.ActionMasked, other._xs, other._ys, other.ActionIndex);

        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => (MotionEventActions)((int)Action & 0xff);
        public int ActionIndex { get; }
        public int PointerCount => _xs.Length;
        public long DownTime { get; }
        public long EventTime { get; }
        /// <summary>
        /// The offsets are never assigned, so RawX and RawY equal the local coordinates here and
        /// not screen coordinates.
        /// </summary>
        public float RawX => _xs[0] + OffsetXValue;
        public float RawY => _ys[0] + OffsetYValue;
        public float X => _xs[0];
        private float OffsetXValue, OffsetYValue;
        public float GetX() => _xs[0];
        public float GetY() => _ys[0];
        /// <summary>
        /// An out-of-range pointer index is clamped to the first or last pointer, where Android
        /// throws IllegalArgumentException.
        /// </summary>
        public float GetX(int pointerIndex) => _xs[Math.Clamp(pointerIndex, 0, _xs.Length - 1)];
        public float GetY(int pointerIndex) => _ys[Math.Clamp(pointerIndex, 0, _ys.Length - 1)];
    }

    /// <summary>
    /// Counts milliseconds from this class's first use, not from boot as Android.OS.SystemClock
    /// does.
    /// </summary>
    public static class SystemClock
    {
        private static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
        public static long UptimeMillis() => Clock.ElapsedMilliseconds;
    }

    /// <summary>Gestures from motion events: down, single tap on up, scroll on move.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        private readonly IOnGestureListener _listener;
        private IOnDoubleTapListener _doubleTap;
        private MotionEvent _down;
        private long _lastTap = -1000;

        public GestureDetector(Context context, IOnGestureListener listener) { _listener = listener; _doubleTap = listener as IOnDoubleTapListener; }

        public bool OnTouchEvent(MotionEvent e)
        {
            // Only down, move and up are handled. Long press, show press, fling and double-tap
            // events are never raised, and cancel returns false without clearing state.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    var handled = _listener.OnDown(e);
                    // A second down within 300 ms of the last up counts as a double tap, whatever
                    // the distance between the taps.
                    if (_down != null && e.EventTime - _lastTap < 300 && _doubleTap != null) handled |= _doubleTap.OnDoubleTap(e);
                    _down = MotionEvent.Obtain(e);
                    return handled;
                case MotionEventActions.Move:
                    // Distances are measured from the stored down event, so they grow over the
                    // whole drag. Android reports the distance since the previous scroll.
                    return _down != null && _listener.OnScroll(_down, e, _down.GetX() - e.GetX(), _down.GetY() - e.GetY());
                case MotionEventActions.Up:
                    var tap = _listener.OnSingleTapUp(e);
                    // Confirmed at every up, even the first tap of a double tap, where Android
                    // waits for the double-tap timeout to pass.
                    _doubleTap?.OnSingleTapConfirmed(e);
                    _lastTap = e.EventTime;
                    return tap;
            }
            return false;
        }

        public interface IOnGestureListener : Android.Runtime.IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener : Android.Runtime.IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    /// <summary>Pinch detection from two-pointer events: the span ratio between moves.</summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        private readonly IOnScaleGestureListener _listener;
        private float _previousSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { _listener = listener; }

        public float ScaleFactor { get; private set; } = 1f;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }
        public float CurrentSpan { get; private set; }
        public bool IsInProgress { get; private set; }

        public bool OnTouchEvent(MotionEvent e)
        {
            if (e.PointerCount < 2)
            {
                if (IsInProgress && (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel)) { IsInProgress = false; _listener.OnScaleEnd(this); }
                return true;
            }
            FocusX = (e.GetX(0) + e.GetX(1)) / 2; FocusY = (e.GetY(0) + e.GetY(1)) / 2;
            var dx = e.GetX(0) - e.GetX(1); var dy = e.GetY(0) - e.GetY(1);
            CurrentSpan = (float)Math.Sqrt(dx * dx + dy * dy);
            switch (e.ActionMasked)
            {
                case MotionEventActions.PointerDown:
                    _previousSpan = CurrentSpan; ScaleFactor = 1f;
                    IsInProgress = _listener.OnScaleBegin(this);
                    break;
                case MotionEventActions.Move:
                    if (!IsInProgress) { _previousSpan = CurrentSpan; IsInProgress = _listener.OnScaleBegin(this); break; }
                    ScaleFactor = _previousSpan > 0 ? CurrentSpan / _previousSpan : 1f;
                    if (_listener.OnScale(this)) _previousSpan = CurrentSpan;
                    break;
                case MotionEventActions.PointerUp: case MotionEventActions.Up: case MotionEventActions.Cancel:
                    if (IsInProgress) { IsInProgress = false; _listener.OnScaleEnd(this); }
                    break;
            }
            return true;
        }

        public interface IOnScaleGestureListener : Android.Runtime.IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }

    /// <summary>System bar insets of the device screen (status bar 24dp, navigation bar 48dp).</summary>
    public class WindowInsets : Java.Lang.Object
    {
        internal static int StatusBarPx => (int)(24 * Android.App.Application.Context.Resources.DisplayMetrics.Density);
        internal static int NavigationBarPx => (int)(48 * Android.App.Application.Context.Resources.DisplayMetrics.Density);
        public static WindowInsets Default => new WindowInsets();
        public static bool ImeVisible { get; set; }

        public Insets GetInsets(int typeMask) => InsetsFor(typeMask);
        /// <summary>
        /// The IME bit is dropped silently, where Android throws IllegalArgumentException for it.
        /// </summary>
        public Insets GetInsetsIgnoringVisibility(int typeMask) => InsetsFor(typeMask & ~Type.Ime());
        public bool IsVisible(int typeMask) => (typeMask & Type.Ime()) == 0 || ImeVisible;

        internal static Insets InsetsFor(int typeMask)
        {
            // The caption bar gets no inset, and the bars have fixed sizes whether shown or not.
            // Example: at density 2 the top is 48 px and the bottom 96 px. The bottom becomes 600
            // px when ImeVisible is set and Ime is in the mask.
            var top = (typeMask & Type.StatusBars()) != 0 ? StatusBarPx : 0;
            var bottom = (typeMask & Type.NavigationBars()) != 0 ? NavigationBarPx : 0;
            if ((typeMask & Type.Ime()) != 0 && ImeVisible) bottom = Math.Max(bottom, (int)(300 * Android.App.Application.Context.Resources.DisplayMetrics.Density));
            return Insets.Of(0, top, 0, bottom);
        }

        public static class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int CaptionBar() => 4;
            public static int Ime() => 8;
            public static int SystemBars() => StatusBars() | NavigationBars() | CaptionBar();
        }
    }

    /// <summary>Layout listeners: each one is called once after it is added and after every RequestLayout, when the device drains the queue.</summary>
    public class ViewTreeObserver : Java.Lang.Object
    {
        private static readonly List<WeakReference<ViewTreeObserver>> All = new List<WeakReference<ViewTreeObserver>>();
        private static bool _scheduled;
        private readonly List<IOnGlobalLayoutListener> _global = new List<IOnGlobalLayoutListener>();
        private readonly List<IOnPreDrawListener> _preDraw = new List<IOnPreDrawListener>();
        private readonly List<EventHandler> _globalEvents = new List<EventHandler>();

        internal ViewTreeObserver() { lock (All) All.Add(new WeakReference<ViewTreeObserver>(this)); }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { lock (_global) _global.Add(listener); Schedule(); }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { lock (_global) _global.Remove(listener); }

        internal static void Schedule()
        {
            lock (All) { if (_scheduled) return; _scheduled = true; }
            Looper.Enqueue(DispatchAll, 0, typeof(ViewTreeObserver));
        }

        /// <summary>Calls every global-layout and pre-draw listener (a layout pass).</summary>
        public static void DispatchAll()
        {
            List<ViewTreeObserver> observers;
            lock (All)
            {
                _scheduled = false;
                All.RemoveAll(w => !w.TryGetTarget(out _));
                observers = All.Select(w => w.TryGetTarget(out var o) ? o : null).Where(o => o != null).ToList();
            }
            foreach (var o in observers) o.DispatchOnGlobalLayout();
        }

        public void DispatchOnGlobalLayout()
        {
            List<IOnGlobalLayoutListener> listeners; List<EventHandler> events; List<IOnPreDrawListener> pre;
            lock (_global) { listeners = _global.ToList(); events = _globalEvents.ToList(); }
            lock (_preDraw) pre = _preDraw.ToList();
            foreach (var l in listeners) l.OnGlobalLayout();
            foreach (var e in events) e(this, EventArgs.Empty);
            // Pre-draw listeners run in the same pass and their return value is ignored, so
            // returning false cancels nothing.
            foreach (var p in pre) p.OnPreDraw();
        }

        public interface IOnGlobalLayoutListener : Android.Runtime.IJavaObject { void OnGlobalLayout(); }
        public interface IOnPreDrawListener : Android.Runtime.IJavaObject { bool OnPreDraw(); }
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
        WindowMetrics CurrentWindowMetrics { get; }
    }

    public class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay => new Display();
        public WindowMetrics CurrentWindowMetrics => new WindowMetrics();
    }

    public class Display : Java.Lang.Object
    {
        private static DisplayMetrics M => Android.App.Application.Context.Resources.DisplayMetrics;
        public void GetMetrics(DisplayMetrics outMetrics) => outMetrics.SetTo(M);
    }

    public class WindowMetrics : Java.Lang.Object
    {
        private static DisplayMetrics M => Android.App.Application.Context.Resources.DisplayMetrics;
        public Rect Bounds => new Rect(0, 0, M.WidthPixels, M.HeightPixels);
        public WindowInsets WindowInsets => new WindowInsets();
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public GravityFlags Gravity { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public float Alpha { get; set; } = 1f;
        public int X { get; set; }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }
        public int ThemeResId { get; private set; }
    }

    /// <summary>An activity's or dialog's window: a decor view holding the content frame.</summary>
    public class Window : Java.Lang.Object
    {
        private readonly DecorViewImpl _decor;
        private readonly FrameContent _content;

        public Window(Context context)
        {
            Context = context;
            _decor = new DecorViewImpl(context, this);
            _content = new FrameContent(context) { Id = Android.Resource.Id.Content };
            _decor.AddView(_content);
        }

        public Context Context { get; }
        public View DecorView => _decor;
        internal ViewGroup ContentParent => _content;
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public Color StatusBarColor { get; set; }
        public Drawable BackgroundDrawable { get; private set; }
        public IWindowManager WindowManager => (IWindowManager)Context.GetSystemService(Context.WindowService);

        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawable = ResourceTable.DrawableOf(resId);

        public interface ICallback { }

        private sealed class DecorViewImpl : ViewGroup
        {
            public DecorViewImpl(Context context, Window window) : base(context) { OwnerWindow = window; }
            public Window OwnerWindow { get; }
        }

        private sealed class FrameContent : ViewGroup
        {
            public FrameContent(Context context) : base(context) { }
        }
    }

    /// <summary>The attributes of one layout XML element; names are matched without their prefix.</summary>
    public class LayoutAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly List<(string ns, string name, string value)> _attrs;

        public LayoutAttributeSet(System.Xml.Linq.XElement element)
        {
            ElementName = element.Name.LocalName;
            _attrs = element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value)).ToList();
        }

        public LayoutAttributeSet(IEnumerable<(string ns, string name, string value)> attrs, string elementName = null)
        {
            ElementName = elementName;
            _attrs = attrs.ToList();
        }

        /// <summary>The XML element's name (the view's class as written).</summary>
        public string ElementName { get; }

        /// <summary>The value of an attribute; a null namespace matches any (android: first).</summary>
        public string GetAttributeValue(string namespaceUri, string name)
        {
            if (namespaceUri != null) return _attrs.FirstOrDefault(a => a.ns == namespaceUri && a.name == name).value;
            var android = _attrs.FirstOrDefault(a => a.ns == AndroidNs && a.name == name).value;
            return android ?? _attrs.FirstOrDefault(a => a.name == name && a.ns != "http://schemas.android.com/tools").value;
        }

        /// <summary>A copy with some attributes replaced (used for &lt;include&gt;).</summary>
        internal LayoutAttributeSet With(IEnumerable<(string ns, string name, string value)> overrides)
        {
            var list = _attrs.ToList();
            foreach (var o in overrides) { list.RemoveAll(a => a.name == o.name && a.ns == o.ns); list.Add(o); }
            return new LayoutAttributeSet(list, ElementName);
        }

        internal IEnumerable<(string ns, string name, string value)> All => _attrs;
    }
}
