using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Views.Common;
using MelneLin.ViewModels.Support;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    /// <summary>
    /// Ticket list of the phone screen: subject, date and number, and the unseen-comments badge of
    /// each ticket, with a loading row after the tickets while more pages can be loaded.
    /// </summary>
    public class SupportTicketsAdapter : BaseRecyclerViewAdapter<TicketItemViewModel, SupportTicketsAdapter.TicketViewHolder>
    {
        /// <summary>
        /// View type of the loading row; item rows use the template selector's types.
        /// </summary>
        public const int FOOTER_ITEM_VIEW_TYPE = 1;

        private bool _isPossibleToLoadMore;

        public SupportTicketsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public bool IsPossibleToLoadMore
        {
            get => _isPossibleToLoadMore;
            set
            {
                if (_isPossibleToLoadMore == value)
                {
                    return;
                }

                _isPossibleToLoadMore = value;
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The loading row is counted only after at least one ticket.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                var count = base.ItemCount;
                return count > 0 && _isPossibleToLoadMore ? count + 1 : count;
            }
        }

        public override int GetItemViewType(int position)
        {
            return position == ItemsSource?.Count() ? FOOTER_ITEM_VIEW_TYPE : base.GetItemViewType(position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return viewType == FOOTER_ITEM_VIEW_TYPE
                ? new LoadMoreViewHolder(LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.widget_load_more, parent, false))
                : base.OnCreateViewHolder(parent, viewType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The loading row has no item to bind.
            if (position == ItemsSource?.Count())
            {
                return;
            }

            base.OnBindViewHolder(holder, position);
        }

        protected override Func<View, IMvxAndroidBindingContext, TicketViewHolder> BindableViewHolderCreator =>
            (view, context) => new TicketViewHolder(view, context);

        public class TicketViewHolder : BaseViewHolder
        {
            public TicketViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                var subject = itemView.FindViewById<TextView>(Resource.Id.ticket_subject);
                var dateAndNumber = itemView.FindViewById<TextView>(Resource.Id.ticket_date_and_number);
                var badge = itemView.FindViewById<BadgeView>(Resource.Id.ticket_badge);

                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    set.Bind(subject).For(x => x.Text).To(vm => vm.Subject);
                    set.Bind(dateAndNumber).For(x => x.Text).To(vm => vm.DateAndNumber);
                    set.Bind(badge).For(x => x.Count).To(vm => vm.BadgeCount);

                    set.Apply();
                });
            }
        }
    }
}
