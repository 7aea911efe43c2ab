/*
 * Lists the scanners available for a new connection as cards that are each half the list's usable
 * width. Item views come from the base MvvmCross adapter, and OnCreateViewHolder then narrows each
 * card. Each holder binds its title to the scanner type's description and its serial number to the
 * upper-cased value. The picture is not bound: OnBindViewHolder calls Bind after the base bind, so
 * the image follows the current item's Type.
 */
using System;
using Android.Views;
using Android.Widget;
using MelneLin.Helpers;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Scanners;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MelneLin.Converters;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using AndroidX.RecyclerView.Widget;

namespace MelneLin.Android.Adapters
{
    public class ScannersNewConnectionAdapter : BaseRecyclerViewAdapter<
        ScannerItem,
        ScannersNewConnectionAdapter.ScannerViewHolder>
    {
        public ScannersNewConnectionAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, ScannerViewHolder> BindableViewHolderCreator =>
            (v, c) => new ScannerViewHolder(v, c);

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder = base.OnCreateViewHolder(parent, viewType);

            var itemView = viewHolder.ItemView;
            if (itemView is not null)
            {
                // The dimension is read in pixels and truncated to an int. One medium spacing is
                // taken off before halving, so that two cards and one gap fit across the list.
                var margin = (int)parent.Context!.Resources!.GetDimension(Resource.Dimension.smartsdk_medium);
                // Example: with a parent 1080 px wide, 32 px padding on each side and a 16 px
                // spacing, the width is 1080 - 32 - 32 - 16 = 1000, so each card is 500 px.
                var width = parent.Width - parent.PaddingLeft - parent.PaddingRight - margin;

                // Integer division drops any odd pixel.
                itemView.LayoutParameters!.Width = width / 2;
            }

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The base bind runs first, so ViewModel already holds this position's item when Bind
            // reads its Type.
            base.OnBindViewHolder(holder, position);

            ((ScannerViewHolder)holder).Bind();
        }

        public class ScannerViewHolder :
            BaseViewHolder
        {
            /// <summary>
            /// Kept as a field because the image is set in code in Bind rather than through the
            /// binding set.
            /// </summary>
            private readonly ImageView _image;

            public ScannerViewHolder(View itemView, IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                var title = itemView.FindViewById<TextView>(Resource.Id.holder_scanner_title)!;
                var serialNumber = itemView.FindViewById<TextView>(Resource.Id.holder_scanner_serial_number)!;
                _image = itemView.FindViewById<ImageView>(Resource.Id.holder_scanner_image)!;

                // DelayBind defers these bindings until the holder receives its data context; the
                // views are looked up once, beforehand.
                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    set.Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Type)
                        .WithConversion(new AnyExpressionConverter<ScannerType, string>(x => x.GetDescription(x.ToString()), false));

                    set.Bind(serialNumber)
                        .For(x => x.Text)
                        .To(vm => vm.SerialNumber)
                        .WithConversion(new AnyExpressionConverter<string, string>(x => x?.ToUpperInvariant(), false));

                    set.Apply();
                });
            }

            public void Bind()
            {
                switch (ViewModel.Type)
                {
                    case ScannerType.Ray:
                        _image.SetImageResource(Resource.Drawable.ray);
                        break;
                    case ScannerType.AlrinorRtc:
                        _image.SetImageResource(Resource.Drawable.alrinor_scanner);
                        break;
                    // Each branch sets an image, so a recycled holder never keeps the previous
                    // scanner's picture; any unlisted type gets the no-picture image.
                    default:
                        _image.SetImageResource(Resource.Drawable.ray_no_picture);
                        break;
                }
            }
        }
    }
}
