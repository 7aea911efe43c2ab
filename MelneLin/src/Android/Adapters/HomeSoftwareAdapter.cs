/*
 * Shows software items in a RecyclerView and binds each row's text view to the item's Name through
 * MvvmCross once the holder has a data context.
 */
using System;
using Android.Views;
using Android.Widget;
using MelneLin.ViewModels.Studio;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class HomeSoftwareAdapter : BaseRecyclerViewAdapter<SoftwareItemViewModel, HomeSoftwareAdapter.SoftwareItemViewHolder>
    {
        public class SoftwareItemViewHolder : BaseViewHolder
        {
            public SoftwareItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                // Layouts used with this adapter may call the text view either title or name.
                // Title is checked first, and the first view found gets the Name binding.
                var title = itemView.FindViewById<TextView>(Resource.Id.title) ??
                            itemView.FindViewById<TextView>(Resource.Id.name);

                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    set.Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Name);

                    set.Apply();
                });
            }
        }

        public HomeSoftwareAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { }

        protected override Func<View, IMvxAndroidBindingContext, SoftwareItemViewHolder> BindableViewHolderCreator =>
            (view, context) => new SoftwareItemViewHolder(view, context);
    }
}
