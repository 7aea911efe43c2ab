/*
 * Lists recent scanner connections, each with a type title, a line combining serial number and
 * connection date, and a type logo. The text views are bound through MvvmCross in a delayed
 * binding step. The logo is chosen in the Bind override from the view model's Type. ScannerType
 * here comes from MelneLin.Definitions.Types.
 */
using System;
using System.Globalization;

using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Scanners;

using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class RecentConnectionsAdapter : BaseRecyclerViewAdapter<RecentConnectionItem, RecentConnectionsAdapter.RecentConnectionViewHolder>
    {
        public RecentConnectionsAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, RecentConnectionViewHolder> BindableViewHolderCreator
        {
            get { return (v, c) => new RecentConnectionViewHolder(v, c); }
        }

        public class RecentConnectionViewHolder : BaseViewHolder
        {
            private readonly ImageView _image;

            public RecentConnectionViewHolder(
                View itemView,
                IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                // The image view is kept in a field because Bind sets it outside the binding set.
                // The text views are only needed inside the delayed step.
                _image = itemView.FindViewById<ImageView>(Resource.Id.recent_exchanges_item_image);
                this.DelayBind(() =>
                {
                    var title = itemView.FindViewById<TextView>(Resource.Id.recent_exchanges_item_type);
                    var serialNumber = itemView.FindViewById<TextView>(Resource.Id.recent_exchanges_item_serial_number);
                    var bindingSet = CreateBindingSet();
                    bindingSet
                        .Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Type)
                        .WithConversion(new AnyExpressionConverter<ScannerType, string>(x => x.GetDescription(x.ToString()), false), null);
                    // Bound to the whole item so one converter can combine two properties: the
                    // upper-cased serial, a bullet, then the date as day without a leading zero,
                    // abbreviated month and four-digit year. Invariant culture names keep the
                    // month in English on any device locale. A null serial leaves the text
                    // starting with the space before the bullet.
                    bindingSet
                        .Bind(serialNumber)
                        .For(x => x.Text)
                        .To(vm => vm)
                        .WithConversion(new AnyExpressionConverter<RecentConnectionItem, string>(x => $"{x.SerialNumber?.ToUpperInvariant()} • {x.ConnectedAt.ToString("d MMM yyyy", CultureInfo.InvariantCulture)}", false), null);
                    bindingSet.Apply();
                });
            }

            /// <summary>
            /// Only Ray and AlrinorRtc have their own logos in this list; every other type shows the
            /// fallback.
            /// </summary>
            public override void Bind()
            {
                // Logos are set directly as resources, without Picasso.
                switch (ViewModel.Type)
                {
                    case ScannerType.Ray:
                        _image.SetImageResource(Resource.Drawable.sens_logo_ray_small);
                        break;
                    case ScannerType.AlrinorRtc:
                        _image.SetImageResource(Resource.Drawable.sens_logo_alrinor_small);
                        break;
                    default:
                        _image.SetImageResource(Resource.Drawable.sens_logo_fallback_small);
                        break;
                }
            }
        }
    }
}
