/*
 * Lists a reseller's scanners, showing each item's Name in a single text view.
 */
using System;

using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using MelneLin.Converters;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class ResellersScannersAdapter : BaseRecyclerViewAdapter<ScannerItem, ResellersScannersAdapter.ScannerViewHolder>
    {
        public ResellersScannersAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, ScannerViewHolder> BindableViewHolderCreator
        {
            get { return (view, context) => new ScannerViewHolder(view, context); }
        }

        public class ScannerViewHolder : BaseViewHolder
        {
            public ScannerViewHolder(
                View itemView,
                IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                var text = itemView.FindViewById<TextView>(Resource.Id.resellers_detail_scanners_item_text);
                // The text view is found once per holder. The binding is created inside DelayBind
                // so it attaches to whichever ScannerItem becomes the holder's DataContext. This
                // ScannerItem comes from the Resellers view models, not the Home ones.
                this.DelayBind(() =>
                {
                    var bindingSet = CreateBindingSet();
                    bindingSet.Bind(text).For(x => x.Text).To(vm => vm.Name);
                    bindingSet.Apply();
                });
            }
        }
    }
}
