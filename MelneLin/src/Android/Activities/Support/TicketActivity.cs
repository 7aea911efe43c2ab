/*
 * Shows one support ticket as a scrolling list of comments, with an editor and buttons for adding
 * an attachment and sending a new comment. OnCreate finds the views, builds a real comments
 * adapter and a skeleton adapter, and wires the editor, the send button and a window-insets
 * listener that lifts the editor above the keyboard. It then calls AddBindings, which binds view
 * model properties and subscribes to state, failure and busy-flag changes. ChangeState swaps the
 * skeleton adapter in while loading and the real adapter in for content.
 * ChangeLayoutAccordingToTextChanges scrolls to the newest comment after edits, comment changes,
 * inset changes and the comment interaction.
 */
using System;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Decorations;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.TemplateSelectors;
using MelneLin.Android.Views.Common;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Support;
using Business.Definitions.Types.Zendesk;
using DynamicData;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using Google.Android.Material.TextField;
using AndroidX.ConstraintLayout.Widget;
using MelneLin.Definitions.Interactions;
using ReactiveUI;

namespace MelneLin.Android.Activities.Support
{
    [global::MvvmCross.Platforms.Android.Presenters.Attributes.MvxActivityPresentation]
    [global::Android.App.Activity(
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.FullUser,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.SmallestScreenSize,
        ParentActivity = typeof(SupportTicketsActivity))]
    public class TicketActivity : BaseActivity<TicketViewModel>
    {
        /// <summary>
        /// These view fields are assigned in OnCreate before AddBindings runs, because the bindings
        /// and subscriptions read them.
        /// </summary>
        private RecyclerView                 _commentsList;
        private ConstraintLayout             _commentEditView;
        private TextInputEditText            _commentEditor;
        private ExtendedButton               _addAttachment;
        private ExtendedButton               _sendMessage;
        private global::Android.Widget.TextView  _newTicketInfo;

        private IExtendedInteraction<BaseInteractionResult> _commentAddInteraction;

        private IExtendedInteraction<BaseInteractionResult> _viewInteraction;

        private TicketCommentsAdapter _ticketCommentsAdapter;
        private TicketCommentsSkeletonAdapter _skeletonAdapter;

        public IExtendedInteraction<BaseInteractionResult> CommentAddInteraction
        {
            get => _commentAddInteraction;
            // The handler given to SetInteraction ignores both of its arguments and smoothly
            // scrolls to the last comment.
            set => this.SetInteraction(ref _commentAddInteraction, value, (_, _) => ChangeLayoutAccordingToTextChanges(isSmooth: true));
        }

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_ticket);
            ShouldMonitorNetworkConnection = true;

            Snackbar                = FindViewById<CustomSnackbar>(Resource.Id.layout_ticket_snackbar);
            Toolbar                 = FindViewById<ExtendedToolbar>(Resource.Id.layout_ticket_toolbar);
            var root                = FindViewById<ConstraintLayout>(Resource.Id.layout_ticket_root);
            _commentsList           = FindViewById<RecyclerView>(Resource.Id.layout_ticket_comments);
            _commentEditView        = FindViewById<ConstraintLayout>(Resource.Id.layout_ticket_commentEditContainer);
            _commentEditor          = FindViewById<TextInputEditText>(Resource.Id.layout_ticket_commentEdit);
            _addAttachment          = FindViewById<ExtendedButton>(Resource.Id.layout_ticket_addAttachment);
            _sendMessage            = FindViewById<ExtendedButton>(Resource.Id.layout_ticket_sendMessage);
            _newTicketInfo          = FindViewById<global::Android.Widget.TextView>(Resource.Id.layout_ticket_newInfo);
            
            // The template selector maps each comment to a type id by IsReceived, then maps that
            // id to a layout: Received gets the received layout, and any other id gets
            // item_ticket_comment.
            _ticketCommentsAdapter = new TicketCommentsAdapter(MvvmCross.Mvx.IoCProvider.Resolve<Microsoft.Extensions.Logging.ILogger<TicketCommentsAdapter>>())
            {
                ItemTemplateSelector = new MultipleTemplateSelector<TicketCommentItemViewModel>(
                    x => x.IsReceived ? (int) ItemTemplateType.Received : (int) ItemTemplateType.Sent,
                    i => i==(int) ItemTemplateType.Received ? Resource.Layout.item_ticket_comment_received : Resource.Layout.item_ticket_comment)
            };
            // The skeleton adapter is only attached while the page state is Loading.
            _skeletonAdapter = new TicketCommentsSkeletonAdapter();

