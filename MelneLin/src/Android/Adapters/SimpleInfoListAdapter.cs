/*
 * Shows a list of title and value rows, one for each SimpleInfoItem, all inflated from a single
 * row layout chosen in the constructor. Each holder finds its two text views once, when it is
 * created. Their Text properties are bound to the item's Title and Value only after a data context
 * arrives, so recycling a row just swaps the context.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class SimpleInfoListAdapter :
        BaseRecyclerViewAdapter<SimpleInfoItem, SimpleInfoListAdapter.SimpleInfoListViewHolder>
    {
        public SimpleInfoListAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            // The default selector returns the same layout for every item, so there is only one
            // kind of view.
            ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_simple_row);
        }

        protected override Func<View, IMvxAndroidBindingContext, SimpleInfoListViewHolder> BindableViewHolderCreator =>
            (view, context) => new SimpleInfoListViewHolder(view, context);

        public class SimpleInfoListViewHolder :
            BaseViewHolder
        {
            public SimpleInfoListViewHolder(View itemView, IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.tv_simple_title)!;
                var value = itemView.FindViewById<TextView>(Resource.Id.tv_simple_value)!;

                // DelayBind holds off binding until the holder's data context is set.
                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    set.Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Title);

                    set.Bind(value)
                        .For(x => x.Text)
                        .To(vm => vm.Value);

                    set.Apply();
                });
            }
        }
    }
}
