// Stand-in for the AndroidX support views and helpers the Android head calls: Core (ContextCompat,
// ResourcesCompat, FileProvider, NotificationCompat, TaskStackBuilder, ViewCompat,
// WindowInsetsCompat, NestedScrollView), AppCompat widgets (Toolbar with its menu), ConstraintLayout
// (layout params, ConstraintSet, Flow, Group, Guideline, MotionLayout), CoordinatorLayout,
// CardView, SwipeRefreshLayout, ViewPager2, Transitions and Interpolator. Views keep their state;
// transitions and interpolators do nothing visible.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id, null).ToArgb();
    }

    /// <summary>Content uris for the app's files: content://{authority}{absolute path}.</summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse("content://" + authority + file.AbsolutePath);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// Builds the typeface from the resource's name, bold when that name contains "bold",
        /// rather than loading the font resource as AndroidX does.
        /// </summary>
        public static Typeface GetFont(Context context, int id) => Typeface.ForFont(ResourceTable.NameOf(id), (ResourceTable.NameOf(id) ?? string.Empty).Contains("bold") || (ResourceTable.NameOf(id) ?? string.Empty).Contains("semibold") ? TypefaceStyle.Bold : TypefaceStyle.Normal);
    }
}

namespace AndroidX.Core.Content.Res
{
    public static class TypedArrayUtils { }
}

namespace AndroidX.Core.Graphics
{
    public sealed class Insets : Java.Lang.Object
    {
        private Insets(int l, int t, int r, int b) { Left = l; Top = t; Right = r; Bottom = b; }
        public static Insets Of(int left, int top, int right, int bottom) => new Insets(left, top, right, bottom);
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object { internal abstract void Apply(Notification n); }

        public class BigTextStyle : Style
        {
            private string _text;
            public BigTextStyle BigText(string text) { _text = text; return this; }
            internal override void Apply(Notification n) => n.BigText = _text;
        }

        /// <summary>Builds the notification the device lists (title, text, big text, tap intent).</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();
            private Style _style;
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            /// <summary>
            /// The small icon, priority, defaults, show-when flag and color are ignored here and
            /// never reach the Notification; the real builder stores each of them.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetPriority(int priority) => this;
            public Builder SetStyle(Style style) { _style = style; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetDefaults(int defaults) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetColor(int argb) => this;
            public Notification Build() { _style?.Apply(_n); return _n; }
        }
    }

    /// <summary>A back stack of intents; its pending intent starts them in order.</summary>
    public class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly List<Intent> _intents = new List<Intent>();
        private TaskStackBuilder(Context context) { _context = context; }
        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);
        public TaskStackBuilder AddNextIntentWithParentStack(Intent intent)
        {
            var type = DeviceScreen.ResolveActivity(intent);
            // Only the direct parent named on the ActivityAttribute is added. AndroidX walks the
            // whole chain of parents, so a grandparent activity would be missing from this stack.
            var parent = type == null ? null : ((ActivityAttribute)Attribute.GetCustomAttribute(type, typeof(ActivityAttribute), false))?.ParentActivity;
            if (parent != null) _intents.Add(new Intent(_context, parent));
            _intents.Add(intent);
            return this;
        }
        public PendingIntent GetPendingIntent(int requestCode, int flags) => PendingIntent.GetActivities(_context, requestCode, _intents.ToArray(), (PendingIntentFlags)flags);
    }
}

