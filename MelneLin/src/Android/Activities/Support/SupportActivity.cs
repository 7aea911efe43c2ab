/*
 * Hosts the support screen: a list of tickets and a conversation with a comment box, on top of a
 * root view model that holds a Master and a Detail child. OnCreate looks up the views, builds the
 * ticket and comment adapters, and installs a window-insets listener that shifts the lists and the
 * input above the keyboard. It then hands these views to AddBindings, which applies MvvmCross
 * bindings and adds Rx subscriptions to Subscriptions for visibility, button states, scrolling and
 * keyboard handling. Each lifecycle override forwards to both Master and Detail, and
 * push-notification intents are checked both in OnCreate and in OnNewIntent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Listeners;
using MelneLin.Android.TemplateSelectors;
using MelneLin.Android.Views;
using MelneLin.Android.Views.Common;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Support;
using MelneLin.ViewModels.Support.MasterDetail;
using Business.Definitions.Types.Zendesk;
using DynamicData;
using DynamicData.Binding;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;
using MelneLin.Helpers;
using MelneLin.Android.Helpers;
using MelneLin.Android.Callbacks;

namespace MelneLin.Android.Activities.Support
{
    /// <summary>
    /// Because orientation, keyboard, screen size and layout changes are declared in
    /// ConfigurationChanges, Android does not recreate the activity for them; the view tree
    /// survives, which is why the input's max lines are re-read through AddConfigChangedView in
    /// OnCreate rather than in a fresh OnCreate.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.FullUser,
        ConfigurationChanges = ConfigChanges.Orientation |
                                ConfigChanges.KeyboardHidden |
                                ConfigChanges.Keyboard |
                                ConfigChanges.ScreenSize |
                                ConfigChanges.SmallestScreenSize |
                                ConfigChanges.ScreenLayout,
        ParentActivity = typeof(Home.HomeActivity))]
    public class SupportActivity : BaseActivity<SupportRootViewModel>
    {
        /// <summary>
        /// Groups the five views of the comment box so OnCreate can look them up once and pass them
        /// to AddBindings as a single argument.
        /// </summary>
        public class CommentInput
        {
            /// <summary>
            /// No null checks are made here; OnCreate passes FindViewById results straight in, and
            /// later code uses the null-forgiving operator on Layout and InputText.
            /// </summary>
            public CommentInput(ConstraintLayout layout,
                TextInputLayout inputLayout,
                TextInputEditText inputText,
                ExtendedButton addAttachment,
                ExtendedButton sendMessage)
            {
                Layout = layout;
                InputLayout = inputLayout;
                InputText = inputText;
                AddAttachment = addAttachment;
                SendMessage = sendMessage;
            }

            public ConstraintLayout Layout { get; }

            public TextInputLayout InputLayout { get; }

            public TextInputEditText InputText { get; }

            public ExtendedButton AddAttachment { get; }

            public ExtendedButton SendMessage { get; }
        }

        /// <summary>
        /// Takes the views and adapters already configured in OnCreate, so it must run after
        /// SetContentView and after the adapters are attached to their lists. It applies the
        /// declarative bindings first, then adds the imperative subscriptions that need logic
        /// across several view-model properties.
        /// </summary>
        private void AddBindings(MvxRecyclerView ticketsList,
            SkeletonAdapter ticketsSkeletonAdapter,
            SupportMasterTicketsAdapter ticketsAdapter,
            MaterialButton newRequest,
            MvxRecyclerView commentsList,
            TicketCommentsSkeletonAdapter commentsSkeletonAdapter,
            TicketCommentsAdapter commentsAdapter,
            CommentInput input,
            ConstraintLayout noConversationLayout,
            ConstraintLayout selectConversationLayout)
        {
            // Nothing in this set is live until set.Apply() is called further down.
            var set = CreateBindingSet();

            // ToTranslation binds the text to a translation key rather than to a view-model
            // property.
            set.Bind(FindViewById<TextView>(Resource.Id.support_no_conversations_title))
                .For(x => x.Text)
                .ToTranslation("SupportTickets.NoConversations.Title");

            // The mediator's IsSkeleton is true only while Master.State is Loading; for example
            // Error or Content both convert to false.
            set.Bind(new SkeletonRecyclerViewMediator(ticketsList, ticketsSkeletonAdapter, ticketsAdapter))
                .For(x => x.IsSkeleton)
                .To((SupportRootViewModel vm) => vm.Master.State)
                .WithConversion(new AnyExpressionConverter<PageStateType, bool>(x => x == PageStateType.Loading));

            set.Bind(ticketsAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.Master.TicketsCollection);

            set.Bind(ticketsAdapter)
                .For(x => x.ItemClick)
                .To(vm => vm.Master.TicketTapCommand);

            // Passes the Master's load-more flag to the adapter, alongside the
            // InfiniteScrollListener that OnCreate attaches to the same list.
            set.Bind(ticketsAdapter)
                .For(x => x.IsPossibleToLoadMore)
                .To(vm => vm.Master.IsPossibleToLoadMore);

            // Visible only in the Error state. Every other state maps to Invisible rather than
            // Gone, so the button keeps its space, which matters because the list's bottom padding
            // in OnCreate includes the button's height.
            set.Bind(newRequest)
                .For(x => x.Visibility)
                .To(vm => vm.Master.State)
                .WithConversion(new AnyExpressionConverter<PageStateType, ViewStates>(x => x == PageStateType.Error
                    ? ViewStates.Visible
                    : ViewStates.Invisible));

            set.Bind(newRequest)
               .For(x => x.Text)
               .ToTranslation("SupportTickets.NewRequest.Pad");

            set.Bind(FindViewById<TextView>(Resource.Id.support_select_conversation_title))
                .For(x => x.Text)
                .ToTranslation("SupportTickets.SelectConversation.Title");

            // Same skeleton rule as the tickets list, driven by Detail.State instead of
            // Master.State.
            set.Bind(new SkeletonRecyclerViewMediator(commentsList, commentsSkeletonAdapter, commentsAdapter))
                .For(x => x.IsSkeleton)
                .To(vm => vm.Detail.State)
                .WithConversion(new AnyExpressionConverter<PageStateType, bool>(x => x == PageStateType.Loading));

            // GroupedItemsSource rather than ItemsSource, so the adapter receives the comments as
            // groups.
            set.Bind(commentsAdapter)
                .For(x => x.GroupedItemsSource)
                .To(vm => vm.Detail.Comments);

            // The same Detail.Comment value also drives the send button state in the subscription
            // below; an empty string keeps the button disabled.
            set.Bind(input.InputText)
                .For(x => x.Text)
                .To(vm => vm.Detail.Comment);

            // The inverting converter disables typing while a message is being sent:
            // IsSendingMessage true gives Enabled false.
            set.Bind(input.InputText)
                .For(x => x.Enabled)
                .To(vm => vm.Detail.IsSendingMessage)
                .WithConversion(new AnyExpressionConverter<bool, bool>(x => !x));

            set.Bind(input.AddAttachment)
                .For(x => x.BindClick())
                .To(vm => vm.Detail.AddAttachmentCommand);

            // Only TicketSelected shows the attachment button; NewRequest, NoTicketSelected and
            // any other state map to Gone.
            set.Bind(input.AddAttachment)
                .For(x => x.Visibility)
                .To(vm => vm.Detail.DetailState)
                .WithConversion(new AnyExpressionConverter<SupportDetailState, ViewStates>(x =>
                    x == SupportDetailState.TicketSelected ? ViewStates.Visible : ViewStates.Gone));

            set.Bind(input.SendMessage)
                .For(x => x.BindClick())
                .To(vm => vm.Detail.SendMessageCommand);

            // Activates the whole set. The subscriptions below are added to Subscriptions. One
            // subscription shows the comment box only in NewRequest or TicketSelected, and only if
            // the ticket is not Solved or Closed; a null ticket counts as open. The final entry
            // clears the window-insets listener installed in OnCreate when it is disposed.
            set.Apply();

            /// ********************************************************
            /// ViewState and ViewModel state bindings
            /// ********************************************************

            Subscriptions.AddRange(new[]
            {
                // Toggles which layout is shown, no tickets or tickets list
                ViewModel.WhenValueChanged(x => x.Master.State)
                    .Subscribe(x =>
                    {
                        // Evaluated only when Master.State changes, reading the collection at that
                        // moment. Empty with Content gives noTickets true, so the no-conversation
                        // layout shows and the list is Gone. Empty with Loading gives false, so
                        // the list stays visible and its skeleton can be seen.
                        var noTickets = !ViewModel.Master.TicketsCollection.Any() && x != PageStateType.Loading;
                        noConversationLayout.Visibility = noTickets
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                        // The two layouts are always set opposite to each other, so exactly one of
                        // them is visible.
                        ticketsList.Visibility = noTickets
                            ? ViewStates.Gone
                            : ViewStates.Visible;
                    }),

                // Brings to the bottom of the list when new messages is added
                Observable
                    .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => ViewModel.Detail.Comments.CollectionChanged += h,
                        h => ViewModel.Detail.Comments.CollectionChanged -= h)
                    .Subscribe(e =>
                    {
                        // Only additions scroll; removals, moves, replacements and resets leave
                        // the scroll position alone.
                        if (e.EventArgs.Action != NotifyCollectionChangedAction.Add)
                        {
                            return;
                        }

                        // Scrolls to the last adapter item so the newest comment is in view.
                        commentsList.ScrollToPosition(commentsAdapter.ItemCount - 1);
                    }),

                // When user taps on ticket or creates a new ticket, thus comment box is shown or hidden
                ViewModel.WhenAnyValue(x => x.Detail.Ticket, x => x.Detail.DetailState)
                    .Subscribe(x => input.Layout!.Visibility = x.Item2 == SupportDetailState.NewRequest || x.Item2 == SupportDetailState.TicketSelected
                        ? x.Item1?.Status is not (TicketStatusType.Solved or TicketStatusType.Closed) ? ViewStates.Visible : ViewStates.Gone
                        : ViewStates.Gone),

                ViewModel.WhenAnyValue(x => x.Detail.IsAddingAttachment,
                        x => x.Detail.IsSendingMessage,
                        x => x.Detail.Comment,
                        x => x.Detail.IsCreatingNewTicket,
                        x => x.Detail.DetailState,
                        (IsAddingAttachment, IsSendingMessage, Comment, _, _) =>
                            (IsAddingAttachment, IsSendingMessage, Comment, ViewModel.Detail.IsCreatingNewTicketActive))
                    .Subscribe(x =>
                    {
                        // Item1 is IsAddingAttachment and Item2 is IsSendingMessage. An attachment
                        // in progress shows Loading, a send in progress disables the button, and
                        // otherwise it is Default.
                        input.AddAttachment.State = x.Item1
                            ? ButtonState.Loading
                            : x.Item2
                                ? ButtonState.Disabled
                                : ButtonState.Default;

                        // Loading wins over Disabled. For example, sending false, new ticket
                        // active false, no attachment in progress and Comment "hi" gives Default.
                        // The same with Comment "" gives Disabled. IsCreatingNewTicket and
                        // DetailState are watched only to re-trigger this, and the fourth item is
                        // read from IsCreatingNewTicketActive instead.
                        input.SendMessage.State = x.Item2 || x.Item4
                            ? ButtonState.Loading
                            : x.Item1 || string.IsNullOrEmpty(x.Item3)
                                ? ButtonState.Disabled
                                : ButtonState.Default;
                    }),

                // Jumps to the last comment when the comments are loaded
                ViewModel.WhenAnyValue(x => x.Detail.State)
                    .Where(x => x == PageStateType.Content)
                    .Subscribe(_ =>
                    {
                        // Fires each time Detail.State becomes Content, so after comments finish
                        // loading the list jumps to the last comment.
                        commentsList.ScrollToPosition(commentsAdapter.ItemCount - 1);
                    }),

                // Toggles which layout is shown, select conversation or open conversation
                ViewModel.WhenAnyValue(x => x.Detail.State, x => x.Detail.DetailState)
                    .Subscribe(_ =>
                        selectConversationLayout.Visibility = ViewModel.Detail is { DetailState: SupportDetailState.NoTicketSelected, State: not PageStateType.Loading }
                            ? ViewStates.Visible
                            : ViewStates.Gone),

                // Shows or hides keyboard when draft is loaded
                ViewModel.Detail.OpenDraftCommand.Subscribe(_ =>
                {
                    // When the draft is not for a new ticket, focus goes to the comment box with
                    // the keyboard open; when it is for a new ticket, the keyboard is hidden.
                    if (!ViewModel.Detail.IsCreatingNewTicket)
                    {
                        this.ShowKeyboard(input.InputText);
                        // Places the cursor after the existing draft text; a null Text gives
                        // position 0.
                        input.InputText!.SetSelection(input.InputText.Text?.Length ?? 0);
                    }
                    else
                    {
                        // The subscription that follows also hides the keyboard whenever a ticket
                        // is opened, either from a push tap (non-null values only) or from
                        // OpenTicketCommand. Failures from the root, Detail and Master
                        // interactions all route to OnViewInteractionFailure.
                        this.HideKeyboard(input.InputText);
                    }
                }),

                // Hides keyboard when ticked is open
                Observable.Merge(ViewModel.Detail
                    .LoadTicketFromPushTapCommand
                    .WhereNotNull()
                    .Select(_ => Unit.Default),
                    ViewModel.Detail.OpenTicketCommand.Select(_ => Unit.Default))
                    .Subscribe(_ => this.HideKeyboard(input.InputText)),

                /// ********************************************************
                /// Handling ViewInteractions
                /// ********************************************************

                Observable
                    .FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(
                        h => ViewModel.ViewInteraction.RequestedFailure += h,
                        h => ViewModel.ViewInteraction.RequestedFailure -= h)
                    .Subscribe(e => OnViewInteractionFailure(e.EventArgs)),

                Observable
                    .FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(
                        h => ViewModel.Detail.ViewInteraction.RequestedFailure += h,
                        h => ViewModel.Detail.ViewInteraction.RequestedFailure -= h)
                    .Subscribe(e => OnViewInteractionFailure(e.EventArgs)),

                Observable
                    .FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(
                        h => ViewModel.Master.ViewInteraction.RequestedFailure += h,
                        h => ViewModel.Master.ViewInteraction.RequestedFailure -= h)
                    .Subscribe(e => OnViewInteractionFailure(e.EventArgs)),

                Observable
                    .FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(
                        h => ViewModel.Detail.CommentAddInteraction.RequestedSuccess += h,
                        h => ViewModel.Detail.CommentAddInteraction.RequestedSuccess -= h)
                    .Subscribe(_ => commentsList.ScrollToPosition(commentsAdapter.ItemCount - 1)),

                Observable
                    .FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.SupportPushTicketSelectedResult>>, MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.SupportPushTicketSelectedResult>>(
                        h => ViewModel.Master.PushTicketSelectedInteraction.RequestedSuccess += h,
                        h => ViewModel.Master.PushTicketSelectedInteraction.RequestedSuccess -= h)
                    .Subscribe(e => ticketsList.SmoothScrollToPosition(e.EventArgs.Value.Index)),

                // Removes the window insets listener
                Disposable.Create(() => ViewCompat.SetOnApplyWindowInsetsListener(Window.DecorView.RootView, null))
            });
        }

        /// <summary>
        /// Called when the activity is first created.
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle? bundle)
        {
            // Runs first because ViewModel is read on the following lines.
            base.OnCreate(bundle);

            // Initialises the view model
            ViewModel.Master.ViewCreated();
            // Each lifecycle hook in this activity is forwarded to both child view models,
            // starting here with creation.
            ViewModel.Detail.ViewCreated();

            // Set the current control layout
            SetContentView(Resource.Layout.support);

            ShouldMonitorNetworkConnection = true;

            Snackbar = FindViewById<CustomSnackbar>(Resource.Id.snackbar);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
            // The title is read once from TextProvider here rather than bound, so it is not
            // refreshed if the text changes later.
            Toolbar!.Title = ViewModel.TextProvider.GetText("SupportTickets.Title");

            // These lookups assume the ids exist in the support layout; a missing id yields null
            // and fails later at first use rather than here.
            var conversationLayout = FindViewById<ConstraintLayout>(Resource.Id.conversation_layout);
            var noConversationLayout = FindViewById<ConstraintLayout>(Resource.Id.no_conversations);
            var selectConversationLayout = FindViewById<ConstraintLayout>(Resource.Id.select_conversation);
            var ticketsList = FindViewById<MvxRecyclerView>(Resource.Id.tickets_list);
            var newRequest = FindViewById<MaterialButton>(Resource.Id.new_request);
            var commentsList = FindViewById<MvxRecyclerView>(Resource.Id.comments_list);

            // The five comment-box views are found once here and shared by the insets listener,
            // the config-change callback and AddBindings.
            var input = new CommentInput(FindViewById<ConstraintLayout>(Resource.Id.input_layout),
                FindViewById<TextInputLayout>(Resource.Id.input_comment),
                FindViewById<TextInputEditText>(Resource.Id.comment),
                FindViewById<ExtendedButton>(Resource.Id.add_attachment),
                FindViewById<ExtendedButton>(Resource.Id.send_message));

            // Calculates the initial bottom padding of tickets list
            var ticketsPaddingBottom = (
                Resources!.GetDimensionPixelSize(Resource.Dimension.inbox_new_request_div_bottom),
                0
            );
            // Stays null until the first insets callback, which captures the input layout's
            // original bottom margin so keyboard offsets are always added to that base.
            int? defaultInputLayoutMarginBottom = null;

            // Posted so it runs after layout, when the new-request button has a measured height.
            conversationLayout.Post(() =>
            {
                // Item1 is the dimension-only padding and Item2 adds the button's full height. For
                // example a 16px dimension and a 48px button give Item2 = 64. Item2 is used while
                // the keyboard is hidden.
                ticketsPaddingBottom.Item2 = ticketsPaddingBottom.Item1 + newRequest.FullHeight();
                ticketsList.SetPadding(ticketsList.PaddingLeft, ticketsList.PaddingTop, ticketsList.PaddingRight,
                    ticketsPaddingBottom.Item2);

                // Set max lines amount for the input according to orientation
                input.InputText!.SetMaxLines(Resources!.GetInteger(Resource.Integer.support_comment_input_max_lines));
            });

            // Since the activity is not recreated on rotation, the max-lines integer is re-read
            // after each configuration change so an orientation-specific resource value takes
            // effect.
            conversationLayout.AddConfigChangedView((_) =>
            {
                // Set max lines amount for the input according to orientation
                input.InputText!.SetMaxLines(Resources!.GetInteger(Resource.Integer.support_comment_input_max_lines));
            });

            /// ********************************************************
            /// Tickets collection init
            /// ********************************************************

            var ticketsAdapter = new SupportMasterTicketsAdapter((IMvxAndroidBindingContext)BindingContext)
            {
                ItemTemplateSelector = new MultipleTemplateSelector<SupportSelectableItem>(item =>
                    item is DraftTicketItemViewModel
                        ? Resource.Layout.item_support_ticket_draft
                        : Resource.Layout.item_support_ticket)
            };
            
            // The skeleton reuses the normal ticket item layout so placeholders match real rows.
            var skeletonAdapter = new SkeletonAdapter(Resource.Layout.item_support_ticket);

            var linearLayoutManager = new LinearLayoutManagerWrapper(this, LinearLayoutManager.Vertical, false);
            // Shares the same layout manager as the list, and uses it together with
            // LoadMoreTicketsCommand.
            var ticketsScrollListener = new InfiniteScrollListener(linearLayoutManager,
                ViewModel.Master.LoadMoreTicketsCommand);

            ticketsList.SetLayoutManager(linearLayoutManager);
            ticketsList.SetAdapter(ticketsAdapter);
            ticketsList.AddItemDecoration(
                new ItemSeparatorDecoration(Resources!.GetDimensionPixelSize(Resource.Dimension.separator_width), LinearLayoutManager.Vertical));
            // Added after the adapter and decoration, so the whole list setup is in place before
            // scrolling events arrive.
            ticketsList.AddOnScrollListener(ticketsScrollListener);

            newRequest.SetOnClickListener(new DefaultClickListener(_ =>
            {
                // The command runs only once Execute() is subscribed to; after it emits, the list
                // scrolls smoothly to the top.
                ViewModel.Master.NewRequestCommand.Execute().Subscribe(_ => ticketsList.SmoothScrollToPosition(0));
            }));

            /// ********************************************************
            /// Comments collection init
            /// ********************************************************

            var commentsAdapter = new TicketCommentsAdapter(Mvx.IoCProvider!.Resolve<ILogger<TicketCommentsAdapter>>())
            {
                ItemTemplateSelector = new MultipleTemplateSelector<TicketCommentItemViewModel>(x =>
                    x.IsReceived
                        ? Resource.Layout.item_ticket_comment_received
                        : Resource.Layout.item_ticket_comment_sent)
            };

            // Separate skeleton adapter for comments, passed to AddBindings with the real adapter
            // so the mediator can switch between them.
            var skeletonAdapterComment = new TicketCommentsSkeletonAdapter();

            commentsList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
            // The spacing above each comment depends on IsFirstInGroup: the first comment of a
            // group gets the ticket_comment_separator_height_last dimension, others get
            // separator_width.
            commentsList.AddItemDecoration(new ConditionalItemSeparatorDecoration<TicketCommentItemViewModel>(LinearLayoutManager.Vertical,
                    x => Resources!.GetDimensionPixelSize(x.IsFirstInGroup
                        ? Resource.Dimension.ticket_comment_separator_height_last
                        : Resource.Dimension.separator_width),
                    Mvx.IoCProvider!.Resolve<ILogger<ConditionalItemSeparatorDecoration<TicketCommentItemViewModel>>>()));
            commentsList.SetAdapter(commentsAdapter);

            /// ********************************************************
            /// Monitors window insets changes (such as keyboard appears)
            /// ********************************************************

            this.Window!.SetSoftInputMode(Build.VERSION.SdkInt < BuildVersionCodes.R
                ? SoftInput.AdjustResize
                : SoftInput.AdjustNothing);

            // The soft-input mode set above is AdjustResize below Android 11 (R) and AdjustNothing
            // from R on. This listener repositions the views from the IME inset itself, and the
            // disposable added in AddBindings removes it again.
            ViewCompat.SetOnApplyWindowInsetsListener(Window.DecorView.RootView,
                new DefaultOnApplyWindowInsetsListener((_, windowInsets) =>
                {
                    var keyboardIsVisible = windowInsets.IsVisible(WindowInsetsCompat.Type.Ime());

                    // Calculates the keyboard height and sets necessary paddings
                    var keyboardPadding = keyboardIsVisible
                        ? windowInsets.GetInsets(WindowInsetsCompat.Type.Ime()).Bottom - 
                          windowInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom
                        : 0;

                    // keyboardPadding is the IME bottom inset minus the system-bar bottom inset,
                    // or 0 when the keyboard is hidden. For example IME 900 and bar 120 give 780.
                    // While the keyboard is shown the button height is dropped, giving Item1 +
                    // 780; when hidden the padding returns to Item2.
                    ticketsList.SetPadding(ticketsList.PaddingLeft,
                        ticketsList.PaddingTop,
                        ticketsList.PaddingRight,
                        keyboardIsVisible ? ticketsPaddingBottom.Item1 + keyboardPadding : ticketsPaddingBottom.Item2);

                    // MarginBottom = (DefaultMarginBottom + keyboard height) and bottom navigation bar height
                    var inputLayoutParams = (ConstraintLayout.LayoutParams)input.Layout!.LayoutParameters!;
                    // The first call stores the current margin in defaultInputLayoutMarginBottom;
                    // later calls reuse it, so offsets do not pile up. For example a default of 24
                    // gives 804 with the keyboard at 780, and 24 again once it closes.
                    inputLayoutParams.BottomMargin = (defaultInputLayoutMarginBottom ?? (defaultInputLayoutMarginBottom = inputLayoutParams.BottomMargin)!.Value) + keyboardPadding;
                    // Reassigning the layout params is what makes the view apply the changed
                    // margin.
                    input.Layout!.LayoutParameters = inputLayoutParams;
                        
                    // Keeps the latest comment in view after every insets change, such as the
                    // keyboard opening.
                    commentsList.ScrollToPosition(commentsAdapter.ItemCount - 1);
                }));

            // Called only after adapters, decorations and the insets listener are set up, because
            // the bindings and subscriptions refer to all of them.
            AddBindings(ticketsList, skeletonAdapter, ticketsAdapter, newRequest, commentsList,
                skeletonAdapterComment, commentsAdapter, input, noConversationLayout, selectConversationLayout);
            
            // Handles a push notification that launched the activity.
            ProcessPushIntentIfNeeded(Intent!);
        }

        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);

            // New intents delivered to the running instance go through the same push check as the
            // launching intent.
            ProcessPushIntentIfNeeded(intent!);
        }

        private void ProcessPushIntentIfNeeded(Intent intent)
        {
            // Null when there are no extras, -1 when the key is absent; either case is ignored. An
            // extra of 7 passes 7 to the push handler.
            var notificationId = intent.Extras?.GetInt("notificationId", -1);

            if (notificationId.HasValue && notificationId.Value != -1)
            {
                ViewModel.PushNotificationHandler.ProcessPushNotificationTap(notificationId.Value);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // OnStart maps to ViewAppearing on both children.
            ViewModel.Master.ViewAppearing();
            ViewModel.Detail.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // OnResume maps to ViewAppeared on both children.
            ViewModel.Master.ViewAppeared();
            ViewModel.Detail.ViewAppeared();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // OnPause maps to ViewDisappearing on both children.
            ViewModel.Master.ViewDisappearing();
            ViewModel.Detail.ViewDisappearing();
        }

        protected override void OnStop()
        {
            base.OnStop();

            // OnStop maps to ViewDisappeared on both children.
            ViewModel.Master.ViewDisappeared();
            ViewModel.Detail.ViewDisappeared();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // OnDestroy maps to ViewDestroy(true) on both children, after the base class has run.
            ViewModel.Master.ViewDestroy(true);
            ViewModel.Detail.ViewDestroy(true);
        }
    }
}
