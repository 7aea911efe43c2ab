/*
 * One attachment entry bound to an AttachmentItemViewModel. The constructor inflates the layout,
 * shows either the first thumbnail loaded with Picasso or a generic file icon, and binds download
 * state and file name. While IsDownloading is true, the thumbnail is hidden and a progress
 * indicator follows DownloadProgress. Tapping anywhere on the entry runs the view model's
 * AttachmentTapCommand with the view model itself as the parameter.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using MelneLin.Converters;
using MelneLin.ViewModels.Support;
using Google.Android.Material.ProgressIndicator;
using Square.Picasso;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace MelneLin.Android.Views.Support
{
    /*
     * Attachment view item
     */
    public class AttachmentItem : ConstraintLayout, IMvxBindingContextOwner, View.IOnClickListener
    {
        // bind item
        private readonly AttachmentItemViewModel _item;

        public AttachmentItem(Context context, AttachmentItemViewModel item, bool isReceived) : base(context)
        {
            // Kept for OnClick, which passes it to its own command.
            _item = item;

            // init bindings
            BindingContext = new MvxBindingContext(item);

            // Inflating with this layout as the root lets the FindViewById calls below find the
            // children.
            LayoutInflater.FromContext(context).Inflate(Resource.Layout.attachment_item, this);
            Thumb = FindViewById<ImageView>(Resource.Id.attachment_thumb);
            Name = FindViewById<TextView>(Resource.Id.attachment_name);
            Loader = FindViewById<CircularProgressIndicator>(Resource.Id.attachment_loader);

            // when attachment thumb is unavailable, icon should be displayed instead
            var thumb = item.Item.Thumbnails?.FirstOrDefault();

            // A null list, an empty list or a first thumbnail without a URL all fall back to a
            // tinted file icon.
            if (thumb == null || string.IsNullOrEmpty(thumb.ContentUrl))
            {
                Thumb.SetImageResource(Resource.Drawable.outline_insert_drive_file_24);
                Thumb.ImageTintList = context.Resources.GetColorStateList(Resource.Color.black03, default);
            }
            else
            {
                // Picasso loads the image asynchronously and sets it on Thumb when it arrives.
                Picasso.Get().Load(thumb.ContentUrl).Into(Thumb);
            }

            // The whole entry is clickable, not just the thumbnail.
            SetOnClickListener(this);

            var set = this.CreateBindingSet<AttachmentItem, AttachmentItemViewModel>();

            // The thumbnail becomes Invisible rather than Gone while downloading, so it keeps its
            // space in the layout.
            set.Bind(Thumb)
                .For(x => x.Visibility)
                .To(vm => vm.IsDownloading)
                .WithConversion(new AnyExpressionConverter<bool, ViewStates>(x => x ? ViewStates.Invisible : ViewStates.Visible));

            // Visibility of the indicator tracks the same flag, so exactly one of thumbnail and
            // indicator is shown.
            set.Bind(Loader).For(x => x.BindVisible()).To(vm => vm.IsDownloading);
            set.Bind(Loader).For(x => x.Progress).To(vm => vm.DownloadProgress);

            set.Bind(Name).For(x => x.Text).To(vm => vm.Item.FileName);

            set.Apply();
        }

        public ImageView Thumb { get; }
        public TextView Name { get; }
        public CircularProgressIndicator Loader { get; }
        public IMvxBindingContext BindingContext { get; set; }

        /*
         * On attachment tap
         */
        public void OnClick(View v)
        {
            // The command is started and not awaited, so the click handler returns at once.
            _item.AttachmentTapCommand.ExecuteAsync(_item);
        }
    }
}