            _commentsList.SetLayoutManager(new LinearLayoutManager(this));
            // The spacing is 16 dp before the first comment of a group and 8 dp otherwise,
            // converted to pixels for this context.
            _commentsList.AddItemDecoration(new ConditionalItemSeparatorDecoration<TicketCommentItemViewModel>(
                1,
                x => DimensUtils.DpToPx(this, x.IsFirstInGroup ? 16 : 8),
                MvvmCross.Mvx.IoCProvider.Resolve<Microsoft.Extensions.Logging.ILogger<ConditionalItemSeparatorDecoration<TicketCommentItemViewModel>>>()));
            // The real adapter is attached first; ChangeState can replace it with the skeleton
            // adapter.
            _commentsList.SetAdapter(_ticketCommentsAdapter);

            // Every keystroke scrolls the list smoothly to its last item.
            _commentEditor.TextChanged += (_, _) => ChangeLayoutAccordingToTextChanges(isSmooth: true);
            _sendMessage.SetOnClickListener(new DefaultClickListener(_ =>
            {
                // The keyboard is hidden before the command starts; its task is not awaited, so
                // the click handler returns at once.
                this.HideKeyboard();
                ViewModel.SendMessageCommand.ExecuteAsync();
            }));

            AddBindings();

            // Below API 30 the window resizes for the keyboard; from API 30 on it is left
            // unchanged, and the margin set by the insets listener moves the editor instead.
            Window.SetSoftInputMode(Build.VERSION.SdkInt < BuildVersionCodes.R
                ? SoftInput.AdjustResize
                : SoftInput.AdjustNothing);

            // This holds the editor's original bottom margin, captured on the first insets
            // callback. Each later call adds the keyboard height to that original value, so the
            // margin does not grow with every call.
            int? defaultInputLayoutMarginBottom = null;
            ViewCompat.SetOnApplyWindowInsetsListener(Window.DecorView.RootView, new DefaultOnApplyWindowInsetsListener((_, windowInsets) =>
            {
                // The system bar inset is subtracted so only the keyboard's own height counts. For
                // example, an IME bottom of 900 px with a 48 px bar gives 852. A hidden keyboard
                // gives 0.
                var keyboardHeight      = windowInsets.IsVisible(WindowInsetsCompat.Type.Ime())
                    ? windowInsets.GetInsets(WindowInsetsCompat.Type.Ime()).Bottom - windowInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom
                    : 0;
                var inputLayoutParams   = (ConstraintLayout.LayoutParams) _commentEditView.LayoutParameters;
                // With an original margin of 16 and a keyboard of 852, the margin becomes 868;
                // when the keyboard hides it returns to 16.
                var resultBottomMargin  = (defaultInputLayoutMarginBottom ??= inputLayoutParams.BottomMargin) + keyboardHeight;
                inputLayoutParams.BottomMargin  = resultBottomMargin;
                // Reassigning LayoutParameters applies the changed margin.
                _commentEditView.LayoutParameters = inputLayoutParams;

                // The list only jumps to the last comment in Content state, so the skeleton list
                // is not scrolled.
                if (ViewModel.State != PageStateType.Content) return;
                ChangeLayoutAccordingToTextChanges(isSmooth: false);
            }));

            // When the intent carries an int extra "notificationId" other than the -1 default,
            // Ticket is first set to an empty response, then the id is passed to the push
            // notification handler.
            if (Intent?.Extras?.GetInt("notificationId", -1) is {} notificationId && notificationId != -1)
            {
                ViewModel.Ticket   = new Business.Definitions.Responses.Zendesk.TicketItemResponse();
                ViewModel.PushNotificationHandler.ProcessPushNotificationTap(notificationId);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // This removes the PropertyChanged handler that AddBindings attached.
            if (ViewModel is not null)
            {
                ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            }
        } 

