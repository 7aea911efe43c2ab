/*
 * Shows feedback attachments as rows, each with a file name, a preview image and a delete button.
 * The adapter receives the remove command once and passes it to every holder it creates. The name
 * is bound through MvvmCross, while the image is set in code from the file path in Bind. A delete
 * click passes the row's current MediaFile to the command.
 */
using System;
using Android.Views;
using Android.Widget;
using MelneLin.Definitions.Media;
using Google.Android.Material.Button;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Uri = Android.Net.Uri;

namespace MelneLin.Android.Adapters
{
    public class FeedbackAttachmentsAdapter
        : BaseRecyclerViewAdapter<MediaFile, FeedbackAttachmentsAdapter.FeedbackAttachmentViewHolder>
    {
        private readonly IMvxCommand<MediaFile> _removeAttachmentCommand;

        public class FeedbackAttachmentViewHolder : BaseViewHolder, View.IOnClickListener
        {
            private readonly IMvxCommand<MediaFile> _removeAttachmentCommand;
            private readonly ImageView _imageView;

            public FeedbackAttachmentViewHolder(View itemView,
                IMvxAndroidBindingContext context,
                IMvxCommand<MediaFile> removeAttachmentCommand
            ) : base(itemView, context)
            {
                _removeAttachmentCommand = removeAttachmentCommand;
                _imageView = itemView.FindViewById<ImageView>(Resource.Id.image);

                var deleteButton = itemView.FindViewById<MaterialButton>(Resource.Id.delete_btn);
                // The holder itself is the click listener, so one OnClick serves whichever
                // attachment the holder is currently showing.
                deleteButton.SetOnClickListener(this);

                this.DelayBind(() =>
                {
                    var name = itemView.FindViewById<TextView>(Resource.Id.name);

                    var set = this.CreateBindingSet<FeedbackAttachmentViewHolder, MediaFile>();

                    set.Bind(name)
                        .For(x => x.Text)
                        .To(vm => vm.Filename);

                    set.Apply();
                });
            }

            public void OnClick(View v)
            {
                // DataContext is read at click time, so a reused holder removes the attachment it
                // shows now, not the one it was created for.
                _removeAttachmentCommand.Execute((MediaFile) DataContext);
            }

            public override void Bind()
            {
                try
                {
                    // Filepath is parsed as a URI and loaded straight into the image view, which
                    // may be absent from the layout. Any exception from parsing or loading is
                    // written to the console and not rethrown.
                    _imageView?.SetImageURI(Uri.Parse(((MediaFile) DataContext).Filepath));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public FeedbackAttachmentsAdapter(
            IMvxAndroidBindingContext bindingContext,
            IMvxCommand<MediaFile> removeAttachmentCommand
        ) : base(bindingContext)
        {
            _removeAttachmentCommand = removeAttachmentCommand;
        }

        /// <summary>
        /// The creator closes over the adapter's command, which is why the adapter keeps it in a
        /// field.
        /// </summary>
        protected override Func<View, IMvxAndroidBindingContext, FeedbackAttachmentViewHolder>
            BindableViewHolderCreator => (view, context) =>
            new FeedbackAttachmentViewHolder(view, context, _removeAttachmentCommand);
    }
}
