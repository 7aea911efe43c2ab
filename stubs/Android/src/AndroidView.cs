// Stand-in for Mono.Android's Android.Views.View, ViewGroup (with its layout params) and
// LayoutInflater as the Android head calls them. A view keeps its properties and raises its
// events; PerformClick calls the click listener and the Click event. LayoutInflater builds a view
// tree from the head's layout XML (res/layout*/name.xml) found through ResourceTable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public partial class View : Java.Lang.Object, IViewParent
    {
        private ViewStates _visibility = ViewStates.Visible;
        private bool _enabled = true;
        private bool _selected;
        private bool _activated;
        private ViewGroup.LayoutParams _layoutParams;
        private ViewTreeObserver _observer;
        private IOnClickListener _clickListener;
        private IOnLongClickListener _longClickListener;
        private IOnTouchListener _touchListener;
        private IOnFocusChangeListener _focusListener;
        private IOnApplyWindowInsetsListener _insetsListener;
        private readonly List<IOnAttachStateChangeListener> _attachListeners = new List<IOnAttachStateChangeListener>();
        private readonly List<IOnLayoutChangeListener> _layoutListeners = new List<IOnLayoutChangeListener>();
        private Dictionary<int, Java.Lang.Object> _keyedTags;
        private int? _measuredWidth, _measuredHeight;
        private Rect _frame;
        private ViewPropertyAnimator _animator;
        private bool _attached;
        private bool _focused;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { if (attrs != null) ApplyViewAttributes(attrs); }
        /// <summary>
        /// The defStyleAttr and defStyleRes arguments of these two constructors are ignored, so no
        /// theme or style defaults are applied, unlike Android, where they name a style supplying
        /// default attribute values.
        /// </summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public Context Context { get; }
        public virtual Resources Resources => (Context ?? Android.App.Application.Context).Resources;

        #region properties
        public virtual int Id { get; set; } = NoId;
        public const int NoId = -1;
        public Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility
        {
            get => _visibility;
            set { if (_visibility == value) return; _visibility = value; OnVisibilityChanged(this, value); VisibilityChanged?.Invoke(this, EventArgs.Empty); }
        }
        public virtual bool Enabled { get => _enabled; set { _enabled = value; RefreshDrawableState(); } }
        public virtual bool Activated { get => _activated; set => _activated = value; }
        public virtual bool Clickable { get; set; }
        public virtual bool LongClickable { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual bool FocusableInTouchMode { get; set; }
        public virtual float Alpha { get; set; } = 1f;
        public virtual float TranslationX { get; set; }
        public virtual float TranslationY { get; set; }
        public virtual float TranslationZ { get; set; }
        public virtual float Elevation { get; set; }
        public float X { get => Left + TranslationX; set => TranslationX = value - Left; }
        public float GetX() => X;
        public float GetY() => Y;
        public float Y { get => Top + TranslationY; set => TranslationY = value - Top; }
        public float Z { get => Elevation + TranslationZ; set => TranslationZ = value - Elevation; }
        public virtual string ContentDescription { get; set; }
        public virtual Drawable Background { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public int MinimumHeight { get; set; }
        public int MinimumWidth { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public virtual int ScrollX { get; set; }
        public virtual int ScrollY { get; set; }
        public bool IsShown
        {
            get
            {
                // Android gives false when the ancestor chain is not attached to a window; this
                // loop checks only visibility, so a detached tree of visible views counts as
                // shown.
                for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }
        public bool IsAttachedToWindow => _attached;
        /// <summary>
        /// Android's Handler property is null while the view is detached; here every view has one
        /// from construction, and it posts to the main queue.
        /// </summary>
        public Handler Handler { get; } = new Handler();
        public Android.Views.Animations.Animation Animation { get; private set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int PaddingStart => PaddingLeft;

        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParams;
            set { _layoutParams = value; RequestLayout(); }
        }

        public IViewParent Parent { get; internal set; }
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }
        public ViewTreeObserver ViewTreeObserver => _observer ??= new ViewTreeObserver();
        #endregion

        #region sizes

        private int ScreenPx(bool horizontal)
        {
            var m = Resources.DisplayMetrics;
            return horizontal ? m.WidthPixels : m.HeightPixels;
        }

        /// <summary>A size without a layout pass: explicit px, the parent's inner size for match_parent, a small default for wrap_content.</summary>
        internal int SizeOf(bool horizontal, int depth = 0)
        {
            if (depth > 64) return 0;
            var lp = _layoutParams;
            var spec = lp == null ? ViewGroup.LayoutParams.MatchParent : horizontal ? lp.Width : lp.Height;
            if (spec > 0) return spec;
            var margins = lp is ViewGroup.MarginLayoutParams mlp ? (horizontal ? mlp.LeftMargin + mlp.RightMargin : mlp.TopMargin + mlp.BottomMargin) : 0;
            if (spec == ViewGroup.LayoutParams.MatchParent || spec == 0)
            {
                if (Parent is View p)
                {
                    var inner = p.SizeOf(horizontal, depth + 1) - (horizontal ? p.PaddingLeft + p.PaddingRight : p.PaddingTop + p.PaddingBottom) - margins;
                    return Math.Max(inner, 0);
                }
                return ScreenPx(horizontal);
            }
            var content = ContentSize(horizontal, depth);
            var min = horizontal ? MinimumWidth : MinimumHeight;
            return Math.Max(min, content + (horizontal ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom));
        }

        private protected virtual int ContentSize(bool horizontal, int depth)
        {
            var d = Resources.DisplayMetrics.Density;
            return (int)((horizontal ? 96 : 48) * d);
        }

        /// <summary>
        /// Before Layout sets a frame, Width and Height come from SizeOf's estimate rather than 0
        /// as on Android. For example, a wrap_content view at density 3 with no padding reports 288
        /// by 144.
        /// </summary>
        public int Width => _frame?.Width() ?? SizeOf(true);
        public int Height => _frame?.Height() ?? SizeOf(false);
        /// <summary>
        /// Before Measure, MeasuredWidth falls back to Width, where Android returns 0.
        /// </summary>
        public int MeasuredWidth => _measuredWidth ?? Width;
        public int MeasuredHeight => _measuredHeight ?? Height;
        public int Left => _frame?.Left ?? 0;
        public int Top => _frame?.Top ?? 0;
        public int Right => _frame?.Right ?? Width;
        public int Bottom => _frame?.Bottom ?? Height;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(SizeOf(true), widthMeasureSpec), GetDefaultSize(SizeOf(false), heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { _measuredWidth = measuredWidth; _measuredHeight = measuredHeight; }

        /// <summary>
        /// Android returns specSize for both AtMost and Exactly. Here AtMost takes the smaller
        /// value, so size 100 with an AtMost 200 spec gives 100 here but 200 on Android.
        /// </summary>
        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            var specSize = MeasureSpec.GetSize(measureSpec);
            return mode == MeasureSpecMode.Exactly ? specSize : mode == MeasureSpecMode.AtMost ? Math.Min(size, specSize) : size;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var old = _frame ?? new Rect(0, 0, Width, Height);
            _frame = new Rect(l, t, r, b);
            var changed = old.Left != l || old.Top != t || old.Right != r || old.Bottom != b;
            if (changed && (old.Width() != r - l || old.Height() != b - t)) OnSizeChanged(r - l, b - t, old.Width(), old.Height());
            OnLayout(changed, l, t, r, b);
            foreach (var ll in _layoutListeners.ToList()) ll.OnLayoutChange(this, l, t, r, b, old.Left, old.Top, old.Right, old.Bottom);
            LayoutChange?.Invoke(this, new LayoutChangeEventArgs(l, t, r, b, old.Left, old.Top, old.Right, old.Bottom));
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        public virtual void RequestLayout() => ViewTreeObserver.Schedule();
        /// <summary>
        /// Invalidate and PostInvalidate do nothing here, since nothing is drawn; Android schedules
        /// a redraw.
        /// </summary>
        public virtual void Invalidate() { }
        public void PostInvalidate() { }
        public void RefreshDrawableState() => DrawableStateChanged();
        protected virtual void DrawableStateChanged() { }

        public virtual void Draw(Canvas canvas) { OnDraw(canvas); DispatchDraw(canvas); }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }

        /// <summary>
        /// Android clips this rect by its ancestors. Here no clipping is done: the rect is the full
        /// bounds at the screen location, and the result is only IsShown.
        /// </summary>
        public bool GetGlobalVisibleRect(Rect r)
        {
            var loc = new int[2];
            GetLocationOnScreen(loc);
            r.Set(loc[0], loc[1], loc[0] + Width, loc[1] + Height);
            return IsShown;
        }
        public void GetDrawingRect(Rect outRect) => outRect.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);
        /// <summary>
        /// Android subtracts the parents' scroll offsets and adds the window position. Here only
        /// each ancestor's Left and Top plus its translation are summed.
        /// </summary>
        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View) { x += v.Left + (int)v.TranslationX; y += v.Top + (int)v.TranslationY; }
            location[0] = x; location[1] = y;
        }
        #endregion

        #region padding, tags, background
        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetTag(int key, Java.Lang.Object tag) => (_keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;
        public Java.Lang.Object GetTag(int key) => _keyedTags != null && _keyedTags.TryGetValue(key, out var t) ? t : null;
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetX(float x) => X = x;
        public void SetY(float y) => Y = y;
        public virtual bool CanScrollVertically(int direction) => false;
        #endregion

        #region ids
        private static int _nextGenerated = 1;
        /// <summary>A fresh id (kept below the resource id range, as Android does).</summary>
        public static int GenerateViewId() => System.Threading.Interlocked.Increment(ref _nextGenerated);

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
        internal virtual View FindTagTraversal(Java.Lang.Object tag) => Equals(Tag, tag) ? this : null;
        #endregion

        #region focus
        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);
        public bool RequestFocus(FocusSearchDirection direction)
        {
            // Android also requires Focusable and Enabled and honours the parents' descendant
            // focusability. Here any visible view takes focus, and the previously focused view in
            // the tree loses it.
            if (Visibility != ViewStates.Visible) return false;
            var root = RootView;
            var current = root.FindFocus();
            if (current == this) return true;
            current?.SetFocused(false);
            SetFocused(true);
            return true;
        }
        internal void SetFocused(bool focused)
        {
            if (_focused == focused) return;
            _focused = focused;
            OnFocusChanged(focused, FocusSearchDirection.Down, null);
            _focusListener?.OnFocusChange(this, focused);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }
        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect) { }
        public virtual View FindFocus() => _focused ? this : null;
        #endregion

        #region listeners and events
        /// <summary>As on Android, the Click event and SetOnClickListener share the one click listener: the later one wins.</summary>
        public event EventHandler Click
        {
            add { if (!(_clickListener is ClickListener c)) SetOnClickListener(c = new ClickListener()); c.Handler += value; }
            remove { if (_clickListener is ClickListener c) c.Handler -= value; }
        }
        private sealed class ClickListener : Java.Lang.Object, IOnClickListener { public EventHandler Handler; public void OnClick(View v) => Handler?.Invoke(v, EventArgs.Empty); }
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;
        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;
        /// <summary>Raised when Visibility changes (not an Android event; the device may watch it).</summary>
        public event EventHandler VisibilityChanged;

        public virtual void SetOnClickListener(IOnClickListener l) { _clickListener = l; if (l != null) Clickable = true; }
        public virtual void SetOnLongClickListener(IOnLongClickListener l) { _longClickListener = l; if (l != null) LongClickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;
        public void AddOnAttachStateChangeListener(IOnAttachStateChangeListener l) => _attachListeners.Add(l);

        public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener l)
        {
            _insetsListener = l;
            // The listener runs once, at the next main-queue drain, with an empty WindowInsets.
            // Android calls it each time insets are dispatched to the view.
            if (l != null) Handler.Post(() => _insetsListener?.OnApplyWindowInsets(this, new WindowInsets()));
        }
        public virtual WindowInsets OnApplyWindowInsets(WindowInsets insets) => insets;

        /// <summary>A tap: the click listener (which holds the Click event handlers) runs.</summary>
        public virtual bool PerformClick()
        {
            if (_clickListener == null) return false;
            _clickListener.OnClick(this);
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && Enabled && _touchListener.OnTouch(this, e)) return true;
            if (Touch != null && Enabled) { var args = new TouchEventArgs(true, e); Touch(this, args); if (args.Handled) return true; }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return Clickable || LongClickable;
            // Any Up event clicks an enabled clickable view, with no check for a prior Down or
            // that the pointer stayed inside. Long presses are never detected, so touches never
            // reach the long-click listener or the LongClick event.
            if (Clickable && e.ActionMasked == MotionEventActions.Up) { PerformClick(); return true; }
            return Clickable || LongClickable;
        }
        #endregion

        #region posting and animation
        public bool Post(Action action) => Handler.Post(action);
        public bool PostDelayed(Action action, long delayMillis) => Handler.PostDelayed(action, delayMillis);

        public ViewPropertyAnimator Animate() => _animator ??= new ViewPropertyAnimator(this);

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation?.RunOn(this);
            if (animation != null && animation.RepeatCount != Android.Views.Animations.Animation.Infinite && !animation.FillAfter) Animation = null;
        }
        public void ClearAnimation() { Animation?.Cancel(); Animation = null; }
        #endregion

        #region lifecycle hooks
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        protected virtual void OnFinishInflate() { }
        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }
        protected virtual void OnConfigurationChanged(Configuration newConfig) { }

        internal void FinishInflate() => OnFinishInflate();

        internal virtual void DispatchAttached()
        {
            if (_attached) return;
            _attached = true;
            OnAttachedToWindow();
            foreach (var l in _attachListeners.ToList()) l.OnViewAttachedToWindow(this);
            ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
        }

        internal virtual void DispatchDetached()
        {
            if (!_attached) return;
            _attached = false;
            OnDetachedFromWindow();
            foreach (var l in _attachListeners.ToList()) l.OnViewDetachedFromWindow(this);
            ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
        }

        public virtual void DispatchConfigurationChanged(Configuration newConfig) => OnConfigurationChanged(newConfig);
        #endregion

        /// <summary>Reads the common view attributes of a layout element.</summary>
        private void ApplyViewAttributes(IAttributeSet a)
        {
            string V(string name) => a.GetAttributeValue(LayoutAttributeSet.AndroidNs, name);
            if (V("id") is string id && ResourceTable.ParseReference(id) is int rid) Id = rid;
            if (V("tag") is string tag) Tag = ResourceTable.ResolveString(tag);
            switch (V("visibility")) { case "gone": _visibility = ViewStates.Gone; break; case "invisible": _visibility = ViewStates.Invisible; break; }
            if (V("enabled") == "false") _enabled = false;
            if (V("clickable") is string cl) Clickable = cl == "true";
            if (V("focusable") is string fo) Focusable = fo == "true";
            if (V("selected") == "true") _selected = true;
            if (V("alpha") is string al && float.TryParse(ResourceTable.ResolveString(al), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var alpha)) Alpha = alpha;
            if (V("contentDescription") is string cd) ContentDescription = ResourceTable.ResolveString(cd);
            if (V("background") is string bg) Background = ResourceTable.DrawableFrom(bg);
            if (V("minHeight") is string mh) MinimumHeight = (int)(ResourceTable.ParseDimension(mh) ?? 0);
            if (V("minWidth") is string mw) MinimumWidth = (int)(ResourceTable.ParseDimension(mw) ?? 0);
            if (V("elevation") is string el) Elevation = ResourceTable.ParseDimension(el) ?? 0;
            int P(string name, int def) => V(name) is string s ? (int)(ResourceTable.ParseDimension(s) ?? def) : def;
            var all = P("padding", 0);
            var h = P("paddingHorizontal", all); var v = P("paddingVertical", all);
            SetPadding(P("paddingStart", P("paddingLeft", h)), P("paddingTop", v), P("paddingEnd", P("paddingRight", h)), P("paddingBottom", v));
        }

        public override string ToString() => GetType().Name + (Id != NoId && ResourceTable.NameOf(Id) is string n ? "#" + n : string.Empty);

        #region nested types
        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000));
        }

        public interface IOnClickListener : Android.Runtime.IJavaObject { void OnClick(View v); }
        public interface IOnLongClickListener : Android.Runtime.IJavaObject { bool OnLongClick(View v); }
        public interface IOnTouchListener : Android.Runtime.IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public interface IOnFocusChangeListener : Android.Runtime.IJavaObject { void OnFocusChange(View v, bool hasFocus); }
        public interface IOnApplyWindowInsetsListener : Android.Runtime.IJavaObject { WindowInsets OnApplyWindowInsets(View v, WindowInsets insets); }
        public interface IOnAttachStateChangeListener : Android.Runtime.IJavaObject
        {
            void OnViewAttachedToWindow(View attachedView);
            void OnViewDetachedFromWindow(View detachedView);
        }
        public interface IOnLayoutChangeListener : Android.Runtime.IJavaObject
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }

        public class LongClickEventArgs : EventArgs { public bool Handled { get; set; } }
        public class TouchEventArgs : EventArgs { public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; } public bool Handled { get; set; } public MotionEvent Event { get; } }
        public class FocusChangeEventArgs : EventArgs { public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; } public bool HasFocus { get; } }
        public class ViewAttachedToWindowEventArgs : EventArgs { public ViewAttachedToWindowEventArgs(View v) { AttachedView = v; } public View AttachedView { get; } }
        public class ViewDetachedFromWindowEventArgs : EventArgs { public ViewDetachedFromWindowEventArgs(View v) { DetachedView = v; } public View DetachedView { get; } }
        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int l, int t, int r, int b, int ol, int ot, int or, int ob) { Left = l; Top = t; Right = r; Bottom = b; OldLeft = ol; OldTop = ot; OldRight = or; OldBottom = ob; }
            public int Left { get; } public int Top { get; } public int Right { get; } public int Bottom { get; }
            public int OldLeft { get; } public int OldTop { get; } public int OldRight { get; } public int OldBottom { get; }
        }
        #endregion
    }

    /// <summary>A view holding child views; FindViewById searches the whole subtree.</summary>
    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { ReadGroupAttributes(attrs); }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        private void ReadGroupAttributes(IAttributeSet attrs)
        {
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "clipToPadding") == "false") ClipToPadding = false;
            if (attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "clipChildren") == "false") ClipChildren = false;
        }
        public int ChildCount => _children.Count;
        public bool ClipToPadding { get; set; } = true;
        public bool ClipChildren { get; set; } = true;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child?.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child == null) return;
            // Android throws IllegalStateException when the child already has a parent. Here the
            // child is moved from its old parent, or moved to the new index if it already belongs
            // to this group.
            if (child.Parent is ViewGroup old && old != this) old.RemoveView(child);
            if (_children.Contains(child)) _children.Remove(child);
            if (@params != null && !CheckLayoutParams(@params)) @params = GenerateLayoutParams(@params);
            child.LayoutParametersInternal = @params;
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
            if (IsAttachedToWindow) child.DispatchAttached();
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            if (view == null || !_children.Remove(view)) return;
            view.Parent = null;
            OnViewRemoved(view);
            if (view.IsAttachedToWindow) view.DispatchDetached();
            RequestLayout();
        }
        public virtual void RemoveAllViews() { foreach (var c in _children.ToList()) RemoveView(c); }

        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }

        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;
        /// <summary>
        /// Android's base ViewGroup generates plain LayoutParams, both by default and from
        /// attributes. Here both give MarginLayoutParams, so margins set in XML are kept for any
        /// group.
        /// </summary>
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p is MarginLayoutParams m ? new MarginLayoutParams(m) : new MarginLayoutParams(p);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in _children.ToList()) { var v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }

        internal override View FindTagTraversal(Java.Lang.Object tag)
        {
            if (Equals(Tag, tag)) return this;
            foreach (var c in _children.ToList()) { var v = c.FindTagTraversal(tag); if (v != null) return v; }
            return null;
        }

        public override View FindFocus()
        {
            var self = base.FindFocus();
            if (self != null) return self;
            foreach (var c in _children.ToList()) { var f = c.FindFocus(); if (f != null) return f; }
            return null;
        }

        private protected override int ContentSize(bool horizontal, int depth)
        {
            var sizes = _children.Where(c => c.Visibility != ViewStates.Gone)
                .Select(c => (lp: c.LayoutParameters, v: c))
                .Where(x => x.lp == null || (horizontal ? x.lp.Width : x.lp.Height) != LayoutParams.MatchParent)
                .Select(x => x.v.SizeOf(horizontal, depth + 1)).ToList();
            if (sizes.Count == 0) return 0;
            return IsStacked(horizontal) ? sizes.Sum() : sizes.Max();
        }

        private protected virtual bool IsStacked(bool horizontal) => false;

        internal override void DispatchAttached()
        {
            base.DispatchAttached();
            foreach (var c in _children.ToList()) c.DispatchAttached();
        }

        internal override void DispatchDetached()
        {
            foreach (var c in _children.ToList()) c.DispatchDetached();
            base.DispatchDetached();
        }

        public override void DispatchConfigurationChanged(Configuration newConfig)
        {
            base.DispatchConfigurationChanged(newConfig);
            foreach (var c in _children.ToList()) c.DispatchConfigurationChanged(newConfig);
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Android routes events to children by hit test. Here the group handles the event
            // itself whether or not it intercepts, so children never receive touches through their
            // parent.
            if (OnInterceptTouchEvent(e)) return base.DispatchTouchEvent(e);
            return base.DispatchTouchEvent(e);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public void OffsetDescendantRectToMyCoords(View descendant, Rect rect)
        {
            for (var v = descendant; v != null && v != this; v = v.Parent as View) rect.Offset(v.Left, v.Top);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        #region layout params
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { if (source != null) { Width = source.Width; Height = source.Height; } }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = ParseSize(attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "layout_width"));
                Height = ParseSize(attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, "layout_height"));
            }

            public int Width { get; set; }
            public int Height { get; set; }

            internal static int ParseSize(string s)
            {
                switch (s)
                {
                    // Android's inflater throws when layout_width or layout_height is missing;
                    // here a missing value becomes wrap_content.
                    case null: return WrapContent;
                    case "match_parent": case "fill_parent": return MatchParent;
                    case "wrap_content": return WrapContent;
                    default: return (int)Math.Round(ResourceTable.ParseDimension(s) ?? WrapContent);
                }
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) { LeftMargin = m.LeftMargin; TopMargin = m.TopMargin; RightMargin = m.RightMargin; BottomMargin = m.BottomMargin; }
            }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                string V(string n) => attrs?.GetAttributeValue(LayoutAttributeSet.AndroidNs, n);
                int P(string n, int def) => V(n) is string s ? (int)Math.Round(ResourceTable.ParseDimension(s) ?? def) : def;
                var all = P("layout_margin", 0);
                var h = P("layout_marginHorizontal", all); var v = P("layout_marginVertical", all);
                LeftMargin = P("layout_marginStart", P("layout_marginLeft", h));
                RightMargin = P("layout_marginEnd", P("layout_marginRight", h));
                TopMargin = P("layout_marginTop", v);
                BottomMargin = P("layout_marginBottom", v);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
        }
        #endregion
    }

    public partial class View
    {
        /// <summary>Sets layout params without a layout request (used by AddView).</summary>
        internal ViewGroup.LayoutParams LayoutParametersInternal { set => _layoutParams = value; }
        /// <summary>The window's token while attached (nothing is drawn, so it is only a marker).</summary>
        public Android.App.IBinder WindowToken => null;
        public bool WillNotDraw { get; private set; }
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
    }

    /// <summary>
    /// Builds views from the head's layout XML. Element names: short names of android.widget /
    /// android.view / android.webkit classes, or full Java or CLR names of any loaded view class
    /// (matched without case, with "com.google.android.material" → Google.Android.Material and
    /// "com.google.android.gms" → Android.Gms); head views need a (Context, IAttributeSet)
    /// constructor. Handles &lt;include&gt;, &lt;merge&gt;, &lt;fragment&gt; and &lt;view class=...&gt;.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, Type> _types;
        private static int _indexedAssemblies;

        /// <summary>Names the inflater could not make a view for (a FrameLayout stood in).</summary>
        public static readonly List<string> Problems = new List<string>();

        protected LayoutInflater(Context context) { Context = context; }
        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);
        public static LayoutInflater From(Context context) => FromContext(context);

        public Context Context { get; }
        public IFactory Factory { get; set; }
        public IFactory2 Factory2 { get; set; }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var doc = ResourceTable.LoadXml("layout", resource);
            if (doc?.Root == null)
            {
                // Android throws Resources.NotFoundException for a missing layout. Here the
                // problem is reported, and an empty FrameLayout stands in, added to root when
                // attachToRoot is set.
                Report("layout not found: " + (ResourceTable.NameOf(resource) ?? resource.ToString()));
                var empty = new Android.Widget.FrameLayout(Context);
                if (root != null && attachToRoot) { root.AddView(empty); return root; }
                return empty;
            }
            return Inflate(doc.Root, root, attachToRoot);
        }

        /// <summary>Inflates one XML element (the root of a layout file).</summary>
        public View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                // Android throws InflateException for a merge without a root, or with a root but
                // attachToRoot false. Here a missing root gives null, and a given root is always
                // merged into.
                if (root == null) { Report("<merge> needs a root"); return null; }
                InflateChildren(element, root);
                return root;
            }
            var attrs = new LayoutAttributeSet(element);
            var view = CreateViewFromTag(root, element.Name.LocalName, attrs);
            // Android sets layout params on the inflated root only when a root is given. Here a
            // root-less inflate still gets MarginLayoutParams built from the root element's own
            // attributes.
            LayoutParamsFor(root, view, attrs);
            InflateChildren(element, view as ViewGroup);
            view.FinishInflate();
            if (root != null && attachToRoot) { root.AddView(view, view.LayoutParameters); return root; }
            return view;
        }

        private void LayoutParamsFor(ViewGroup parent, View view, IAttributeSet attrs)
        {
            view.LayoutParametersInternal = parent != null ? parent.GenerateLayoutParams(attrs) : new ViewGroup.MarginLayoutParams(Context, attrs);
        }

        private void InflateChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                // Android gives the parent focus for requestFocus and sets the parent's tag for
                // tag; both elements are skipped here.
                if (name == "requestFocus" || name == "tag") continue;
                if (parent == null) { Report("children of a non-group: " + element.Name.LocalName); return; }
                if (name == "include") { Include(child, parent); continue; }
                if (name == "fragment" || (name.EndsWith("FragmentContainerView", StringComparison.Ordinal) && child.Attributes().Any(a => a.Name.LocalName == "name")))
                {
                    InflateFragment(child, parent);
                    continue;
                }
                var attrs = new LayoutAttributeSet(child);
                var view = CreateViewFromTag(parent, name, attrs);
                view.LayoutParametersInternal = parent.GenerateLayoutParams(attrs);
                InflateChildren(child, view as ViewGroup);
                view.FinishInflate();
                parent.AddView(view, view.LayoutParameters);
            }
        }

        private void Include(XElement include, ViewGroup parent)
        {
            var attrs = new LayoutAttributeSet(include);
            var layout = ResourceTable.ParseReference(attrs.GetAttributeValue(null, "layout") ?? string.Empty);
            var doc = layout == null ? null : ResourceTable.LoadXml("layout", layout.Value);
            if (doc?.Root == null) { Report("included layout not found: " + attrs.GetAttributeValue(null, "layout")); return; }
            if (doc.Root.Name.LocalName == "merge") { InflateChildren(doc.Root, parent); return; }
            var overrides = attrs.All.Where(a => a.name != "layout" && (a.name == "id" || a.name == "visibility" || a.name.StartsWith("layout_", StringComparison.Ordinal))).ToList();
            var rootAttrs = new LayoutAttributeSet(doc.Root);
            var merged = overrides.Count == 0 ? rootAttrs : rootAttrs.With(overrides.Any(o => o.name == "layout_width") ? overrides : overrides.Where(o => !o.name.StartsWith("layout_", StringComparison.Ordinal)));
            var view = CreateViewFromTag(parent, doc.Root.Name.LocalName, merged);
            view.LayoutParametersInternal = parent.GenerateLayoutParams(merged);
            InflateChildren(doc.Root, view as ViewGroup);
            view.FinishInflate();
            parent.AddView(view, view.LayoutParameters);
        }

        private void InflateFragment(XElement element, ViewGroup parent)
        {
            var attrs = new LayoutAttributeSet(element);
            var container = new Android.Widget.FrameLayout(Context, attrs);
            container.LayoutParametersInternal = parent.GenerateLayoutParams(attrs);
            parent.AddView(container, container.LayoutParameters);
            var className = attrs.GetAttributeValue(null, "name") ?? attrs.GetAttributeValue(null, "class");
            var type = className == null ? null : FindType(className);
            if (type == null || !typeof(AndroidX.Fragment.App.Fragment).IsAssignableFrom(type)) { Report("fragment class not found: " + className); return; }
            if (container.Id == View.NoId) container.Id = View.GenerateViewId();
            var activity = Context as AndroidX.Fragment.App.FragmentActivity ?? (Context as ContextWrapper)?.BaseContext as AndroidX.Fragment.App.FragmentActivity;
            if (activity == null) { Report("fragment outside a FragmentActivity: " + className); return; }
            var fragment = (AndroidX.Fragment.App.Fragment)Activator.CreateInstance(type);
            activity.SupportFragmentManager.AddFromLayout(container, fragment, attrs.GetAttributeValue(null, "tag"));
        }

        /// <summary>Makes the view for one element: factories first, then the class the name stands for.</summary>
        protected virtual View CreateViewFromTag(View parent, string name, IAttributeSet attrs)
        {
            if (name == "view") name = attrs.GetAttributeValue(null, "class") ?? "View";
            var view = Factory2?.OnCreateView(parent, name, Context, attrs) ?? Factory?.OnCreateView(name, Context, attrs);
            return view ?? CreateView(name, Context, attrs);
        }

        /// <summary>A view of the class a layout name stands for (a FrameLayout if none is found).</summary>
        public View CreateView(string name, Context context, IAttributeSet attrs)
        {
            // Android throws InflateException for an unknown class. Here an unknown, non-view or
            // abstract type is reported, and a FrameLayout built with the element's attributes
            // stands in.
            var type = FindType(name);
            if (type == null || !typeof(View).IsAssignableFrom(type) || type.IsAbstract)
            {
                Report("view class not found: " + name);
                return new Android.Widget.FrameLayout(context, attrs);
            }
            return Construct(type, context, attrs);
        }

        internal static View Construct(Type type, Context context, IAttributeSet attrs)
        {
            try
            {
                var c2 = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (c2 != null) return (View)c2.Invoke(new object[] { context, attrs });
                // Android's inflater requires the (Context, AttributeSet) constructor. Here a
                // three-argument or Context-only constructor is also accepted, and a FrameLayout
                // stands in when none exists.
                var c3 = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet), typeof(int) }, null);
                if (c3 != null) return (View)c3.Invoke(new object[] { context, attrs, 0 });
                var c1 = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context) }, null);
                if (c1 != null) return (View)c1.Invoke(new object[] { context });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            Report("no (Context, IAttributeSet) constructor: " + type.FullName);
            return new Android.Widget.FrameLayout(context, attrs);
        }

        private static void Report(string problem)
        {
            Log.Error("LayoutInflater", problem);
            lock (Problems) if (!Problems.Contains(problem)) Problems.Add(problem);
        }

        /// <summary>The class a layout element name stands for, or null.</summary>
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var key = name.Contains('.') ? Normalize(name) : null;
            lock (Gate)
            {
                for (var attempt = 0; attempt < 2; attempt++)
                {
                    var asms = AppDomain.CurrentDomain.GetAssemblies();
                    if (_types == null || asms.Length != _indexedAssemblies || attempt == 1) Index(asms);
                    if (key == null)
                    {
                        foreach (var ns in new[] { "android.widget.", "android.views.", "android.webkit.", "android.view." })
                            if (_types.TryGetValue(ns + name.ToLowerInvariant(), out var t)) return t;
                    }
                    else if (_types.TryGetValue(key, out var t)) return t;
                    if (attempt == 0 && asms.Length == _indexedAssemblies) break;
                }
            }
            return null;
        }

        private static string Normalize(string javaOrClr)
        {
            var s = javaOrClr.Replace('$', '.').Replace('+', '.').Replace('/', '.').ToLowerInvariant();
            if (s.StartsWith("com.google.android.material.", StringComparison.Ordinal)) s = s.Substring(4);
            else if (s.StartsWith("com.google.android.gms.", StringComparison.Ordinal)) s = s.Substring(11);
            return s;
        }

        private static void Index(Assembly[] asms)
        {
            var types = new Dictionary<string, Type>();
            foreach (var asm in asms)
            {
                if (asm.IsDynamic) continue;
                var n = asm.GetName().Name ?? string.Empty;
                if (n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft", StringComparison.Ordinal) || n == "mscorlib" || n == "netstandard") continue;
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in all)
                {
                    if (t.IsGenericTypeDefinition || !typeof(View).IsAssignableFrom(t) && !typeof(AndroidX.Fragment.App.Fragment).IsAssignableFrom(t)) continue;
                    var full = t.FullName?.Replace('+', '.').ToLowerInvariant();
                    if (full != null) types.TryAdd(full, t);
                    var reg = t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
                    if (reg != null) types.TryAdd(Normalize(reg.Name), t);
                }
            }
            _types = types;
            _indexedAssemblies = asms.Length;
        }

        public interface IFactory : Android.Runtime.IJavaObject
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        public interface IFactory2 : IFactory
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
    }
}