        private void AddBindings()
        {
            var bindingSet = CreateBindingSet();
            
            bindingSet.Bind(Toolbar).For(x => x.Title).To(vm => vm.Title);
            bindingSet.Bind(_newTicketInfo).For(x => x.BindVisible()).To(vm => vm.IsNew);
            // The label text comes from the translation key rather than from the view model.
            bindingSet.Bind(_newTicketInfo).For(x => x.Text).ToTranslation("Support.NewTicket.InfoLabel");
            
            // The editor is hidden only for Solved or Closed tickets. A null ticket yields a null
            // status, so the editor stays visible.
            bindingSet.Bind(_commentEditView).For(x => x.BindVisible()).To(vm => vm.Ticket)
                .WithConversion(new AnyExpressionConverter<Business.Definitions.Responses.Zendesk.TicketItemResponse, bool>(x => x?.Status is not (TicketStatusType.Solved or TicketStatusType.Closed)));

            bindingSet.Bind(_commentEditor).For(x => x.Text).To(vm => vm.Comment);
            bindingSet.Bind(_ticketCommentsAdapter).For(x => x.GroupedItemsSource).To(vm => vm.Comments);

            bindingSet.Bind(_addAttachment).For(x => x.BindClick()).To(vm => vm.AddAttachmentCommand); 

            // OneWay pushes the view model's interaction into the CommentAddInteraction setter,
            // which registers the scroll handler.
            bindingSet.Bind(this).For(x => x.CommentAddInteraction).To(vm => vm.CommentAddInteraction).OneWay();

            bindingSet.Apply();
            
            // The initial state is applied here because the PropertyChanged handler below only
            // sees later changes.
            ChangeState();
            
            // Any change to the comments collection jumps straight to the last item.
            ViewModel.Comments.CollectionChanged += (c, e) => ChangeLayoutAccordingToTextChanges(isSmooth: false);
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            // Each RequestedFailure on ViewInteraction is forwarded to OnViewInteractionFailure.
            // The second subscription recomputes both button states whenever the attaching flag,
            // the sending flag or the comment changes.
            Subscriptions.AddRange(new[]
            {
                Observable
                    .FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<BaseInteractionResult>>(
                        h => ViewModel.ViewInteraction.RequestedFailure += h,
                        h => ViewModel.ViewInteraction.RequestedFailure -= h)
                    .Subscribe(e => OnViewInteractionFailure(e.EventArgs)),
                ViewModel.WhenAnyValue(x => x.IsAddingAttachment, x => x.IsSendingMessage, x => x.Comment, (IsAddingAttachment, IsSendingMessage, Comment) => (IsAddingAttachment, IsSendingMessage, Comment))
                    .Subscribe(x =>
                    {
                        // The attach button shows Loading while attaching and Disabled while
                        // sending; otherwise it is Default.
                        _addAttachment.State = x.IsAddingAttachment ? ButtonState.Loading : x.IsSendingMessage ? ButtonState.Disabled : ButtonState.Default;
                        // The send button shows Loading while sending. It is Disabled while
                        // attaching or when the comment is null or empty, so an empty, idle editor
                        // leaves send Disabled and attach Default. A comment of only spaces still
                        // enables it.
                        _sendMessage.State = x.IsSendingMessage ? ButtonState.Loading : x.IsAddingAttachment || string.IsNullOrEmpty(x.Comment) ? ButtonState.Disabled : ButtonState.Default;
                    })
            });
        }
        
        private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only State changes matter here; every other property is ignored.
            if (e.PropertyName == nameof(ViewModel.State))
            {
                ChangeState();
            }
        }

        private void ChangeLayoutAccordingToTextChanges(bool isSmooth)
        {
            // RunOnUiThread lets callers on any thread, such as the collection and interaction
            // handlers, trigger the scroll.
            RunOnUiThread(() =>
            {
                // The count comes from the real adapter even while the skeleton is attached. A
                // count of 0 returns early; a count of 5 scrolls to position 4.
                var count = _ticketCommentsAdapter.ItemCount;

                if (count <= 0) return;
                
                _commentEditor.RequestLayout();

                if (isSmooth)
                {
                    _commentsList.SmoothScrollToPosition(count - 1);
                }
                else
                {
                    _commentsList.ScrollToPosition(count - 1);
                }
            });
        }
        
        private void ChangeState()
        {
            switch (ViewModel.State)
            {
                case PageStateType.Content:
                    _commentsList.SetAdapter(_ticketCommentsAdapter);
                    ChangeLayoutAccordingToTextChanges(isSmooth: false);
                    break;
                case PageStateType.Loading:
                    _commentsList.SetAdapter(_skeletonAdapter);
                    break;
                // Any state other than Content or Loading is only logged, and the early return
                // leaves both the adapter and layout suppression as they were.
                default:
                    ViewModel.Logger.LogDebug($"{nameof(TicketActivity)} couldn't handle State {ViewModel.State}");
                    return;
            }
            
            // Layout is suppressed while Loading and released in Content.
            _commentsList.SuppressLayout(suppress: ViewModel.State != PageStateType.Content);
        }
    }
}
