/*
 * Shows the feedback form as a cancelable bottom sheet bound to FeedbackViewModel: a header, a
 * description, a comment editor, an attachment list and buttons to add an attachment and send.
 * OnCreateDialog forces the soft keyboard visible. OnCreateView then takes the layout inflated by
 * the base class, wires the attachment adapter and MvvmCross bindings, and adds reactive
 * subscriptions. These subscriptions report interaction failures, derive both button states from
 * three view-model values at once, and show the attachment list only while it holds items.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Views.UiControls;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Support;
using Google.Android.Material.TextField;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using ReactiveUI;

namespace MelneLin.Android.Fragments.Support
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class FeedbackPhoneFragment : BottomSheetFragment<FeedbackViewModel>, IPhoneView
    {
        protected override int LayoutResourceId => Resource.Layout.fragment_feedback_phone;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The base class builds the dialog. The cast relies on it returning a Dialog whose
            // Window is non-null, as the null-forgiving access assumes.
            var dialog = (Dialog)base.OnCreateDialog(savedInstanceState);
            // Keeps the keyboard open while the sheet is shown, since the comment editor takes
            // focus on creation.
            dialog.Window!.SetSoftInputMode(SoftInput.StateAlwaysVisible);

            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base inflates LayoutResourceId. Every lookup below expects its id in
            // fragment_feedback_phone and would return null otherwise.
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var header = view.FindViewById<TextView>(Resource.Id.feedback_header);
            var description = view.FindViewById<TextView>(Resource.Id.feedback_description);
            var commentEditor = view.FindViewById<TextInputEditText>(Resource.Id.feedback_comment_editor);
            var attachments = view.FindViewById<MvxRecyclerView>(Resource.Id.feedback_attachments);
            var addAttachment = view.FindViewById<ExtendedButton>(Resource.Id.feedback_add_attachment);
            var sendMessage = view.FindViewById<ExtendedButton>(Resource.Id.feedback_send_message);

            // The adapter shares this fragment's binding context and is handed the view model's
            // RemoveItemCommand. Every row uses the single item_file_attachment template.
            var adapter = new FeedbackAttachmentsAdapter((IMvxAndroidBindingContext)BindingContext, ViewModel.RemoveItemCommand)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_file_attachment)
            };

            attachments.SetAdapter(adapter);
            // Vertical and not reversed, so attachments are listed top to bottom in collection
            // order.
            attachments.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(
                Activity, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false));
            // Separators are spaced by the spacing_normal dimension, converted to whole pixels.
            attachments.AddItemDecoration(new ItemSeparatorDecoration(
                Resources!.GetDimensionPixelSize(Resource.Dimension.spacing_normal), 1));

            // Relayout on every edit lets the multi-line editor grow with its text inside the
            // sheet.
            commentEditor.TextChanged += delegate
            {
                // The relayout goes through Activity, so this handler needs the fragment to still
                // be attached while text changes.
                Activity.RunOnUiThread(() => commentEditor.RequestLayout());
            };

            // Focusing the editor here, together with the always-visible input mode set in
            // OnCreateDialog, opens the keyboard on the comment field.
            commentEditor.RequestFocus();

            // The set collects the bindings below. None of them takes effect until Apply is
            // called.
            var bindings = this.CreateBindingSet<FeedbackPhoneFragment, FeedbackViewModel>();

            bindings.Bind(header)
                .For(x => x.Text)
                .ToTranslation("Feedback.Header");

            bindings.Bind(description)
                .For(x => x.Text)
                .ToTranslation("Feedback.Description");

            bindings.Bind(adapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.SelectedAttachments);

            // Edits flow back into Comment, which the button-state subscription below reads to
            // decide whether sending is allowed.
            bindings.Bind(commentEditor)
                .For(x => x.Text)
                .To(vm => vm.Comment);

            bindings.Bind(addAttachment)
                .For(x => x.BindClick())
                .To(vm => vm.AddAttachmentCommand);

            bindings.Bind(sendMessage)
                .For(x => x.BindClick())
                .To(vm => vm.SendMessageCommand);

            // Apply must follow every Bind call. A binding added after it would not be attached.
            bindings.Apply();

            // Every subscription goes into the composite, which is disposed in OnDestroyView, so
            // handlers on the view model do not outlive the view.
            SubscriptionsDisposer.AddSubscriptions([

                Observable.FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
                    h => ViewModel.ViewInteraction.RequestedFailure += h,
                    h => ViewModel.ViewInteraction.RequestedFailure -= h)
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs)),

                ViewModel.WhenAnyValue(
                    x => x.IsAddingAttachment,
                    x => x.IsSendingMessage,
                    x => x.Comment,
                    (IsAddingAttachment, IsSendingMessage, Comment) => (IsAddingAttachment, IsSendingMessage, Comment))
                .Subscribe(x =>
                {
                    // Adding an attachment shows loading; while a message is sending the add
                    // button is blocked so the list cannot change mid-send.
                    addAttachment.State = x.IsAddingAttachment
                        ? ButtonState.Loading
                        : x.IsSendingMessage ? ButtonState.Disabled : ButtonState.Default;

                    // Send shows loading while sending, and is blocked while an attachment is
                    // being added or the comment is null or empty; a whitespace-only comment still
                    // enables it.
                    sendMessage.State = x.IsSendingMessage
                        ? ButtonState.Loading
                        : x.IsAddingAttachment || string.IsNullOrEmpty(x.Comment)
                            ? ButtonState.Disabled : ButtonState.Default;
                }),

                Observable.FromEventPattern<System.Collections.Specialized.NotifyCollectionChangedEventHandler, System.Collections.Specialized.NotifyCollectionChangedEventArgs>(
                    h => ViewModel.SelectedAttachments.CollectionChanged += h,
                    h => ViewModel.SelectedAttachments.CollectionChanged -= h)
                .Subscribe(_ => attachments.Visibility = ViewModel.SelectedAttachments.Count > 0
                    ? ViewStates.Visible : ViewStates.Gone)]);

            // WhenAnyValue emits the current values as soon as it subscribes, so both buttons get
            // a state right away. For example, IsAddingAttachment false, IsSendingMessage true and
            // Comment "hi" give Disabled for add and Loading for send. The list's visibility,
            // however, changes only on the first CollectionChanged event, so until then it keeps
            // whatever the layout declares.
            return view;
        }
    }
}
