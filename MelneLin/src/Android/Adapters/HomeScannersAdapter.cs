/*
 * Shows scanner items in a grid where each cell is sized to fit a fixed column count and shows a
 * logo for its scanner type. OnCreateViewHolder lets the base create the holder, then overwrites
 * the item view's width using the parent's width, padding, spacing and column count.
 * OnBindViewHolder lets the base bind first, then reads the holder's ScannerItem and loads a logo
 * into the image the holder exposes. The holder's name and serial texts come from MvvmCross
 * bindings, not from the adapter.
 */
using System;

using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using MelneLin.Converters;
using MelneLin.Helpers;
using MelneLin.ViewModels.Home;

using Business.Definitions.Types.MyBrinotro;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Square.Picasso;

namespace MelneLin.Android.Adapters
{
    public class HomeScannersAdapter : BaseRecyclerViewAdapter<ScannerItem, HomeScannersAdapter.ScannerViewHolder>
    {
        protected override Func<View, IMvxAndroidBindingContext, ScannerViewHolder> BindableViewHolderCreator { get; } = (view, context) => new ScannerViewHolder(view, context);

        public HomeScannersAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Splits the space inside the padding into equal columns. With a 1080 px parent, 32 px
            // padding on each side, 16 px spacing and 3 columns: (1080 - 64 - 32) / 3 = 328 px.
            // The cast to int truncates any fraction.
            int GetItemWidth()
            {
                var normalColumnCount = parent.Context.Resources.GetInteger(Resource.Integer.scanners_grid_normal_column_count);
                var width = (parent.Width - parent.PaddingLeft - parent.PaddingRight - (parent.Context.Resources.GetDimensionPixelSize(Resource.Dimension.scanners_grid_spacing) * (normalColumnCount - 1))) / (float)normalColumnCount;
                return (int)width;
            }

            var holder = base.OnCreateViewHolder(parent, viewType);
            var itemView = holder.ItemView;
            // The width is set when the holder is created, not on bind, so each cell keeps the
            // width computed from the parent's size at that moment. The cast throws unless the
            // item's layout params are margin layout params.
            if (itemView is not null)
            {
                ((ViewGroup.MarginLayoutParams)itemView.LayoutParameters).Width = GetItemWidth();
            }

            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // The logo depends only on ScannerType. A DataContext that is not a ScannerItem makes
            // this cast throw.
            var vh = (ScannerViewHolder)holder;
            var vm = (ScannerItem)vh.DataContext;
            switch (vm.Item.ScannerType)
            {
                // Several types share a logo: Ray2 and AlrinorRtcBundle both show the Alrinor
                // logo, and both Mephisto types show the Mephisto one.
                case ScannerType.Ray2:
                case ScannerType.AlrinorRtcBundle:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_alrinor_small).Into(vh.Image);
                    break;
                case ScannerType.Mephisto:
                case ScannerType.MephistoBundle:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_mephisto_small).Into(vh.Image);
                    break;
                case ScannerType.Mephisto2:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_mephisto2_small).Into(vh.Image);
                    break;
                case ScannerType.Ray:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_ray_small).Into(vh.Image);
                    break;
                case ScannerType.RaySupportBundle:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_ray_support_small).Into(vh.Image);
                    break;
                case ScannerType.RayTurntable:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_ray_turntable_small).Into(vh.Image);
                    break;
                case ScannerType.Spider2:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_spider_small).Into(vh.Image);
                    break;
                case ScannerType.SpiderStation:
                    Picasso.Get().Load(Resource.Drawable.sens_logo_spider_station_small).Into(vh.Image);
                    break;
                // Any type not listed gets a static fallback logo, set directly on the image view
                // rather than through Picasso.
                default:
                    vh.Image.SetImageResource(Resource.Drawable.sens_logo_fallback_small);
                    break;
            }
        }

        public class ScannerViewHolder : BaseViewHolder
        {
            /// <summary>
            /// Exposed so the adapter's bind step can load the logo into it; it is not part of the
            /// binding set.
            /// </summary>
            public ImageView Image { get; }

            public ScannerViewHolder(
                View itemView,
                IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.scanners_grid_item_name);
                var serialNumber = itemView.FindViewById<TextView>(Resource.Id.scanners_grid_item_serialnumber);
                this.Image = itemView.FindViewById<ImageView>(Resource.Id.scanners_grid_item_image);
                // The text views are looked up once per holder, and the bindings are created
                // inside DelayBind so they attach to whichever item becomes the DataContext. The
                // title shows the scanner type's description, with the enum name passed as
                // GetDescription's second argument. The serial number is upper-cased using
                // invariant culture rules.
                this.DelayBind(() =>
                {
                    var bindingSet = CreateBindingSet();
                    bindingSet
                        .Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Item.ScannerType)
                        .WithConversion(new AnyExpressionConverter<ScannerType, string>(x => x.GetDescription(x.ToString()), false), null);
                    bindingSet
                        .Bind(serialNumber)
                        .For(x => x.Text)
                        .To(vm => vm.Item.SerialNumber)
                        .WithConversion(new AnyExpressionConverter<string, string>(x => x.ToUpperInvariant(), false), null);
                    bindingSet.Apply();
                });
            }
        }
    }
}
