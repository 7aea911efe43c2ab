/*
 * Displays scan preview results in a recycler list. The adapter supplies a holder factory, and
 * each holder finds its image and two text views, then binds them to the row's preview item once a
 * view model is attached.
 */
using System;
using System.Globalization;
using Android.Views;
using Android.Widget;
using MelneLin.Converters;
using MelneLin.ViewModels.Ray;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    /// <summary>
    /// Shows scan preview results with a thumbnail, file name and creation time.
    /// </summary>
    public class RayPreviewResultsAdapter :
        BaseRecyclerViewAdapter<PreviewImageItem, RayPreviewResultsAdapter.PreviewResultViewHolder>
    {
        public RayPreviewResultsAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        /// <summary>
        /// Supplies the factory the base adapter uses to turn an inflated row view into a holder.
        /// </summary>
        protected override Func<View, IMvxAndroidBindingContext, PreviewResultViewHolder>
            BindableViewHolderCreator =>
            (view, context) => new PreviewResultViewHolder(view, context);

        public class PreviewResultViewHolder :
            BaseViewHolder
        {
            public PreviewResultViewHolder(View itemView, IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                // The null-forgiving lookups assume the row layout contains all three ids.
                var image = itemView.FindViewById<ImageView>(Resource.Id.preview_result_image)!;
                var title = itemView.FindViewById<TextView>(Resource.Id.preview_result_title)!;
                var createdAt = itemView.FindViewById<TextView>(Resource.Id.preview_result_detail)!;

                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    // Image bytes go through the custom "ByteImageBinding" target rather than a
                    // typed property.
                    set.Bind(image).For("ByteImageBinding").To(vm => vm.Data);

                    set.Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.FileName);

                    // Null dates become null text, and other dates use invariant month names, so
                    // the shown time does not follow the device locale.
                    set.Bind(createdAt)
                        .For(x => x.Text)
                        .To(vm => vm.CreateAt)
                        .WithConversion(new AnyExpressionConverter<DateTimeOffset?, string>(
                            date =>
                                date?.ToString("d MMM yyyy H:mm", CultureInfo.InvariantCulture), false));

                    // Without Apply, none of the bindings declared above take effect.
                    set.Apply();
                });
            }
        }
    }
}
