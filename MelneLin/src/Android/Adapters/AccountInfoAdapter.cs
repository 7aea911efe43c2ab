/*
 * Shows account info rows in a RecyclerView and binds each row's title and description to an
 * AccountInfoItem through MvvmCross. The adapter only supplies the holder factory. Each holder
 * checks its inflated layout once: if the layout has a loader view, it binds against
 * AccountInfoLoadableItem and also swaps the end icon and the progress indicator on IsLoading.
 * Bindings are set up with DelayBind, so they are created only once the holder has a data context.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Helpers;
using MelneLin.Converters;
using MelneLin.ViewModels.Account;
using Google.Android.Material.ProgressIndicator;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class AccountInfoAdapter : BaseRecyclerViewAdapter<AccountInfoItem, AccountInfoAdapter.AccountInfoItemViewHolder>
    {
        public class AccountInfoItemViewHolder : BaseViewHolder
        {
            public AccountInfoItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.title);
                var description = itemView.FindViewById<TextView>(Resource.Id.description);
                var endIcon = itemView.FindViewById<ImageView>(Resource.Id.end_icon);
                var loader = itemView.FindViewById<CircularProgressIndicator>(Resource.Id.loader);

                // The layout decides the item type. A row with a loader is treated as an
                // AccountInfoLoadableItem, and its IsLoading state drives two extra bindings.
                if (loader != null)
                {
                    this.DelayBind(() =>
                    {
                        var set = this.CreateBindingSet<AccountInfoItemViewHolder, AccountInfoLoadableItem>();

                        Bind<AccountInfoLoadableItem>(set);

                        // The icon becomes Invisible rather than Gone, so it keeps its space in
                        // the row. When IsLoading is true, the icon is Invisible and the loader
                        // Visible; when it is false, the reverse.
                        set.Bind(endIcon)
                            .For(x => x.Visibility)
                            .To(vm => vm.IsLoading)
                            .WithConversion(new AnyExpressionConverter<bool, ViewStates>(x => x ? ViewStates.Invisible : ViewStates.Visible));
                        
                        set.Bind(loader)
                            .For(x => x.Visibility)
                            .To(vm => vm.IsLoading)
                            .WithConversion(new AnyExpressionConverter<bool, ViewStates>(x => x ? ViewStates.Visible : ViewStates.Invisible));

                        set.Apply();
                    });
                }
                else
                {
                    // Rows without a loader get only the shared title and description bindings.
                    this.DelayBind(() =>
                    {
                        var set = this.CreateBindingSet<AccountInfoItemViewHolder, AccountInfoItem>();
                                               
                        Bind<AccountInfoItem>(set);

                        set.Apply();
                    });
                }

                // Both branches use this local function. The constraint lets it add the title and
                // description bindings to a set typed for either item class, and it uses the views
                // captured in the constructor.
                void Bind<TItem>(MvxFluentBindingDescriptionSet<AccountInfoItemViewHolder, TItem> set)
                    where TItem : AccountInfoItem
                {
                    set.Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Title);

                    set.Bind(description)
                        .For(x => x.Text)
                        .To(vm => vm.Description);
                }
            }
        }

        public AccountInfoAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, AccountInfoItemViewHolder> BindableViewHolderCreator =>
            (v, c) => new AccountInfoItemViewHolder(v, c);
    }
}
