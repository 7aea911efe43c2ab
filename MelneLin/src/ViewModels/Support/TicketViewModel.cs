/*
 * View model for one support ticket screen. It shows either an empty form for a new ticket or the
 * public comments of an existing one, grouped into runs by sender. Prepare takes a ticket or a
 * push payload from the navigation parameter. ViewCreated then loads comments directly, or first
 * fetches the ticket named in the push. The Post* overrides of the base comment flow append
 * locally built comments after creating a ticket, posting a comment or uploading an attachment.
 * Tapped attachments are downloaded to the temp folder and opened with the platform viewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MelneLin.Cache;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Helpers.Interfaces;
using MelneLin.Services.Interfaces;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using Microsoft.Extensions.Logging;
using Storage.Interfaces;
using AutoMapper;
using PushNotification = MelneLin.Definitions.PushNotifications.PushNotification<MelneLin.Definitions.PushNotifications.ZendeskTicketNewCommentPayload>;
using System.Threading;

namespace MelneLin.ViewModels.Support
{
    /// <summary>
    /// The generic argument ties navigation to the nested NavParameter class, so Prepare receives
    /// it typed.
    /// </summary>
    public class TicketViewModel : CommentViewModel<TicketViewModel.NavParameter>
    {
        private readonly ITicketsService _ticketsService;
        private readonly IFileProvider _fileProvider;
        private readonly IPlatformFileViewer _fileViewer;
        private readonly IPushNotificationRepository _pushNotificationRepository;
        private readonly IMapper _mapper;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _mvxMessenger;
        /// <summary>
        /// A factory rather than one client: each attachment tap creates and disposes its own
        /// WebClient with its own progress handler.
        /// </summary>
        private readonly Func<WebClient> _webClientFactory;
        private readonly ExtendedInteraction<BaseInteractionResult> _commentAddInteraction;
        /// <summary>
        /// Backing field read by the commands, LoadCommentsAsync and MarkAsSeenPushNotifications.
        /// It stays null until a ticket is passed in, fetched for a push, or created.
        /// </summary>
        private TicketItemResponse? _ticket;

        public TicketViewModel(ITicketsService ticketsService,
            IZendeskUploadsService zendeskUploadsService,
            IFileProvider fileProvider,
            IPlatformFileViewer fileViewer,
            IPushNotificationRepository pushNotificationRepository,
            IPushNotificationHandler pushNotificationHandler,
            IMapper mapper,
            IUserService userService,
            IMvxMessenger mvxMessenger,
            IMediaService mediaService,
            IDialogService dialogService,
            IFileInfoFactory fileInfoFactory,
            IMvxNavigationService navigationService,
            Func<WebClient> webClientFactory,
            ILogger<TicketViewModel> logger) : base(dialogService, mediaService, ticketsService, zendeskUploadsService, fileInfoFactory, navigationService, logger)
        {
            _ticketsService = ticketsService;

            _fileProvider = fileProvider;
            _fileViewer = fileViewer;
            _webClientFactory = webClientFactory;
            _pushNotificationRepository = pushNotificationRepository;
            PushNotificationHandler = pushNotificationHandler;
            _mapper = mapper;
            _userService = userService;
            _mvxMessenger = mvxMessenger;
            // The lambdas read the field when the command runs, so they use whatever ticket is
            // current then. A null Id is passed while no ticket exists yet.
            AddAttachmentCommand = new MvxAsyncCommand(() => AddAttachmentAsync(_ticket?.Id));
            SendMessageCommand = new MvxAsyncCommand(() => SendMessageAsync(_ticket?.Id));
            Comments = new MvxObservableCollection<TicketCommentGroupItemViewModel>();
            _commentAddInteraction = new ExtendedInteraction<BaseInteractionResult>();
        }

        public IPushNotificationHandler PushNotificationHandler { get; }

        public MvxObservableCollection<TicketCommentGroupItemViewModel> Comments { get; }

        #region Properties

        public TicketItemResponse? Ticket
        {
            get => _ticket;
            set
            {
                // IsNew and Title both derive from the ticket, so they are re-announced only when
                // the value actually changes.
                if (SetProperty(ref _ticket, value))
                {
                    RaisePropertyChanged(nameof(IsNew));
                    RaisePropertyChanged(nameof(Title));
                }
            }
        }
        /// <summary>
        /// A push payload alone also counts as not new, because ProcessPushTapAsync later fetches
        /// the ticket from its TicketId.
        /// </summary>
        public bool IsNew => _ticket is null && PushPayload is null;

        /// <summary>
        /// For ticket 42 the title is "№42". When only a push payload is set, the ticket is still
        /// null and the interpolation yields just "№".
        /// </summary>
        public string Title => !IsNew ? $"№{_ticket?.Id}" : TextProvider.GetText("Support.Ticket.NewTicketTitle");

        public ZendeskTicketNewCommentPayload? PushPayload { get; set; }

        public IExtendedInteraction<BaseInteractionResult> CommentAddInteraction => _commentAddInteraction;
        #endregion Properties

        #region EventHandlers

        /// <summary>
        /// Reloads the comment list in place for the open ticket, then clears PushPayload so the
        /// payload is consumed once.
        /// </summary>
        public async Task ProcessPushAsync()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(() =>
                {
                    Comments.Clear();
                    return LoadCommentsAsync();
                })
                .SetIsWithInteraction(true)
                .Build());

            PushPayload = null;
        }
        /// <summary>
        /// Opening from a notification fetches the ticket by the payload's TicketId first, because
        /// LoadCommentsAsync and the seen-marking both read _ticket.Id.
        /// </summary>
        public async Task ProcessPushTapAsync()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    State = PageStateType.Loading;
                    // PushPayload is dereferenced without a check; ViewCreated calls this only
                    // after confirming it is set.
                    var response = await _ticketsService.GetTicketAsync(PushPayload!.TicketId, CancellationToken);
                    Ticket = response.Ticket;
                    Comments.Clear();
                    await LoadCommentsAsync();
                    // Notifications are marked seen only after the comments have loaded.
                    MarkAsSeenPushNotifications();
                    State = PageStateType.Content;
                })
                .SetIsWithInteraction(true)
                .Build());

            PushPayload = null;
        }
        #endregion EventHandlers

        #region Overrides
        /// <summary>
        /// Either argument may be null; with both null the screen opens as a new ticket.
        /// </summary>
        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);
            Ticket = parameter?.Ticket;
            PushPayload = parameter?.PushPayload;
        }
        /// <summary>
        /// Three paths: a new ticket needs no loading, a push payload fetches the ticket first, and
        /// otherwise the passed ticket's comments are loaded.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();
            if (IsNew)
            {
                return;
            }
            
            if (PushPayload != null)
            {
                ProcessPushTapAsync();
                return;
            }

            // Loading is started with Task.Run and not awaited, so ViewCreated returns immediately
            // while State shows Loading.
            Task.Run(() => PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    State = PageStateType.Loading;
                    await LoadCommentsAsync();
                    MarkAsSeenPushNotifications();
                    State = PageStateType.Content;
                })
                .SetIsWithInteraction(true)
                .Build()));

        }

        protected override async Task PreCreateTicketAsync(CreateTicketRequest request)
        {
            await base.PreCreateTicketAsync(request);

            // Adds the CC addresses from the navigation parameter after the base has filled the
            // request. A missing parameter leaves EmailCcs null.
            request.Ticket.EmailCcs = NavigationParameter?.EmailCcs?.Select(x => new EmailCc { UserEmail = x });
        }

        /// <summary>
        /// After a comment is posted to an existing ticket, the text in Comment is appended locally
        /// as the user's own message instead of reloading from the server.
        /// </summary>
        protected override Task PostUpdateTicketAsync(TicketResponse ticket)
        {
            AddNewComment(new TicketCommentItemResponse()
            {
                Body = Comment,
                AuthorId = UserContext.ZendeskUser.Id,
            });
            _commentAddInteraction.Raise(new BaseInteractionResult(isSuccess: true));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Without a ticket the base handling applies. With one, the uploaded attachments appear as
        /// a local comment whose body is "Attachments".
        /// </summary>
        protected override Task PostAddAttachmentAsync(TicketResponse? ticket, UploadResponse upload)
        {
            if (ticket == null)
            {
                return base.PostAddAttachmentAsync(ticket, upload);
            }

            AddNewComment(new TicketCommentItemResponse()
            {
                Body = "Attachments",
                AuthorId = UserContext.ZendeskUser.Id,
                Attachments = upload.Upload.Attachments
            });
            _commentAddInteraction.Raise(new BaseInteractionResult(isSuccess: true));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The new ticket becomes current, so Title switches to its number. The text and any
        /// uploads are appended as local comments, and other view models are told through the
        /// messenger.
        /// </summary>
        protected override async Task PostCreateTicketAsync(TicketResponse ticket, UploadResponse? uploadResponse)
        {
            Ticket = ticket.Ticket;
            // The following lines read UserContext.ZendeskUser.Id, so the user is searched for and
            // stored first when absent.
            if (UserContext.ZendeskUser is null)
            {
                await _userService.SearchAndStoreZendeskUser(CancellationToken);
            }

            AddNewComment(new TicketCommentItemResponse()
            {
                Body = Comment,
                AuthorId = UserContext.ZendeskUser.Id,
            });
            if (uploadResponse != null)
            {
                AddNewComment(new TicketCommentItemResponse()
                {
                    Body = "Attachments",
                    AuthorId = UserContext.ZendeskUser.Id,
                    Attachments = uploadResponse.Upload.Attachments
                }); 
            }
            _mvxMessenger.Publish(new ZendeskNewTicketCreatedMessage(this, Ticket));
        }

        #endregion Overrides

        #region PrivateMethods

        private async Task LoadCommentsAsync()
        {
            // The request goes through a fallback-to-cache policy keyed per ticket; for example,
            // ticket 42 uses the key "ZendeskTicket_42_Comments".
            var responseComments = await FallbackToCachePolicyFactory
                .Create<TicketCommentsResponse>(_ => $"ZendeskTicket_{_ticket.Id}_Comments")
                .ExecuteAsync(token => _ticketsService.GetTicketCommentsAsync(_ticket.Id, token), CancellationToken);

            // Nothing is added when the response or its list is missing or no comment is public.
            // Comments then stays as it was; reloading callers clear it beforehand.
            if (responseComments?.Comments is null || !responseComments.Comments.Any(x => x.IsPublic == true))
            {
                return;
            }

            // Only public comments are shown, in reversed order. GroupWhile gets a predicate
            // comparing neighbours by IsReceived and a factory that wraps models in one group. For
            // received, received, sent, the predicate holds for the first pair and fails for the
            // second.
            Comments.AddRange(responseComments.Comments
                .Where(x => x.IsPublic == true)
                .Reverse()
                .Select(ConvertCommentResponseToViewModel)
                .GroupWhile((prev, next) => prev.IsReceived == next.IsReceived,
                    models =>
                    {
                        var viewModel = new TicketCommentGroupItemViewModel();
                        viewModel.AddRange(models);

                        return viewModel;
                    }));
        }

        /// <summary>
        /// A new local comment is the user's own. It joins the last group if that group holds any
        /// sent comment; otherwise it starts a new group, keeping the sender grouping of
        /// LoadCommentsAsync.
        /// </summary>
        private void AddNewComment(TicketCommentItemResponse response)
        {
            var commentViewModel = ConvertCommentResponseToViewModel(response);

            if (Comments.Any() &&
                Comments.Last().Any(x => x.IsReceived == false))
            {
                Comments.Last().Add(commentViewModel);
                return;
            }

            Comments.Add(new TicketCommentGroupItemViewModel { commentViewModel });
        }

        /// <summary>
        /// Only this ticket's notifications are dismissed: unseen ones are mapped to the
        /// ticket-comment push type, filtered by payload TicketId, and their identifiers passed on.
        /// A null repository result passes null rather than an empty array.
        /// </summary>
        private void MarkAsSeenPushNotifications()
        {
            PushNotificationHandler.MarkAsSeenPushNotifications(
                _pushNotificationRepository
                    .GetUnseenNotifications()
                    ?.Select(x => _mapper.Map<PushNotification>(x))
                    .Where(x => x.Payload?.TicketId == _ticket.Id)
                    .Select(x => x.Identifier)
                    .ToArray());
        }
        /// <summary>
        /// Download-and-open handler for an attachment tile. A failure in any step raises a
        /// localized error on ViewInteractionLocal instead of propagating.
        /// </summary>
        private async Task AttachmentTapAction(AttachmentItemViewModel item)
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    using var client = _webClientFactory();
                    // A local function, so the same delegate can be unsubscribed. Each progress
                    // tick updates the tile and, if the view model's token is cancelled, detaches
                    // itself and cancels the download.
                    void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
                    {
                        item.DownloadProgress = e.ProgressPercentage;
                        if (CancellationToken.IsCancellationRequested && client != null)
                        {
                            client.DownloadProgressChanged -= OnDownloadProgressChanged;
                            client.CancelAsync();
                        }
                    }
                    client.DownloadProgressChanged += OnDownloadProgressChanged;

                    // The attachment Id prefix keeps same-named files from different attachments
                    // apart, and GetFileName drops any directory part of the server name. For
                    // example, Id 7 with "report.pdf" becomes "<temp>/7_report.pdf".
                    var filename = Path.Combine(Path.GetTempPath(), $"{item.Item.Id}_{Path.GetFileName(item.Item.FileName)}");
                    // When the name has no extension, one is taken from the content type. The name
                    // stays unchanged if no mapping exists.
                    if (string.IsNullOrEmpty(Path.GetExtension(filename)))
                    {
                        var extension = MimeTypes.MimeTypeMap.GetExtension(item.Item.ContentType, throwErrorOnFail: false);
                        if (extension != null && !string.IsNullOrEmpty(extension))
                        {
                            filename += extension;
                        }
                    }

                    // An existing temp file is reused, so a later tap opens it without downloading
                    // again.
                    if (!File.Exists(filename))
                    {
                        item.IsDownloading = true;

                        var bytes = await client.DownloadDataTaskAsync(item.Item.ContentUrl);
                        await _fileProvider.SaveFileAsync(filename, bytes, CancellationToken);

                        item.IsDownloading = false;
                    }
                    await _fileViewer.OpenFileAsync(filename);
                })
                .WithExceptionHandle(_ =>
                {
                    ViewInteractionLocal.Raise(new BaseInteractionResult(isSuccess: false)
                    {
                        ErrorMessage = TextProvider.GetText("Support.TicketAttachment.CannotOpenError"),
                    });
                    return Task.CompletedTask;
                })
                .Build());

            // Reset after PerformAsync so the tile is tappable again even when the download failed
            // before the inner reset.
            item.IsDownloading = false;
        }
        private TicketCommentItemViewModel ConvertCommentResponseToViewModel(TicketCommentItemResponse response)
        {
            // The current user's Id is passed so the item can tell the user's own comments from
            // received ones.
            var commentViewModel = new TicketCommentItemViewModel(response, UserContext.ZendeskUser!.Id);
            // The tap command is disabled while the attachment is downloading, so one file is not
            // fetched twice at once.
            commentViewModel.SetAttachmentsTapCommand(AttachmentTapAction, item => !item.IsDownloading);
            return commentViewModel;
        }
        #endregion PrivateMethods

        #region NavigationTypes

        /// <summary>
        /// One constructor per entry path, plus a parameterless one for a new ticket; each starts
        /// with an empty CC list.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(TicketItemResponse ticket) : this()
            {
                Ticket = ticket;
            }

            public NavParameter(ZendeskTicketNewCommentPayload pushPayload) : this()
            {
                PushPayload = pushPayload;
            }
            public NavParameter()
            {
                EmailCcs = new List<string>();
            }

            public TicketItemResponse? Ticket { get; }

            public ZendeskTicketNewCommentPayload? PushPayload { get; }

            /// <summary>
            /// Mutable so callers can add addresses before navigating; PreCreateTicketAsync reads
            /// it to set the new ticket's CCs.
            /// </summary>
            public IList<string> EmailCcs { get; }
        }
        #endregion NavigationTypes
    }
}
