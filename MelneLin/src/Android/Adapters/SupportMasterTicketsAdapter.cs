using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.ProgressIndicator;
using MelneLin.Android.Views.Common;
using MelneLin.Helpers;
using MelneLin.ViewModels.Support;
using MelneLin.ViewModels.Support.MasterDetail;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    /// <summary>
    /// Ticket list of the tablet master pane. The draft of a new request and the tickets share one
    /// holder; the selected row is shown activated, and a loading row follows the tickets while
    /// more pages can be loaded.
    /// </summary>
    public class SupportMasterTicketsAdapter : BaseRecyclerViewAdapter<SupportSelectableItem, SupportMasterTicketsAdapter.TicketViewHolder>
    {
        /// <summary>
        /// View type of the loading row; item rows use the template selector's layout ids.
        /// </summary>
        public const int FOOTER_ITEM_VIEW_TYPE = 1;

        private bool _isPossibleToLoadMore;

        public SupportMasterTicketsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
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
        /// The loading row is counted only after at least one item.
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

        /// <summary>
        /// A ticket row (its layout has the date view) shows subject, date and number, and its
        /// badge; the draft row shows the new ticket title and, where its layout has one, a loader
        /// while the ticket is being created. Either row is shown activated while its item is selected.
        /// </summary>
        public class TicketViewHolder : BaseViewHolder
        {
            public TicketViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.ticket_subject);
                var dateAndNumber = itemView.FindViewById<TextView>(Resource.Id.ticket_date_and_number);

                if (dateAndNumber != null)
                {
                    var badge = itemView.FindViewById<BadgeView>(Resource.Id.ticket_badge);

                    this.DelayBind(() =>
                    {
                        var set = this.CreateBindingSet<TicketViewHolder, TicketItemViewModel>();

                        set.Bind(itemView).For(x => x.Activated).To(vm => vm.IsSelected);
                        set.Bind(title).For(x => x.Text).To(vm => vm.Subject);
                        set.Bind(dateAndNumber).For(x => x.Text).To(vm => vm.DateAndNumber);
                        set.Bind(badge).For(x => x.Count).To(vm => vm.BadgeCount);

                        set.Apply();
                    });
                }
                else
                {
                    var loader = itemView.FindViewById<CircularProgressIndicator>(Resource.Id.loader);
                    title.Text = Mvx.IoCProvider.Resolve<IMvxTextProvider>().GetText("Support.Ticket.NewTicketTitle");

                    this.DelayBind(() =>
                    {
                        var set = this.CreateBindingSet<TicketViewHolder, DraftTicketItemViewModel>();

                        set.Bind(itemView).For(x => x.Activated).To(vm => vm.IsSelected);
                        if (loader != null)
                        {
                            set.Bind(loader).For(x => x.BindVisible()).To(vm => vm.IsCreating);
                        }

                        set.Apply();
                    });
                }
            }
        }
    }
}
