/*
 * Builds the tablet feedback dialog. It has a comment field that starts focused with the keyboard
 * requested, a list of chosen attachments with per-item removal, and a send button whose loading,
 * disabled or default state follows the view model. Most values flow through MvvmCross bindings
 * that are applied once. Reactive subscriptions, all stored in SubscriptionsDisposer, handle text
 * growth, send state, attachment list visibility and failure forwarding. A global layout listener
 * keeps a top divider over the scroll view in step with its content, and a single disposable
 * removes both that listener and the end-icon click handler.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Support;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using MvvmCross.Base;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using MelneLin.Android.Fragments;

namespace MelneLin.Android.Fragments.Support
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class FeedbackTabletFragment : FloatingDialogFragment<FeedbackViewModel>, ITabletView
    {
        protected override int LayoutResourceId => Resource.Layout.Fragment_Feedback_Tablet;

        /// <summary>
        /// Requests an always-visible soft keyboard, which pairs with the RequestFocus on the
        /// comment text below so typing can start at once.
        /// </summary>
        public FeedbackTabletFragment()
            : base(SoftInput.StateAlwaysVisible)
        {
        }

#pragma warning disable CA1502
#pragma warning disable CS0618
#pragma warning disable CA1062
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var contentContainer = view.FindViewById<ConstraintLayout>(Resource.Id.contentContainer);
            var scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scrollView);
            var scrollViewDivider = view.FindViewById(Resource.Id.topDivider);
            var comment = view.FindViewById<TextInputLayout>(Resource.Id.comment);
            var commentText = view.FindViewById<TextInputEditText>(Resource.Id.commentText);
            var attachments = view.FindViewById<MvxRecyclerView>(Resource.Id.commentAttachments);
            var send = view.FindViewById<ExtendedButton>(Resource.Id.sendButton);

            commentText.RequestFocus();

            // Clicking the field's end icon closes the keyboard and then runs
            // AddAttachmentCommand; this listener is cleared again in the teardown disposable
            // further down.
            comment.SetEndIconOnClickListener(
                new DefaultClickListener(
                    c =>
                    {
                        Activity?.HideKeyboard(commentText);

                        ViewModel.AddAttachmentCommand.Execute();
                    }));

            // Align the icon to the top of the input field

            if (comment.FindViewById(Resource.Id.text_input_start_icon) is View icon && icon.LayoutParameters is FrameLayout.LayoutParams iconLayoutParams)
            {
                iconLayoutParams.Gravity = GravityFlags.Top;
                icon.LayoutParameters = iconLayoutParams;
            }

            // RemoveItemCommand is passed to the adapter for use by its attachment rows.
            var adapter = new FeedbackAttachmentsAdapter(BindingContext, ViewModel.RemoveItemCommand)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.Item_SelectedAttachment)
            };

            attachments.SetAdapter(adapter);
            attachments.SetLayoutManager(new LinearLayoutManager(Activity));
            attachments.AddItemDecoration(new ItemSeparatorDecoration(Resources.GetDimensionPixelSize(Resource.Dimension.dim_32), 1));

            var scrollViewWithDividersMediator = new NestedScrollWithDividersMediator(scrollView, scrollViewDivider);
            var globalLayoutListener = new DefaultGlobalLayoutListener(ShowDividersIfNeeded);

            // The listener is registered only after the container's first post, and the divider
            // check then runs once. From then on, every global layout of the view tree triggers
            // another posted check.
            contentContainer.Post(() =>
            {
                view.ViewTreeObserver.AddOnGlobalLayoutListener(globalLayoutListener);

                ShowDividersIfNeeded();
            });

            var bindingSet = CreateBindingSet();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.header))
                .For(out_ => out_.Text)
                .ToTranslation("Feedback.Header");

            bindingSet.Bind(view.FindViewById<MaterialButton>(Resource.Id.back))
                .For(out_ => out_.BindClick())
                .To(vm => vm.NavigateBackCommand);

            bindingSet.Bind(send)
                .For(out_ => out_.BindClick())
                .To(vm => vm.SendMessageCommand);

            bindingSet.Bind(adapter)
                .For("ItemsSource")
                .To(vm => vm.SelectedAttachments);

            bindingSet.Bind(commentText)
                .For(out_ => out_.Hint)
                .ToTranslation("Feedback.Description");

            bindingSet.Bind(commentText)
                .For(out_ => out_.Text)
                .To(vm => vm.Comment);

            // The field is disabled while a message is sending: the converter inverts
            // IsSendingMessage, so a value of true gives Enabled false.
            bindingSet.Bind(comment)
                .For(out_ => out_.Enabled)
                .To(vm => vm.IsSendingMessage).WithConversion(new AnyExpressionConverter<bool, bool>(x => !x));

            bindingSet.Bind(send)
                .For(out_ => out_.TextSource)
                .ToTranslation("Common.Send");

            bindingSet.Apply();

            // Each text change requests a new layout of the edit text on the main thread, so a
            // growing multi-line comment is re-measured.
            SubscriptionsDisposer.Add(Observable.FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(
                    handler => commentText.TextChanged += handler,
                    handler => commentText.TextChanged -= handler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(e =>
                {
                    commentText.RequestLayout();
                }));

            // WhenAnyValue emits the current pair when subscribed and again on each change.
            // Sending takes priority over content: with IsSendingMessage false and Comment null or
            // empty the button is Disabled, with text it is Default, and while sending it is
            // Loading whatever the text.
            SubscriptionsDisposer.Add(ViewModel.WhenAnyValue(
                    vm => vm.IsSendingMessage,
                    vm => vm.Comment)
                .Subscribe(x =>
                {
                    send.State = x.Item1
                        ? ButtonState.Loading
                        : string.IsNullOrEmpty(x.Item2)
                            ? ButtonState.Disabled
                            : ButtonState.Default;
                }));

            // Visibility is recomputed only when SelectedAttachments raises CollectionChanged, so
            // until the first change the list keeps the layout's initial visibility; removing the
            // last item hides it.
            SubscriptionsDisposer.Add(Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    handler => ViewModel.SelectedAttachments.CollectionChanged += handler,
                    handler => ViewModel.SelectedAttachments.CollectionChanged -= handler)
                .Subscribe(_ =>
                {
                    attachments.Visibility = ViewModel.SelectedAttachments.Count > 0
                        ? ViewStates.Visible
                        : ViewStates.Gone;
                }));

            // Runs when SubscriptionsDisposer is disposed, detaching the end-icon click listener
            // and the global layout listener that were attached above.
            SubscriptionsDisposer.Add(Disposable.Create(() =>
            {
                comment.SetEndIconOnClickListener(null);

                view.ViewTreeObserver.RemoveOnGlobalLayoutListener(globalLayoutListener);
            }));

            // Failures reported by the view model's interaction are passed unchanged, as their
            // BaseInteractionResult, to OnViewInteractionFailure.
            SubscriptionsDisposer.Add(Observable.FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
                handler => ViewModel.ViewInteraction.RequestedFailure += handler,
                handler => ViewModel.ViewInteraction.RequestedFailure -= handler)
                    .Subscribe(e =>
                    {
                        OnViewInteractionFailure(e.EventArgs);
                    }));

            return view;

            // Posting moves the mediator call out of the global layout callback and onto the
            // view's queue.
            void ShowDividersIfNeeded()
            {
                view.Post(() =>
                {
                    scrollViewWithDividersMediator.ShowDividersIfNeeded();
                });
            }
        }
#pragma warning restore CA1062
#pragma warning restore CS0618
#pragma warning restore CA1502
    }
}
