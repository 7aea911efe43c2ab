/*
 * Displays studio details made of two kinds of item that share one view holder type. The holder
 * tells them apart by the layout it was inflated with. If the version view is present, it binds
 * version and expiration from an installation item; otherwise it binds the title of a subversion
 * item. Which layout an item gets is decided outside this class, so each layout has to match its
 * item type for these bindings to resolve.
 */
using System;
using Android.Views;
using Android.Widget;
using MelneLin.ViewModels.Studio;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class
        StudioDetailsListAdapter : BaseRecyclerViewAdapter<StudioDetailsBaseItem,
            StudioDetailsListAdapter.StudioDetailsListViewHolder>
    {
        public StudioDetailsListAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, StudioDetailsListViewHolder>
            BindableViewHolderCreator =>
            (view, context) => new StudioDetailsListViewHolder(view, context);


        public class StudioDetailsListViewHolder : BaseViewHolder
        {
            public StudioDetailsListViewHolder(View itemView, IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                // Whether the version view is present decides the binding branch. The typed
                // binding set below then expects the data context to be a
                // StudioDetailsInstallationItem.
                if (itemView.FindViewById(Resource.Id.holder_studio_info_version) is not null)
                {
                    var version = itemView.FindViewById<TextView>(Resource.Id.holder_studio_info_version)!;
                    // The expiration view has to be in the same layout as the version view.
                    var expiration = itemView.FindViewById<TextView>(Resource.Id.holder_studio_info_expiration)!;

                    this.DelayBind(() =>
                    {
                        var set = this.CreateBindingSet<StudioDetailsListViewHolder, StudioDetailsInstallationItem>();

                        set.Bind(version)
                            .For(x => x.Text)
                            .To(vm => vm.Item.Version);

                        set.Bind(expiration)
                            .For(x => x.Text)
                            .To(vm => vm.ExpirationStr);

                        set.Apply();
                    });
                }
                else
                {
                    var title = itemView.FindViewById<TextView>(Resource.Id.holder_studio_info_title)!;

                    this.DelayBind(() =>
                    {
                        // This typed set serves every layout that lacks the version view, so those
                        // rows need a StudioDetailsSubversionItem as their context.
                        var set = this.CreateBindingSet<StudioDetailsListViewHolder, StudioDetailsSubversionItem>();

                        set.Bind(title)
                            .For(x => x.Text)
                            .To(vm => vm.Title);

                        set.Apply();
                    });
                }
            }
        }
    }
}
