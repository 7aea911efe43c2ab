using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    /// <summary>
    /// Bound list adapter whose rows are typed holders: each row gets its own binding context and
    /// a holder made by <see cref="BindableViewHolderCreator"/>, and the holder's Bind runs every
    /// time an item is bound to it.
    /// </summary>
    public abstract class BaseRecyclerViewAdapter<TItem, THolder> : MvxRecyclerAdapter
        where THolder : BaseRecyclerViewAdapter<TItem, THolder>.BaseViewHolder
    {
        protected BaseRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        /// <summary>
        /// Makes the holder for an inflated row and the row's binding context.
        /// </summary>
        protected abstract Func<View, IMvxAndroidBindingContext, THolder> BindableViewHolderCreator { get; }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, itemBindingContext);
            var holder = BindableViewHolderCreator(view, itemBindingContext);

            holder.Click = ItemClick;
            holder.LongClick = ItemLongClick;

            return holder;
        }

        /// <summary>
        /// The base sets the item as the holder's data context first; rows that are not item
        /// holders (footers, headers) are left to the subclass.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            (holder as BaseViewHolder)?.Bind();
        }

        /// <summary>
        /// Row holder typed to the adapter's item.
        /// </summary>
        public class BaseViewHolder : MvxRecyclerViewHolder
        {
            public BaseViewHolder(View itemView, IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
            }

            /// <summary>
            /// The item bound to the row.
            /// </summary>
            public TItem ViewModel => (TItem)DataContext;

            /// <summary>
            /// Binding set from the row's views to its item.
            /// </summary>
            public MvxFluentBindingDescriptionSet<BaseViewHolder, TItem> CreateBindingSet() =>
                this.CreateBindingSet<BaseViewHolder, TItem>();

            /// <summary>
            /// Called each time an item is bound to the row, after its data context is set.
            /// </summary>
            public virtual void Bind()
            {
            }
        }
    }
}