namespace AndroidX.Core.View
{
    public interface IOnApplyWindowInsetsListener : Android.Runtime.IJavaObject
    {
        WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets);
    }

    /// <summary>System bar insets of the device screen (see Android.Views.WindowInsets).</summary>
    public class WindowInsetsCompat : Java.Lang.Object
    {
        public WindowInsetsCompat() { }
        /// <summary>
        /// The given insets are dropped. GetInsets and IsVisible below read a fresh WindowInsets
        /// each time rather than the wrapped values, unlike AndroidX, where the compat object wraps
        /// the insets it was given.
        /// </summary>
        public static WindowInsetsCompat ToWindowInsetsCompat(WindowInsets insets) => new WindowInsetsCompat();
        public WindowInsets ToWindowInsets() => new WindowInsets();
        public AndroidX.Core.Graphics.Insets GetInsets(int typeMask) { var i = new WindowInsets().GetInsets(typeMask); return AndroidX.Core.Graphics.Insets.Of(i.Left, i.Top, i.Right, i.Bottom); }
        public bool IsVisible(int typeMask) => new WindowInsets().IsVisible(typeMask);
        public static class Type
        {
            public static int Ime() => WindowInsets.Type.Ime();
            public static int SystemBars() => WindowInsets.Type.SystemBars();
        }
    }

    public static class ViewCompat
    {
        private sealed class Bridge : Java.Lang.Object, Android.Views.View.IOnApplyWindowInsetsListener
        {
            private readonly IOnApplyWindowInsetsListener _l;
            public Bridge(IOnApplyWindowInsetsListener l) { _l = l; }
            public WindowInsets OnApplyWindowInsets(Android.Views.View v, WindowInsets insets) => _l.OnApplyWindowInsets(v, WindowInsetsCompat.ToWindowInsetsCompat(insets))?.ToWindowInsets() ?? insets;
        }

        /// <summary>The listener gets the insets once the device drains the queue (and on RequestApplyInsets).</summary>
        public static void SetOnApplyWindowInsetsListener(Android.Views.View v, IOnApplyWindowInsetsListener listener) => v.SetOnApplyWindowInsetsListener(listener == null ? null : new Bridge(listener));
        /// <summary>
        /// Returns the insets that were passed in, whatever the view's own handler returned.
        /// AndroidX returns the view's result.
        /// </summary>
        public static WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets) { v.OnApplyWindowInsets(insets.ToWindowInsets()); return insets; }
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        private IOnScrollChangeListener _listener;
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// defStyleAttr is not passed on to the base class, unlike AndroidX.
        /// </summary>
        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        public override int ScrollY
        {
            get => base.ScrollY;
            set
            {
                var old = base.ScrollY;
                base.ScrollY = value;
                if (old == value) return;
                _listener?.OnScrollChange(this, ScrollX, value, ScrollX, old);
                ScrollChange?.Invoke(this, new ScrollChangeEventArgs(this, ScrollX, value, ScrollX, old));
            }
        }
        public override bool CanScrollVertically(int direction) => direction < 0 ? ScrollY > 0 : (GetChildAt(0)?.Height ?? 0) > Height + ScrollY;

        public interface IOnScrollChangeListener : Android.Runtime.IJavaObject
        {
            void OnScrollChange(NestedScrollView v, int scrollX, int scrollY, int oldScrollX, int oldScrollY);
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(NestedScrollView v, int x, int y, int ox, int oy) { V = v; ScrollX = x; ScrollY = y; OldScrollX = ox; OldScrollY = oy; }
            public NestedScrollView V { get; }
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    /// <summary>A toolbar: title, navigation icon and its click, and a menu whose item clicks go to the listener.</summary>
    public class Toolbar : ViewGroup
    {
        private Android.Views.View.IOnClickListener _navigationListener;
        private IOnMenuItemClickListener _menuListener;
        private Menu _menu;

        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(null, "title") is string t) Title = ResourceTable.ResolveString(t);
            if (attrs?.GetAttributeValue(null, "subtitle") is string st) Subtitle = ResourceTable.ResolveString(st);
            if (attrs?.GetAttributeValue(null, "navigationIcon") is string ni) NavigationIcon = ResourceTable.DrawableFrom(ni);
            if (attrs?.GetAttributeValue(null, "menu") is string m && ResourceTable.ParseReference(m) is int mid) InflateMenu(mid);
        }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public Drawable NavigationIcon { get; set; }
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public IMenu Menu => _menu ??= new Menu { ItemClicked = OnMenuItem };
        public void SetNavigationIcon(int resId) => NavigationIcon = resId == 0 ? null : ResourceTable.DrawableOf(resId);
        public void SetNavigationOnClickListener(Android.Views.View.IOnClickListener listener) => _navigationListener = listener;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _menuListener = listener;
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, Menu);

        /// <summary>The device taps the navigation icon.</summary>
        public bool PerformNavigationClick()
        {
            var handled = false;
            if (_navigationListener != null) { _navigationListener.OnClick(this); handled = true; }
            if (NavigationClick != null) { NavigationClick(this, new NavigationClickEventArgs()); handled = true; }
            return handled;
        }

        /// <summary>The device taps a menu item by id.</summary>
        public bool PerformMenuItemClick(int itemId) => Menu.PerformIdentifierAction(itemId, MenuPerformFlags.None);

        private bool OnMenuItem(IMenuItem item)
        {
            var handled = _menuListener?.OnMenuItemClick(item) == true;
            if (MenuItemClick != null) { var args = new MenuItemClickEventArgs(item); MenuItemClick(this, args); handled |= args.Handled; }
            if (!handled && Context is Android.App.Activity a) handled = a.HostOptionsItemSelected(item);
            return handled;
        }

        public interface IOnMenuItemClickListener : Android.Runtime.IJavaObject { bool OnMenuItemClick(IMenuItem item); }
        public class NavigationClickEventArgs : EventArgs { }
        public class MenuItemClickEventArgs : EventArgs { public MenuItemClickEventArgs(IMenuItem item) { Item = item; Handled = true; } public IMenuItem Item { get; } public bool Handled { get; set; } }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(null, "cardBackgroundColor") is string bg)
                CardBackgroundColor = ResourceTable.ParseReference(bg) is int id ? Resources.GetColorStateList(id, null) : ResourceTable.ParseColor(bg) is int c ? ColorStateList.ValueOf(c) : null;
            if (attrs?.GetAttributeValue(null, "cardCornerRadius") is string r) Radius = ResourceTable.ParseDimension(r) ?? 0;
            if (attrs?.GetAttributeValue(null, "cardElevation") is string e) CardElevation = ResourceTable.ParseDimension(e) ?? 0;
        }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ColorStateList CardBackgroundColor { get; set; } = ColorStateList.ValueOf(unchecked((int)0xFFFFFFFF));
        public float CardElevation { get; set; }
        public float Radius { get; set; }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        public int MinHeight { get => MinimumHeight; set => MinimumHeight = value; }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public const int Parent = 0, Unset = -1;

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams c)
                {
                    LeftToLeft = c.LeftToLeft; LeftToRight = c.LeftToRight; RightToLeft = c.RightToLeft; RightToRight = c.RightToRight;
                    TopToTop = c.TopToTop; TopToBottom = c.TopToBottom; BottomToTop = c.BottomToTop; BottomToBottom = c.BottomToBottom;
                    StartToStart = c.StartToStart; StartToEnd = c.StartToEnd; EndToStart = c.EndToStart; EndToEnd = c.EndToEnd;
                    HorizontalBias = c.HorizontalBias; VerticalBias = c.VerticalBias; DimensionRatio = c.DimensionRatio;
                    MatchConstraintMaxHeight = c.MatchConstraintMaxHeight; MatchConstraintMaxWidth = c.MatchConstraintMaxWidth;
                    GuidePercent = c.GuidePercent; GuideBegin = c.GuideBegin; GuideEnd = c.GuideEnd;
                }
            }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                int Ref(string n) { var v = attrs?.GetAttributeValue(null, n); return v == null ? Unset : v == "parent" ? Parent : ResourceTable.ParseReference(v) ?? Unset; }
                float F(string n, float d) { var v = attrs?.GetAttributeValue(null, n); return v != null && float.TryParse(ResourceTable.ResolveString(v), NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : d; }
                LeftToLeft = Ref("layout_constraintLeft_toLeftOf"); LeftToRight = Ref("layout_constraintLeft_toRightOf");
                RightToLeft = Ref("layout_constraintRight_toLeftOf"); RightToRight = Ref("layout_constraintRight_toRightOf");
                TopToTop = Ref("layout_constraintTop_toTopOf"); TopToBottom = Ref("layout_constraintTop_toBottomOf");
                BottomToTop = Ref("layout_constraintBottom_toTopOf"); BottomToBottom = Ref("layout_constraintBottom_toBottomOf");
                StartToStart = Ref("layout_constraintStart_toStartOf"); StartToEnd = Ref("layout_constraintStart_toEndOf");
                EndToStart = Ref("layout_constraintEnd_toStartOf"); EndToEnd = Ref("layout_constraintEnd_toEndOf");
                HorizontalBias = F("layout_constraintHorizontal_bias", 0.5f); VerticalBias = F("layout_constraintVertical_bias", 0.5f);
                GuidePercent = F("layout_constraintGuide_percent", -1f);
                DimensionRatio = attrs?.GetAttributeValue(null, "layout_constraintDimensionRatio");
                if (attrs?.GetAttributeValue(null, "layout_constraintHeight_max") is string mh) MatchConstraintMaxHeight = (int)(ResourceTable.ParseDimension(mh) ?? 0);
                if (attrs?.GetAttributeValue(null, "layout_constraintWidth_max") is string mw) MatchConstraintMaxWidth = (int)(ResourceTable.ParseDimension(mw) ?? 0);
            }

            public int LeftToLeft { get; set; } = Unset;
            public int LeftToRight { get; set; } = Unset;
            public int RightToLeft { get; set; } = Unset;
            public int RightToRight { get; set; } = Unset;
            public int TopToTop { get; set; } = Unset;
            public int TopToBottom { get; set; } = Unset;
            public int BottomToTop { get; set; } = Unset;
            public int BottomToBottom { get; set; } = Unset;
            public int StartToStart { get; set; } = Unset;
            public int StartToEnd { get; set; } = Unset;
            public int EndToStart { get; set; } = Unset;
            public int EndToEnd { get; set; } = Unset;
            public float HorizontalBias { get; set; } = 0.5f;
            public float VerticalBias { get; set; } = 0.5f;
            public string DimensionRatio { get; set; }
            public int MatchConstraintMaxHeight { get; set; }
            public int MatchConstraintMaxWidth { get; set; }
            public float GuidePercent { get; set; } = -1f;
            public int GuideBegin { get; set; } = Unset;
            public int GuideEnd { get; set; } = Unset;
        }
    }

    /// <summary>Constraints kept per view id; ApplyTo writes them into the views' layout params.</summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public const int Left = 1, Right = 2, Top = 3, Bottom = 4, Start = 6, End = 7, Unset = -1;
        private readonly Dictionary<int, ConstraintLayout.LayoutParams> _params = new Dictionary<int, ConstraintLayout.LayoutParams>();
        private readonly Dictionary<int, ViewStates> _visibility = new Dictionary<int, ViewStates>();

        private ConstraintLayout.LayoutParams P(int id) => _params.TryGetValue(id, out var p) ? p : _params[id] = new ConstraintLayout.LayoutParams(ConstraintLayout.LayoutParams.WrapContent, ConstraintLayout.LayoutParams.WrapContent);

        public void Clone(ConstraintLayout layout)
        {
            _params.Clear();
            for (var i = 0; i < layout.ChildCount; i++)
            {
                var v = layout.GetChildAt(i);
                // Children without an id are skipped. The real ConstraintSet.Clone throws a
                // RuntimeException for them. Translation is not copied, and the visibility map is
                // not cleared, so entries from an earlier Clone stay.
                if (v.Id == Android.Views.View.NoId) continue;
                _params[v.Id] = v.LayoutParameters is ConstraintLayout.LayoutParams lp ? new ConstraintLayout.LayoutParams(lp) : new ConstraintLayout.LayoutParams(v.LayoutParameters);
                _visibility[v.Id] = v.Visibility;
            }
        }

        public void Connect(int startId, int startSide, int endId, int endSide) => Connect(startId, startSide, endId, endSide, 0);

        /// <summary>
        /// Any end side other than the same-named side is taken as its opposite, so Left-to-Top
        /// sets LeftToRight. AndroidX throws IllegalArgumentException for sides that cannot pair.
        /// </summary>
        public void Connect(int startId, int startSide, int endId, int endSide, int margin)
        {
            var p = P(startId);
            switch (startSide)
            {
                case Left: if (endSide == Left) p.LeftToLeft = endId; else p.LeftToRight = endId; p.LeftMargin = margin; break;
                case Right: if (endSide == Left) p.RightToLeft = endId; else p.RightToRight = endId; p.RightMargin = margin; break;
                case Top: if (endSide == Top) p.TopToTop = endId; else p.TopToBottom = endId; p.TopMargin = margin; break;
                case Bottom: if (endSide == Top) p.BottomToTop = endId; else p.BottomToBottom = endId; p.BottomMargin = margin; break;
                case Start: if (endSide == Start) p.StartToStart = endId; else p.StartToEnd = endId; p.MarginStart = margin; break;
                case End: if (endSide == Start) p.EndToStart = endId; else p.EndToEnd = endId; p.MarginEnd = margin; break;
            }
        }

        public void Clear(int viewId) => _params.Remove(viewId);
        public void Clear(int viewId, int anchor)
        {
            var p = P(viewId);
            switch (anchor)
            {
                case Left: p.LeftToLeft = p.LeftToRight = Unset; break;
                case Right: p.RightToLeft = p.RightToRight = Unset; break;
                case Top: p.TopToTop = p.TopToBottom = Unset; break;
                case Bottom: p.BottomToTop = p.BottomToBottom = Unset; break;
                case Start: p.StartToStart = p.StartToEnd = Unset; break;
                case End: p.EndToStart = p.EndToEnd = Unset; break;
            }
        }
        public void SetTranslationY(int viewId, float translationY) => _translationY[viewId] = translationY;
        private readonly Dictionary<int, float> _translationY = new Dictionary<int, float>();
        public void SetGuidelinePercent(int guidelineId, float ratio) => P(guidelineId).GuidePercent = ratio;

        public void ApplyTo(ConstraintLayout layout)
        {
            for (var i = 0; i < layout.ChildCount; i++)
            {
                var v = layout.GetChildAt(i);
                // Only the layout params are replaced; the real ApplyTo also throws for children
                // without ids and applies the set's other attributes.
                if (_params.TryGetValue(v.Id, out var p)) v.LayoutParameters = new ConstraintLayout.LayoutParams(p);
                if (_visibility.TryGetValue(v.Id, out var vis)) v.Visibility = vis;
                if (_translationY.TryGetValue(v.Id, out var ty)) v.TranslationY = ty;
            }
        }
    }

    /// <summary>A helper that refers to other views of its layout by id.</summary>
    public abstract class ConstraintHelper : Android.Views.View
    {
        private int[] _ids = new int[0];
        protected ConstraintHelper(Context context) : base(context) { }
        protected ConstraintHelper(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var refs = attrs?.GetAttributeValue(null, "constraint_referenced_ids");
            if (!string.IsNullOrEmpty(refs))
                _ids = refs.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).Select(x => ResourceTable.IdFor("id", x)).ToArray();
        }
        public int[] GetReferencedIds() => (int[])_ids.Clone();
        public void SetReferencedIds(int[] ids) { _ids = (int[])(ids ?? new int[0]).Clone(); OnReferencedIdsChanged(); }
        private protected virtual void OnReferencedIdsChanged() { }
        public override ViewStates Visibility
        {
            get => base.Visibility;
            // In this stub every helper, Flow included, pushes its visibility to the referenced
            // views at once. In ConstraintLayout only Group does this, and it does so during
            // layout.
            set { base.Visibility = value; ApplyToReferenced(v => v.Visibility = value); }
        }
        private protected void ApplyToReferenced(Action<Android.Views.View> action)
        {
            if (!(Parent is ViewGroup group)) return;
            foreach (var id in _ids) { var v = group.FindViewById(id); if (v != null && v != this) action(v); }
        }
    }

    public class Guideline : Android.Views.View
    {
        public Guideline(Context context) : base(context) { }
        public Guideline(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Placeholder : Android.Views.View
    {
        public Placeholder(Context context) : base(context) { }
        public Placeholder(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.ConstraintLayout.Helper.Widget
{
    public class Flow : AndroidX.ConstraintLayout.Widget.ConstraintHelper
    {
        public Flow(Context context) : base(context) { }
        public Flow(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int MaxElementsWrap { get; private set; }
        public void SetMaxElementsWrap(int max) => MaxElementsWrap = max;
    }
}

namespace AndroidX.ConstraintLayout.Motion.Widget
{
    /// <summary>A motion layout: transitions jump to their end state at once and tell the listener.</summary>
    public class MotionLayout : AndroidX.ConstraintLayout.Widget.ConstraintLayout
    {
        public MotionLayout(Context context) : base(context) { }
        public MotionLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public MotionLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        /// <summary>
        /// Setting Progress only stores the value; no views move, whereas in AndroidX it positions
        /// the views between start and end states.
        /// </summary>
        public float Progress { get; set; }
        /// <summary>
        /// The id is ignored: the set is always a clone of the current children. MotionLayout
        /// returns the scene's set for that id instead.
        /// </summary>
        public AndroidX.ConstraintLayout.Widget.ConstraintSet GetConstraintSet(int id) { var s = new AndroidX.ConstraintLayout.Widget.ConstraintSet(); s.Clone(this); return s; }
        /// <summary>
        /// UpdateState and RebuildScene have empty bodies, so changed sets never reach the views.
        /// The real methods replace the state's set and rebuild the scene.
        /// </summary>
        public void UpdateState(int stateId, AndroidX.ConstraintLayout.Widget.ConstraintSet set) { }
        public void RebuildScene() { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { if (source is LayoutParams c) { Behavior = c.Behavior; AnchorId = c.AnchorId; Gravity = c.Gravity; } }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var behavior = attrs?.GetAttributeValue(null, "layout_behavior");
                // Only a name containing BottomSheetBehavior gives a behavior; any other
                // layout_behavior leaves Behavior null. CoordinatorLayout instead creates the
                // named class by reflection.
                if (behavior != null && ResourceTable.ResolveString(behavior).Contains("BottomSheetBehavior")) Behavior = new Google.Android.Material.BottomSheet.BottomSheetBehavior();
                if (attrs?.GetAttributeValue(null, "layout_anchor") is string a) AnchorId = ResourceTable.ParseReference(a) ?? Android.Views.View.NoId;
            }
            public Behavior Behavior { get; set; }
            public int AnchorId { get; set; } = Android.Views.View.NoId;
            public GravityFlags Gravity { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, IAttributeSet attrs) { }
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>Pull to refresh: the device's pull sets Refreshing and calls the listener and Refresh event.</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        private IOnRefreshListener _listener;
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler Refresh;
        public virtual bool Refreshing { get; set; }

        /// <summary>The user pulls the list down.</summary>
        public void PerformRefresh()
        {
            if (!Enabled || Refreshing) return;
            Refreshing = true;
            _listener?.OnRefresh();
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnRefreshListener : Android.Runtime.IJavaObject { void OnRefresh(); }
    }
}

namespace AndroidX.Transitions
{
    public abstract class Transition : Java.Lang.Object
    {
        /// <summary>
        /// The target is ignored and nothing is recorded, unlike AndroidX, which limits the
        /// transition to its targets.
        /// </summary>
        public Transition AddTarget(Android.Views.View target) => this;
        internal readonly List<ITransitionListener> Listeners = new List<ITransitionListener>();

        public interface ITransitionListener : Android.Runtime.IJavaObject
        {
            void OnTransitionStart(Transition transition);
            void OnTransitionEnd(Transition transition);
        }
    }

    public class ChangeBounds : Transition { }

    /// <summary>Transitions end at once: their listeners hear start and end.</summary>
    public static class TransitionManager
    {
        /// <summary>
        /// Does nothing. AndroidX animates the scene root's next changes with a default
        /// AutoTransition.
        /// </summary>
        public static void BeginDelayedTransition(ViewGroup sceneRoot) { }
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
            // A null transition means nothing happens here. AndroidX uses its default
            // AutoTransition in that case. The listeners are called at once, in the calling
            // thread, before the caller's layout changes are made. The real transition starts on
            // the next frame and ends after its animation.
            if (transition == null) return;
            foreach (var l in transition.Listeners.ToList()) l.OnTransitionStart(transition);
            foreach (var l in transition.Listeners.ToList()) l.OnTransitionEnd(transition);
        }
    }
}

namespace AndroidX.Interpolator.View.Animation
{
    public class FastOutLinearInInterpolator : Android.Views.Animations.BaseInterpolator { }
}

namespace AndroidX.ConstraintLayout.Widget
{
    /// <summary>Sides of a constraint, numbered as ConstraintSet's side constants.</summary>
    public enum ConstraintType { Top = 3, Bottom = 4 }
}
