/*
 * Lists the visible scans as rows with checkboxes, preceded by a fixed "all scans" header row
 * bound to the screen's view model. Every position is shifted by one. ItemCount adds the header,
 * position 0 gets the header view type, and GetItem returns the view model at 0 and source item
 * n-1 at position n. Tapping the header runs the view model's all-scans command. Each scan row
 * binds its checkbox to that item's IsSelected.
 */
using Android.Views;
using Android.Widget;
using MelneLin.Helpers;
using MelneLin.ViewModels.Alrinor;
using MelneLin.ViewModels.Alrinor.Items;
using Google.Android.Material.CheckBox;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace MelneLin.Android.Adapters
{
    public class RtcVisScansAdapter : BaseRecyclerViewAdapter<RtcVisScanItem, RtcVisScansAdapter.RtcVisScanViewHolder>
    {
        /// <summary>
        /// The header row's data context. GetItem returns it for position 0.
        /// </summary>
        private readonly RtcVisScansViewModel _viewModel;

        /// <summary>
        /// Private to this adapter, so it has no tie to the footer constant in the projects
        /// adapter.
        /// </summary>
        private const int HEADER_ITEM_VIEW_TYPE = 1;

        public RtcVisScansAdapter(IMvxAndroidBindingContext bindingContext, RtcVisScansViewModel viewModel) :
            base(bindingContext)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// The header always counts, so an empty source still yields one row.
        /// </summary>
        public override int ItemCount => base.ItemCount + 1;

        public override int GetItemViewType(int position)
        {
            return position == 0 ? HEADER_ITEM_VIEW_TYPE : base.GetItemViewType(position);
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RtcAllVisScansViewHolder CreateAllScansViewHolder()
            {
                // The header gets its own binding context, built from the parent's Context and
                // this adapter's inflater holder.
                var context = new MvxAndroidBindingContext(parent.Context, this.BindingContext.LayoutInflaterHolder);
                var view = InflateViewForHolder(parent, Resource.Layout.widget_rtc_allvisscalns, context);
                return new RtcAllVisScansViewHolder(view, context);
            }
            return viewType == HEADER_ITEM_VIEW_TYPE ? CreateAllScansViewHolder() : base.OnCreateViewHolder(parent, viewType);
        }

        public override object GetItem(int viewPosition)
        {
            // Example: position 3 maps to source item 2. Position 0 is the view model itself,
            // which is why the return type is object.
            return viewPosition == 0 ? _viewModel : (object)base.GetItem(viewPosition - 1);
        }

        protected override Func<View, IMvxAndroidBindingContext, RtcVisScanViewHolder> BindableViewHolderCreator =>
            (view, context) => new RtcVisScanViewHolder(view, context);

        public class RtcVisScanViewHolder : BaseViewHolder
        {
            public RtcVisScanViewHolder(View itemView, IMvxAndroidBindingContext context) :
                base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.widget_visscan_title);
                var checkbox = itemView.FindViewById<MaterialCheckBox>(Resource.Id.widget_visscan_checkbox);

                this.DelayBind(() =>
                {
                    using var bindingSet = this.CreateBindingSet<RtcVisScanViewHolder, RtcVisScanItem>();
                    // The title comes from the wrapped ScanItem's Name. The checkbox reflects the
                    // row item's IsSelected.
                    bindingSet.Bind(title).For(x => x.Text).To(vm => vm.ScanItem.Name);
                    bindingSet.Bind(checkbox).For(x => x.Checked).To(vm => vm.IsSelected);
                    bindingSet.Apply();
                });
            }
        }

        /// <summary>
        /// Derives directly from MvxRecyclerViewHolder, not from the rows' BaseViewHolder.
        /// </summary>
        private class RtcAllVisScansViewHolder : MvxRecyclerViewHolder
        {
            public RtcAllVisScansViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                var checkbox = itemView.FindViewById<MaterialCheckBox>(Resource.Id.rtc_visscanselect_all_checkBox);
                var text = itemView.FindViewById<TextView>(Resource.Id.rtc_visscanselect_all_textView);
                this.DelayBind(() =>
                {
                    using var bindingSet = this.CreateBindingSet<RtcAllVisScansViewHolder, RtcVisScansViewModel>();
                    bindingSet.Bind(checkbox).For(x => x.Checked).To(vm => vm.AllScansSelected);
                    // The label text comes from the translation key
                    // "RtcVisScans.AllScans.Checkbox", not from a view model property.
                    bindingSet.Bind(text).For(x => x.Text).ToTranslation("RtcVisScans.AllScans.Checkbox");
                    bindingSet.Apply();
                });
            }

            /// <summary>
            /// A tap anywhere on the header row runs AllScansTapCommand with no parameter. The cast
            /// relies on GetItem(0) having supplied an RtcVisScansViewModel as the DataContext.
            /// </summary>
            protected override void OnItemViewClick(object sender, EventArgs e)
            {
                ((RtcVisScansViewModel)(DataContext)).AllScansTapCommand.Execute(null);
            }
        }
    }
}
