/*
 * Adapts a list of ProjectItem entries into RecyclerView cards and can add a trailing "load more"
 * footer row. Setting IsLoadingMore raises an Add or Remove notification at the index just past
 * the last project. ItemCount then counts that extra row, and GetItemViewType and OnBindViewHolder
 * treat that position as the footer. Each project holder is handed the adapter's item-click,
 * rename and delete commands, and its click listeners run them on whatever item the holder is
 * bound to at click time. A holder's Bind shows a placeholder when there is no thumbnail;
 * otherwise it turns packed RGB bytes into a bitmap that it caches per thumbnail.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.Common;
using MelneLin.ViewModels.Alrinor;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Collections.Specialized;

using Convert = System.Convert;

namespace MelneLin.Android.Adapters
{
    public class RtcProjectsAdapter : BaseRecyclerViewAdapter<ProjectItem, RtcProjectsAdapter.ProjectViewHolder>
    {
        /// <summary>
        /// Serves both as the footer's view type and as the single payload element of the footer
        /// Add/Remove notifications.
        /// </summary>
        public const int FOOTER_ITEM_VIEW_TYPE = 1;

        public event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;

        /// <summary>
        /// A placeholder payload for the footer notification. It holds the view-type constant, not
        /// a ProjectItem.
        /// </summary>
        private readonly int[] _loadingMoreChangedItems = { FOOTER_ITEM_VIEW_TYPE };
        private bool _isLoadingMore;

        public RtcProjectsAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { }

        public IMvxAsyncCommand<ProjectItem> RenameCommand { get; set; }

        public IMvxAsyncCommand<ProjectItem> DeleteCommand { get; set; }

        /// <summary>
        /// Write-only. Example: with 5 projects, setting true raises Add at index 5 and ItemCount
        /// becomes 6. Setting false raises Remove at index 5.
        /// </summary>
        public bool IsLoadingMore
        {
            set
            {
                if (_isLoadingMore == value)
                {
                    return;
                }

                _isLoadingMore = value;
                // With no projects, ItemCount reports 0 either way, so no footer row appears or
                // disappears and nothing is announced. The flag is still stored, so the footer
                // shows once items arrive.
                if (base.ItemCount == 0)
                {
                    return;
                }
                // Goes through this class's override, so DataSetChanged subscribers also see
                // footer changes.
                NotifyDataSetChanged(_isLoadingMore
                    ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, _loadingMoreChangedItems, ItemsSource.Count())
                    : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, _loadingMoreChangedItems, ItemsSource.Count()));
            }
        }

        public override int ItemCount
        {
            get
            {
                var count = base.ItemCount;
                if (count == 0)
                {
                    return 0;
                }
                // Example: 5 projects give 6 while loading and 5 otherwise. An empty list stays 0,
                // so a footer never shows alone.
                return _isLoadingMore ? count + 1 : count;
            }
        }

        public override int GetItemViewType(int position)
        {
            // The footer sits at index ItemsSource.Count(), one past the last project. With a null
            // source the nullable comparison is false and the base type is used.
            return position == ItemsSource?.Count() ? FOOTER_ITEM_VIEW_TYPE : base.GetItemViewType(position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The footer holder is inflated without a binding context and gets no commands.
            return viewType == FOOTER_ITEM_VIEW_TYPE
                ? new LoadMoreViewHolder(LayoutInflater.FromContext(parent.Context).Inflate(Resource.Layout.widget_load_more, parent, false))
                : base.OnCreateViewHolder(parent, viewType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);

            // The base bind has already run for the footer position. Only the command wiring below
            // is skipped.
            if (position == ItemsSource?.Count())
            {
                // Footer
                return;
            }

            var h = (ProjectViewHolder)holder;
            // ??= keeps the first command a holder received, so later changes to the adapter's
            // command properties don't reach holders that already have one. ItemClick must be null
            // or an IMvxAsyncCommand<ProjectItem>, or this cast throws.
            h.ContentTapCommand ??= (IMvxAsyncCommand<ProjectItem>)this.ItemClick;
            h.RenameCommand ??= this.RenameCommand;
            h.DeleteCommand ??= this.DeleteCommand;
        }

        /// <summary>
        /// Raises the event after the base notification, so listeners run once the adapter has
        /// processed the change.
        /// </summary>
        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            base.NotifyDataSetChanged(e);
            DataSetChanged?.Invoke(this, e);
        }


        protected override Func<View, IMvxAndroidBindingContext, ProjectViewHolder> BindableViewHolderCreator =>
            (v, c) => new ProjectViewHolder(v, c);

        public class ProjectViewHolder : BaseViewHolder
        {
            private readonly MaterialCardView _content;
            private readonly ImageView _image;
            private readonly ImageView _placeholder;
            private readonly MaterialButton _rename;
            private readonly MaterialButton _delete;

            /// <summary>
            /// The last decoded thumbnail and the ThumbItem it came from, reused by Bind to avoid
            /// decoding again.
            /// </summary>
            private Bitmap _bitmap;
            private ThumbItem _bitmapThumb;

            private IMvxAsyncCommand<ProjectItem> _contentTapCommand;
            private IMvxAsyncCommand<ProjectItem> _renameCommand;
            private IMvxAsyncCommand<ProjectItem> _deleteCommand;

            public ProjectViewHolder(View itemView, IMvxAndroidBindingContext context) :
                base(itemView, context)
            {
                _content = itemView.FindViewById<MaterialCardView>(Resource.Id.widget_rtcproject_content);
                _image = itemView.FindViewById<ImageView>(Resource.Id.widget_rtcproject_image);
                _placeholder = itemView.FindViewById<ImageView>(Resource.Id.widget_rtcproject_placeholder);
                var title = itemView.FindViewById<TextView>(Resource.Id.widget_rtcproject_title);
                var info = itemView.FindViewById<TextView>(Resource.Id.widget_rtcproject_info);
                _rename = itemView.FindViewById<MaterialButton>(Resource.Id.widget_rtcproject_rename);
                _delete = itemView.FindViewById<MaterialButton>(Resource.Id.widget_rtcproject_delete);

                this.DelayBind(() =>
                {
                    using var bindingSet = this.CreateBindingSet<ProjectViewHolder, ProjectItem>();
                    bindingSet.Bind(title).For(x => x.Text).To(vm => vm.Name);
                    bindingSet.Bind(info).For(x => x.Text).To(vm => vm.DateAndSizeStr);
                    bindingSet.Apply();
                });
            }

            public IMvxAsyncCommand<ProjectItem> ContentTapCommand
            {
                get { return _contentTapCommand; }
                set
                {
                    _contentTapCommand = value;

                    // The lambda reads the command field and ViewModel when clicked, so a recycled
                    // holder acts on its current item. Unlike the buttons, _content is used
                    // without a null check, so the layout must contain the content card.
                    _content.SetOnClickListener(new DefaultClickListener(_ => _contentTapCommand.ExecuteAsync(ViewModel)));
                }
            }

            public IMvxAsyncCommand<ProjectItem> RenameCommand
            {
                get { return _renameCommand; }
                set 
                {
                    _renameCommand = value;

                    // The rename and delete buttons are optional in the layout. When absent, no
                    // listener is attached.
                    _rename?.SetOnClickListener(new DefaultClickListener(_ => _renameCommand.ExecuteAsync(ViewModel)));
                }
            }

            public IMvxAsyncCommand<ProjectItem> DeleteCommand
            {
                get { return _deleteCommand; }
                set
                {
                    _deleteCommand = value;

                    _delete?.SetOnClickListener(new DefaultClickListener(_ => _deleteCommand.ExecuteAsync(ViewModel)));
                }
            }

            public override void Bind()
            {
                if (ViewModel.Thumb == null)
                {
                    _image.Visibility = ViewStates.Gone;
                    _placeholder.Visibility = ViewStates.Visible;
                    return;
                }
                _image.Visibility = ViewStates.Visible;
                _placeholder.Visibility = ViewStates.Gone;

                // Once decoded, the bitmap is reused on later Binds of this holder while the same
                // thumbnail is bound.
                if (_bitmap != null && ReferenceEquals(_bitmapThumb, ViewModel.Thumb))
                {
                    _image.SetImageBitmap(_bitmap);
                    return;
                }

                // Thumb.Data holds three bytes per pixel in R, G, B order. Leftover bytes past a
                // multiple of three are ignored. Example: 12 bytes give 4 pixels, and pixel 1
                // reads Data[3], Data[4], Data[5]. Color.Rgb sets alpha to 255. CreateBitmap
                // throws if Width × Height exceeds the pixel count.
                var colors = new int[ViewModel.Thumb.Data.Length / 3];
                for (var i = 0; i < colors.Length; i++)
                {
                    colors[i] = Color.Rgb(Convert.ToInt32(ViewModel.Thumb.Data[3 * i]),
                        Convert.ToInt32(ViewModel.Thumb.Data[(3 * i) + 1]), Convert.ToInt32(ViewModel.Thumb.Data[(3 * i) + 2]));
                }

                // The cache check uses reference equality, so a new ThumbItem instance with
                // identical bytes is decoded again.
                _bitmapThumb = ViewModel.Thumb;
                _image.SetImageBitmap(_bitmap = Bitmap.CreateBitmap(colors, ViewModel.Thumb.Width, ViewModel.Thumb.Height, Bitmap.Config.Argb8888));
            }
        }
    }
}
