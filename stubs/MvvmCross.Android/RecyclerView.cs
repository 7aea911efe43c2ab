// Stand-in for MvvmCross's AndroidX RecyclerView and swipe refresh support as the Android head calls
// them (MvvmCross.DroidX, MvvmCross.DroidX.RecyclerView, .RecyclerView.ItemTemplates): a bound adapter
// over an ItemsSource (following its collection changes) that makes one view holder per item,
// inflating the item template in a binding context of its own whose data context is the item; item
// clicks run the ItemClick / ItemLongClick commands; the swipe refresh layout runs RefreshCommand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidRecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace MvvmCross.DroidX
{
    /// <summary>
    /// A pull to refresh runs <see cref="RefreshCommand"/> (when it can execute).
    /// </summary>
    public class MvxSwipeRefreshLayout : AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Refresh += OnRefresh;
        }

        public ICommand RefreshCommand { get; set; }

        private void OnRefresh(object sender, EventArgs e)
        {
            var command = RefreshCommand;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    /// <summary>
    /// Picks an item's view type, and the layout to inflate for a view type.
    /// </summary>
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }

        int GetItemViewType(object forItemObject);

        int GetItemLayoutId(int fromViewType);
    }

    /// <summary>
    /// One template for every item: its layout id is the item's view type, and a view type is the
    /// layout inflated for it.
    /// </summary>
    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector()
        {
        }

        public MvxDefaultTemplateSelector(int itemTemplateId)
        {
            ItemTemplateId = itemTemplateId;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject) => ItemTemplateId;

        public int GetItemLayoutId(int fromViewType) => fromViewType;
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    /// <summary>
    /// An item row: its binding context's data context is the item; a click on the row runs
    /// <see cref="Click"/> with the item, a long click <see cref="LongClick"/>.
    /// </summary>
    public class MvxRecyclerViewHolder : AndroidRecyclerView.ViewHolder, IMvxBindingContextOwner
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            itemView.Click += OnItemViewClick;
            itemView.LongClick += OnItemViewLongClick;
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public ICommand Click { get; set; }

        public ICommand LongClick { get; set; }

        protected virtual void OnItemViewClick(object sender, EventArgs e) => Run(Click);

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e)
        {
            e.Handled = LongClick != null;
            Run(LongClick);
        }

        private void Run(ICommand command)
        {
            var item = DataContext;
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    /// <summary>
    /// The bound adapter: items from <see cref="ItemsSource"/> (its collection changes are
    /// followed), view types and layouts from <see cref="ItemTemplateSelector"/>, one holder per
    /// item made by <see cref="OnCreateViewHolder"/> with a binding context of its own.
    /// </summary>
    public class MvxRecyclerAdapter : AndroidRecyclerView.Adapter
    {
        private readonly List<WeakReference<MvxRecyclerViewHolder>> _holders = new List<WeakReference<MvxRecyclerViewHolder>>();
        private IEnumerable _itemsSource;
        private ICommand _itemClick;
        private ICommand _itemLongClick;

        public MvxRecyclerAdapter() : this(null)
        {
        }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext ?? MvxAndroidBindingContext.Current ?? new MvxAndroidBindingContext(null, null);
        }

        public IMvxAndroidBindingContext BindingContext { get; }

        public IMvxTemplateSelector ItemTemplateSelector { get; set; } = new MvxDefaultTemplateSelector();

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                    return;

                if (_itemsSource is INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= OnItemsSourceCollectionChanged;

                _itemsSource = value;

                if (_itemsSource is INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += OnItemsSourceCollectionChanged;

                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Run with the item when its row is clicked.
        /// </summary>
        public ICommand ItemClick
        {
            get => _itemClick;
            set
            {
                var old = _itemClick;
                if (old == value)
                    return;

                _itemClick = value;
                foreach (var holder in LiveHolders().Where(h => h.Click == old))
                    holder.Click = value;
                if (ItemCount > 0)
                    NotifyDataSetChanged();
            }
        }

        public ICommand ItemLongClick
        {
            get => _itemLongClick;
            set
            {
                var old = _itemLongClick;
                _itemLongClick = value;
                foreach (var holder in LiveHolders().Where(h => h.LongClick == old))
                    holder.LongClick = value;
            }
        }

        public override int ItemCount => _itemsSource?.Count() ?? 0;

        public virtual object GetItem(int viewPosition) => _itemsSource.ElementAt(viewPosition);

        public override int GetItemViewType(int position) => ItemTemplateSelector.GetItemViewType(GetItem(position));

        public override AndroidRecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, itemBindingContext);
            return new MvxRecyclerViewHolder(view, itemBindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        /// <summary>
        /// Inflates the layout the template selector gives for the view type.
        /// </summary>
        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext) =>
            bindingContext.BindingInflate(ItemTemplateSelector.GetItemLayoutId(viewType), parent, false);

        /// <summary>
        /// An item holder gets the item as its data context.
        /// </summary>
        public override void OnBindViewHolder(AndroidRecyclerView.ViewHolder holder, int position)
        {
            if (holder is not MvxRecyclerViewHolder itemHolder)
                return;

            lock (_holders)
            {
                if (!_holders.Any(h => h.TryGetTarget(out var known) && known == itemHolder))
                    _holders.Add(new WeakReference<MvxRecyclerViewHolder>(itemHolder));
            }

            itemHolder.DataContext = GetItem(position);
        }

        /// <summary>
        /// A holder taken off the list lets go of its item.
        /// </summary>
        public override void OnViewRecycled(AndroidRecyclerView.ViewHolder holder)
        {
            if (holder is MvxRecyclerViewHolder itemHolder)
                itemHolder.DataContext = null;
        }

        /// <summary>
        /// Tells the list what changed in the items.
        /// </summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems?.Count ?? 1);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems?.Count ?? 1);
                    break;
                case NotifyCollectionChangedAction.Replace when e.NewStartingIndex >= 0:
                    NotifyItemRangeChanged(e.NewStartingIndex, e.NewItems?.Count ?? 1);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    NotifyItemMoved(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    NotifyDataSetChanged();
                    break;
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged(e);

        private List<MvxRecyclerViewHolder> LiveHolders()
        {
            lock (_holders)
            {
                _holders.RemoveAll(h => !h.TryGetTarget(out _));
                return _holders.Select(h => h.TryGetTarget(out var holder) ? holder : null).Where(h => h != null).ToList();
            }
        }
    }

    /// <summary>
    /// A RecyclerView with its own bound adapter (made in the binding context inflating it); the
    /// item properties go to whichever MvxRecyclerAdapter it has (SetAdapter may replace it).
    /// </summary>
    public class MvxRecyclerView : AndroidRecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (GetLayoutManager() == null)
                SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(context));
            SetAdapter(new MvxRecyclerAdapter());
        }

        private MvxRecyclerAdapter BoundAdapter => GetAdapter() as MvxRecyclerAdapter;

        public IEnumerable ItemsSource
        {
            get => BoundAdapter?.ItemsSource;
            set
            {
                if (BoundAdapter != null)
                    BoundAdapter.ItemsSource = value;
            }
        }

        public ICommand ItemClick
        {
            get => BoundAdapter?.ItemClick;
            set
            {
                if (BoundAdapter != null)
                    BoundAdapter.ItemClick = value;
            }
        }
    }
}
