/*
 * Adapts a list of scan collection items into RecyclerView cards, where a row is either a single
 * scan or a group of scans. The holder tells the two apart by whether the scan-item title view
 * exists in the inflated layout, and it binds the matching view model type. The item-click command
 * is attached to every row's card. Rename and delete are typed for single scans and attach only
 * where their buttons were found. Bind clears the image when there is no thumbnail; otherwise it
 * decodes packed RGB bytes into a bitmap that it caches per thumbnail.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Listeners;
using MelneLin.ViewModels.Alrinor;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace MelneLin.Android.Adapters
{
    public class RtcScansAdapter : BaseRecyclerViewAdapter<BaseScanCollectionItem, RtcScansAdapter.ScanItemViewHolder>
    {
        public RtcScansAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { }

        public IMvxAsyncCommand<ScanItem> RenameCommand { get; set; }

        public IMvxAsyncCommand<ScanItem> DeleteCommand { get; set; }

        protected override Func<View, IMvxAndroidBindingContext, ScanItemViewHolder> BindableViewHolderCreator =>
            (v, c) => new ScanItemViewHolder(v, c);

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // Unlike the projects list, there is no footer row, so every position is cast to
            // ScanItemViewHolder.
            base.OnBindViewHolder(holder, position);

            var h = (ScanItemViewHolder)holder;
            // A holder keeps the first command it received. ItemClick must be null or an
            // IMvxAsyncCommand<BaseScanCollectionItem>, or this cast throws.
            h.ContentTapCommand ??= (IMvxAsyncCommand<BaseScanCollectionItem>)this.ItemClick;
            h.RenameCommand ??= this.RenameCommand;
            h.DeleteCommand ??= this.DeleteCommand;
        }
        public class ScanItemViewHolder : BaseViewHolder
        {
            private readonly ImageView _image;
            private readonly MaterialCardView _content;
            private readonly MaterialButton _renameButton;
            private readonly MaterialButton _deleteButton;

            private Bitmap _bitmap;
            private ThumbItem _bitmapThumb;

            private IMvxAsyncCommand<ScanItem> _renameCommand;
            private IMvxAsyncCommand<ScanItem> _deleteCommand;
            private IMvxAsyncCommand<BaseScanCollectionItem> _contentTapCommand;

            public ScanItemViewHolder(View itemView, IMvxAndroidBindingContext context) :
                base(itemView, context)
            {
                // The layout alone decides the holder's kind. A single-scan layout contains the
                // scan-item title, and a group layout does not.
                if (itemView.FindViewById(Resource.Id.widget_scanitem_title) != null)
                {
                    _content = itemView.FindViewById<MaterialCardView>(Resource.Id.widget_scanitem_content);
                    _image = itemView.FindViewById<ImageView>(Resource.Id.widget_scanitem_image);
                    var title = itemView.FindViewById<TextView>(Resource.Id.widget_scanitem_title);
                    var subtitle = itemView.FindViewById<TextView>(Resource.Id.widget_scanitem_scanssize);
                    _renameButton = itemView.FindViewById<MaterialButton>(Resource.Id.widget_scanitem_rename);
                    _deleteButton = itemView.FindViewById<MaterialButton>(Resource.Id.widget_scanitem_delete);

                    this.DelayBind(() =>
                    {
                        using var bindingSet = this.CreateBindingSet<ScanItemViewHolder, ScanItem>();
                        bindingSet.Bind(title).For(x => x.Text).To(vm => vm.Name);
                        bindingSet.Bind(subtitle).For(x => x.Text).To(vm => vm.DateAndSizeStr);

                        bindingSet.Apply();
                    });
                }
                else
                {
                    // In the group branch the rename and delete buttons stay null, so their
                    // command setters attach nothing.
                    _content = itemView.FindViewById<MaterialCardView>(Resource.Id.widget_vrgroup_content);
                    _image = itemView.FindViewById<ImageView>(Resource.Id.widget_vrgroup_image);

                    var title = itemView.FindViewById<TextView>(Resource.Id.widget_vrgroup_title);
                    var subtitle = itemView.FindViewById<TextView>(Resource.Id.widget_vrgroup_scanssize);
                    this.DelayBind(() =>
                    {
                        using var bindingSet = this.CreateBindingSet<ScanItemViewHolder, VisScansGroupItem>();
                        // The title shows the group's scan count. Example: a group of 3 scans
                        // reads "3 scans".
                        bindingSet.Bind(title).For(x => x.Text).To(vm => vm.Scans)
                            .WithConversion(new Converters.AnyExpressionConverter<System.Collections.Generic.IEnumerable<ScanItem>, string>(x => $"{System.Linq.Enumerable.Count(x)} scans", false), null);
                        bindingSet.Bind(subtitle).For(x => x.Text).To(vm => vm.DateAndSizeStr);
                        bindingSet.Apply();
                    });
                }
            }

            public IMvxAsyncCommand<BaseScanCollectionItem> ContentTapCommand
            {
                get { return _contentTapCommand; }
                set
                {
                    _contentTapCommand = value;

                    // _content may be null if the layout lacks the matching card, and then no tap
                    // listener is attached.
                    _content?.SetOnClickListener(new DefaultClickListener(_ => _contentTapCommand.ExecuteAsync(ViewModel)));
                }
            }

            public IMvxAsyncCommand<ScanItem> RenameCommand
            {
                get { return _renameCommand; }
                set
                {
                    _renameCommand = value;

                    // The cast to ScanItem runs at click time. This button exists only in the
                    // single-scan layout, whose holder is bound to a ScanItem.
                    _renameButton?.SetOnClickListener(new DefaultClickListener(_ => _renameCommand.ExecuteAsync((ScanItem)ViewModel)));
                }
            }

            public IMvxAsyncCommand<ScanItem> DeleteCommand
            {
                get { return _deleteCommand; }
                set
                {
                    _deleteCommand = value;

                    _deleteButton?.SetOnClickListener(new DefaultClickListener(_ => _deleteCommand.ExecuteAsync((ScanItem)ViewModel)));
                }
            }

            public override void Bind()
            {
                // With no thumbnail the image view is cleared. This holder has no
                // placeholder to switch to.
                if (ViewModel.Thumb == null)
                {
                    _image.SetImageDrawable(null);
                    return;
                }

                // The decoded bitmap is cached and reused while this holder is bound to the same
                // thumbnail.
                if (_bitmap != null && ReferenceEquals(_bitmapThumb, ViewModel.Thumb))
                {
                    _image.SetImageBitmap(_bitmap);
                    return;
                }

                // Each pixel comes from three consecutive bytes (red, green, blue) with alpha
                // forced to 255. Example: 9 bytes give 3 pixels. Bytes beyond a multiple of three
                // are dropped. Width × Height must not exceed the pixel count or CreateBitmap
                // throws.
                var colors = new int[ViewModel.Thumb.Data.Length / 3];
                for (var i = 0; i < colors.Length; i++)
                {
                    colors[i] = Color.Rgb(Convert.ToInt32(ViewModel.Thumb.Data[3 * i]),
                        Convert.ToInt32(ViewModel.Thumb.Data[(3 * i) + 1]), Convert.ToInt32(ViewModel.Thumb.Data[(3 * i) + 2]));
                }

                // The thumb is stored so the reference check above can skip decoding on the next
                // Bind with the same instance.
                _bitmapThumb = ViewModel.Thumb;
                _image.SetImageBitmap(_bitmap = Bitmap.CreateBitmap(colors, ViewModel.Thumb.Width, ViewModel.Thumb.Height, Bitmap.Config.Argb8888));
            }
        }
    }
}
