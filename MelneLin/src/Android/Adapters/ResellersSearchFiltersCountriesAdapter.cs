/*
 * Shows country strings in a list, each row with one fixed icon and the string as its text. The
 * base adapter builds each row's holder through the creator property, and each holder sets up its
 * bindings once through a delayed bind.
 */
using System;

using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.ResourceLoader;

namespace MelneLin.Android.Adapters
{
    /// <summary>
    /// Adapter for the country filter list; the items are plain strings.
    /// </summary>
    public class ResellersSearchFiltersCountriesAdapter : BaseRecyclerViewAdapter<string, ResellersSearchFiltersCountriesAdapter.CountryItemViewHolder>
    {
        public ResellersSearchFiltersCountriesAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        /// <summary>
        /// Each read of this getter returns a new delegate that wraps the given view and binding
        /// context in a country holder.
        /// </summary>
        protected override Func<View, IMvxAndroidBindingContext, CountryItemViewHolder> BindableViewHolderCreator
        {
            get { return (view, context) => new CountryItemViewHolder(view, context); }
        }

        public class CountryItemViewHolder : BaseViewHolder
        {
            public CountryItemViewHolder(
                View itemView,
                IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                // Both lookups run once per holder, so recycled rows keep using the same views.
                var icon = itemView.FindViewById<ImageView>(Resource.Id.resellers_country_item_icon);
                var text = itemView.FindViewById<TextView>(Resource.Id.resellers_country_item_text);
                // The icon is set here; the text shows the country string itself.
                this.DelayBind(() =>
                {
                    // Every country gets the same icon resource, so nothing in the item affects
                    // it.
                    icon.SetImageResource(Resource.Drawable.select_scanner_none_icon);
                    var bindingSet = CreateBindingSet();
                    // Binding to the data context itself makes the item string the text, which
                    // changes when the holder is bound to another row.
                    bindingSet.Bind(text).For(x => x.Text).To(vm => vm);
                    // Nothing declared in the set takes effect until Apply runs.
                    bindingSet.Apply();
                });
            }
        }
    }
}
