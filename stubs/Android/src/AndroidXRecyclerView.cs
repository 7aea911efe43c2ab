// Stand-in for AndroidX RecyclerView (AndroidX.RecyclerView.Widget) as the Android head calls it:
// a RecyclerView holds its adapter and layout manager and lays out one holder per adapter item
// (LayoutItems, also run on SetAdapter and on every Notify*), so its item views are its children;
// scrolling moves a position; decorations and snapping draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1, Horizontal = 0, Vertical = 1, ScrollStateIdle = 0, ScrollStateDragging = 1;

        private Adapter _adapter;
        private LayoutManager _layout;
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly AdapterObserver _observer;
        private bool _laying, _dirty;

        public RecyclerView(Context context) : base(context) { _observer = new AdapterObserver(this); }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _observer = new AdapterObserver(this);
            var lm = attrs?.GetAttributeValue(null, "layoutManager");
            if (lm != null && lm.Contains("GridLayoutManager"))
            {
                var span = int.TryParse(ResourceTable.ResolveString(attrs.GetAttributeValue(null, "spanCount") ?? "1"), out var s) ? s : 1;
                SetLayoutManager(new GridLayoutManager(context, span));
            }
            else if (lm != null && lm.Contains("LinearLayoutManager"))
                SetLayoutManager(new LinearLayoutManager(context, attrs.GetAttributeValue(null, "orientation") == "horizontal" ? Horizontal : Vertical, false));
        }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        public Adapter GetAdapter() => _adapter;
        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Unregister(_observer);
            _adapter = adapter;
            _adapter?.Register(_observer);
            _adapter?.OnAttachedToRecyclerView(this);
            LayoutItems();
        }
        public LayoutManager GetLayoutManager() => _layout;
        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (layout != null) layout.Recycler = this;
        }

        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        /// <summary>
        /// Does nothing in this stub, unlike AndroidX, which marks the decoration offsets dirty and
        /// requests a new layout.
        /// </summary>
        public void InvalidateItemDecorations() { }
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        /// <summary>The holders made for the adapter's items, in position order.</summary>
        public IReadOnlyList<ViewHolder> Holders => _holders.ToList();

        /// <summary>
        /// One holder per adapter item: GetItemViewType, OnCreateViewHolder (reused when the type
        /// matches) and OnBindViewHolder; the item views become this view's children. The device calls
        /// this to show the list; SetAdapter and the adapter's Notify* run it too.
        /// </summary>
        public IReadOnlyList<ViewHolder> LayoutItems()
        {
            if (_laying) { _dirty = true; return _holders.ToList(); }
            _laying = true;
            try
            {
                do
                {
                    _dirty = false;
                    var old = _holders.ToList();
                    _holders.Clear();
                    RemoveAllViews();
                    // Every adapter item gets a bound holder and a child view here, unlike
                    // AndroidX, which creates and binds only the holders its layout manager needs
                    // to fill the visible area.
                    var count = _adapter?.ItemCount ?? 0;
                    for (var i = 0; i < count; i++)
                    {
                        var type = _adapter.GetItemViewType(i);
                        var holder = old.FirstOrDefault(h => h.Position == i && h.ItemViewType == type && h.OwnerRecycler == this)
                                     ?? old.FirstOrDefault(h => h.ItemViewType == type && !_holders.Contains(h) && h.Position >= count);
                        if (holder != null) old.Remove(holder);
                        else
                        {
                            holder = _adapter.OnCreateViewHolder(this, type);
                            if (holder == null) continue;
                            holder.ItemViewType = type;
                            holder.OwnerRecycler = this;
                        }
                        holder.Position = i;
                        holder.OwnerAdapter = _adapter;
                        _adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
                        _holders.Add(holder);
                        if (holder.ItemView != null)
                        {
                            (holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
                            AddView(holder.ItemView);
                        }
                        // OnViewAttachedToWindow fires for each holder as soon as it is bound,
                        // whether or not its view is in a window, unlike AndroidX, which calls it
                        // when the view is actually attached.
                        _adapter.OnViewAttachedToWindow(holder);
                    }
                    foreach (var h in old) { h.Position = NoPosition; _adapter?.OnViewRecycled(h); }
                } while (_dirty);
            }
            finally { _laying = false; }
            return _holders.ToList();
        }

        internal void ItemsChanged() => LayoutItems();

        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.Position == position);
        public ViewHolder GetChildViewHolder(Android.Views.View child) => _holders.FirstOrDefault(h => h.ItemView == child);
        public int GetChildAdapterPosition(Android.Views.View child) => GetChildViewHolder(child)?.Position ?? NoPosition;
        /// <summary>
        /// Gives the view's own edges only, with no decoration insets or margins added, unlike
        /// AndroidX.
        /// </summary>
        public void GetDecoratedBoundsWithMargins(Android.Views.View view, Rect outBounds) => outBounds.Set(view.Left, view.Top, view.Right, view.Bottom);

        /// <summary>Scrolls so the position is first; the scroll listeners hear it.</summary>
        public virtual void ScrollToPosition(int position)
        {
            if (_layout != null) _layout.FirstVisible = Math.Max(0, position);
            foreach (var l in _scrollListeners.ToList()) l.OnScrolled(this, 0, 1);
        }
        /// <summary>
        /// Jumps at once as ScrollToPosition does, with no animation, unlike the AndroidX smooth
        /// scroll.
        /// </summary>
        public virtual void SmoothScrollToPosition(int position) => ScrollToPosition(position);
        /// <summary>
        /// Judged by item positions rather than by pixel scroll offset, unlike AndroidX: with
        /// FirstVisible 0 and three items, direction 1 gives true (1 &lt; 3) and direction -1 gives
        /// false.
        /// </summary>
        public override bool CanScrollVertically(int direction) => direction < 0 ? (_layout?.FirstVisible ?? 0) > 0 : (_layout?.FirstVisible ?? 0) + 1 < (_adapter?.ItemCount ?? 0);

        /// <summary>The device scrolls to the end of the list (load-more listeners hear it).</summary>
        public void ScrollToEnd()
        {
            var count = _adapter?.ItemCount ?? 0;
            if (_layout != null) _layout.FirstVisible = Math.Max(0, count - 1);
            foreach (var l in _scrollListeners.ToList()) { l.OnScrollStateChanged(this, ScrollStateDragging); l.OnScrolled(this, 0, 100); l.OnScrollStateChanged(this, ScrollStateIdle); }
        }

        /// <summary>
        /// Does nothing in this stub, while AndroidX holds back layout passes for as long as layout
        /// is suppressed.
        /// </summary>
        public new void SuppressLayout(bool suppress) { }

        #region nested types
        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();
            protected Adapter() { }
            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual void OnViewRecycled(ViewHolder holder) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            internal void Register(AdapterDataObserver o) { lock (_observers) if (!_observers.Contains(o)) _observers.Add(o); }
            internal void Unregister(AdapterDataObserver o) { lock (_observers) _observers.Remove(o); }
            private void Each(Action<AdapterDataObserver> a) { List<AdapterDataObserver> list; lock (_observers) list = _observers.ToList(); foreach (var o in list) a(o); }

            public void NotifyDataSetChanged() => Each(o => o.OnChanged());
            public void NotifyItemChanged(int position) => Each(o => o.OnItemRangeChanged(position, 1));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(o => o.OnItemRangeChanged(positionStart, itemCount));
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            /// <summary>
            /// The range callbacks fall back to OnChanged here, unlike AndroidX, where their
            /// defaults do nothing; so every Notify* call makes AdapterObserver rebuild the whole
            /// list.
            /// </summary>
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) => OnChanged();
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) => OnChanged();
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) => OnChanged();
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) => OnChanged();
        }

        private sealed class AdapterObserver : AdapterDataObserver
        {
            private readonly RecyclerView _owner;
            public AdapterObserver(RecyclerView owner) { _owner = owner; }
            public override void OnChanged() => _owner.ItemsChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }
            public Android.Views.View ItemView { get; }
            internal int Position { get; set; } = NoPosition;
            internal RecyclerView OwnerRecycler { get; set; }
            internal Adapter OwnerAdapter { get; set; }
            public int AdapterPosition => Position;
            public int AbsoluteAdapterPosition => Position;
            public int ItemViewType { get; internal set; }
            public override string ToString() => GetType().Name + "{" + Position + "}";
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Recycler;
            internal int FirstVisible;
            public int ItemCount => Recycler?.GetAdapter()?.ItemCount ?? 0;
            public Android.Views.View GetChildAt(int index) => Recycler?.GetChildAt(index);
            public void GetDecoratedBoundsWithMargins(Android.Views.View view, Rect outBounds) => outBounds.Set(view.Left, view.Top, view.Right, view.Bottom);
            public Android.Views.View FindViewByPosition(int position) => Recycler?.FindViewHolderForAdapterPosition(position)?.ItemView;
            public virtual bool SupportsPredictiveItemAnimations() => false;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, Android.Views.View view, RecyclerView parent, State state) => outRect.Set(0, 0, 0, 0);
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public class State : Java.Lang.Object
        {
        }
        #endregion
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        /// <summary>
        /// Ignores attrs in this stub, unlike AndroidX, which reads orientation and reverse layout
        /// from the attributes.
        /// </summary>
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : Math.Min(FirstVisible, ItemCount - 1);
        /// <summary>All items count as visible from the scroll position on (there is no real viewport).</summary>
        public int FindLastVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : ItemCount - 1;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        private SpanSizeLookup _lookup = new DefaultSpanSizeLookupImpl();
        /// <summary>
        /// The lookup is stored, but nothing in this stub reads it, so spans never affect layout.
        /// </summary>
        public void SetSpanSizeLookup(SpanSizeLookup lookup) => _lookup = lookup ?? new DefaultSpanSizeLookupImpl();

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }

        private sealed class DefaultSpanSizeLookupImpl : SpanSizeLookup { public override int GetSpanSize(int position) => 1; }
    }

    /// <summary>
    /// Draws nothing in this stub, unlike AndroidX, which paints its divider drawable between
    /// items.
    /// </summary>
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Vertical = 1;
        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }
        public int Orientation { get; set; }
        public Android.Graphics.Drawables.Drawable Drawable { get; set; }
    }

    /// <summary>Swipe and drag on items: the device's swipe calls the callback's OnSwiped.</summary>
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Left = 4, Right = 8;
        public const int ActionStateSwipe = 1;
        private readonly Callback _callback;
        private RecyclerView _recycler;
        public ItemTouchHelper(Callback callback) { _callback = callback; }
        /// <summary>
        /// Only registers itself as a decoration here, unlike AndroidX, which also installs touch
        /// listeners that drive swipes and drags.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView) { _recycler = recyclerView; recyclerView?.AddItemDecoration(this); }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
            public virtual float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;
            public virtual float GetSwipeEscapeVelocity(float defaultValue) => defaultValue;
        }

        public abstract class SimpleCallback : Callback
        {
            private readonly int _drag, _swipe;
            protected SimpleCallback(int dragDirs, int swipeDirs) { _drag = dragDirs; _swipe = swipeDirs; }
        }
    }

    public abstract class SnapHelper : RecyclerView.OnScrollListener
    {
        protected RecyclerView Recycler;
        public virtual void AttachToRecyclerView(RecyclerView recyclerView) { Recycler = recyclerView; recyclerView?.AddOnScrollListener(this); }
        /// <summary>The view of the item the list rests on (the first visible one).</summary>
        public virtual Android.Views.View FindSnapView(RecyclerView.LayoutManager layoutManager)
            => layoutManager is LinearLayoutManager l ? l.FindViewByPosition(l.FindFirstVisibleItemPosition()) : layoutManager?.GetChildAt(0);
    }

    /// <summary>
    /// Adds nothing, so it snaps to the first visible item through SnapHelper's FindSnapView,
    /// unlike AndroidX, which picks the child closest to the list's center.
    /// </summary>
    public class LinearSnapHelper : SnapHelper { }
}
