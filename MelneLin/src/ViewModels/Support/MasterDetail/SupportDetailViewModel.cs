/*
 * Drives a support ticket detail pane: it either shows one ticket's public comments, grouped into
 * runs by sender, or composes a draft for a new request, and it lets the user send text, attach
 * media and open attachments. Every selection path calls Prepare, which replaces the shared
 * cancellation source so work for the previous ticket is cancelled, then clears comments and
 * stores the ticket. Loads fetch through the tickets service, publish update messages through the
 * messenger and mark the matching push notifications as seen. Sending or attaching updates an
 * existing ticket; with no ticket id it creates one, carrying any pending upload held in
 * _uploadResponse. Draft text is kept in preferences under "SupportDraftComment" when the state
 * changes, when the view disappears, or on iOS when the app is closing.
 */
using MelneLin.Cache;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Media;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Helpers.Interfaces;
using MelneLin.Services.Interfaces;
using AutoMapper;
using MimeTypes;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Business.Interfaces.Zendesk;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.Logging;
using Polly;
using Microsoft.Extensions.Configuration;
using Storage.Interfaces;
using Xamarin.Essentials;

namespace MelneLin.ViewModels.Support.MasterDetail
{
	public partial class SupportDetailViewModel : PageViewModel<SupportDetailViewModel.NavParameter>
	{
		/// <summary>
		/// Body text for comments that carry only attachments, used both in the server request and
		/// in the comment echoed locally.
		/// </summary>
		private const string ATTACHMENTS_BODY_MESSAGE = "Attachments";

		private readonly ITicketsService _ticketsService;
		private readonly IZendeskUploadsService _zendeskUploadsService;
		private readonly IFileProvider _fileProvider;
		private readonly IPlatformFileViewer _fileViewer;
		private readonly IPushNotificationRepository _pushNotificationRepository;
		private readonly IPushNotificationHandler _pushNotificationHandler;
		private readonly IMapper _mapper;
		private readonly IMvxMessenger _mvxMessenger;
		private readonly IMediaService _mediaService;
		private readonly IFileInfoFactory _fileInfoFactory;
		private readonly IXamarinEssentialsPreferences _xamarinEssentialsPreferences;
		private readonly Func<WebClient> _webClientFactory;

		/// <summary>
		/// Mode of the pane; it decides whether drafts are saved, whether attachments can be added
		/// and whether a newly created ticket gets shown.
		/// </summary>
		private SupportDetailState _detailState;
		private String _comment;
		private TicketItemResponse _ticket;
		private Boolean _isAddingAttachment;
		private Boolean _isSendingMessage;
		private Boolean _isCreatingNewTicket;
		/// <summary>
		/// Upload made while no ticket existed; CreateNewTicketAsync sends its token with the new
		/// ticket and then clears it.
		/// </summary>
		private UploadResponse _uploadResponse;

		private readonly ExtendedInteraction<BaseInteractionResult> _commentAddInteraction =
			new ExtendedInteraction<BaseInteractionResult>();

		/// <summary>
		/// Shared by all requests for the current selection. ResetRequestsCancellationToken
		/// replaces it, and disposal sets it to null, which is why CancellationToken falls back to
		/// None.
		/// </summary>
		private CancellationTokenSource _requestsCancellationTokenSource = new CancellationTokenSource();

		public SupportDetailViewModel(
			ITicketsService ticketsService,
			IZendeskUploadsService zendeskUploadsService,
			IFileProvider fileProvider,
			IPlatformFileViewer fileViewer,
			IPushNotificationRepository pushNotificationRepository,
			IPushNotificationHandler pushNotificationHandler,
			IMapper mapper,
			IMvxMessenger mvxMessenger,
			IMediaService mediaService,
			IFileInfoFactory fileInfoFactory,
			Func<WebClient> webClientFactory,
			IMvxLifetime mvxLifetime,
			IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
			IXamarinEssentialsPreferences xamarinEssentialsPreferences,
			IMvxNavigationService navigationService,
			ILogger<SupportDetailViewModel> logger) : base(navigationService, logger)
		{
			_ticketsService = ticketsService;
			_fileProvider = fileProvider;
			_fileViewer = fileViewer;
			_webClientFactory = webClientFactory;
			_pushNotificationRepository = pushNotificationRepository;
			_pushNotificationHandler = pushNotificationHandler;
			_mapper = mapper;
			_mvxMessenger = mvxMessenger;
			_mediaService = mediaService;
			_zendeskUploadsService = zendeskUploadsService;
			_fileInfoFactory = fileInfoFactory;
			_xamarinEssentialsPreferences = xamarinEssentialsPreferences;

			OpenDraftCommand = ReactiveCommand.Create<IList<String>>(OpenDraftAction);
			OpenTicketCommand = ReactiveCommand.Create<TicketItemViewModel>(OpenTicketAction);
			LoadTicketFromPushTapCommand =
				ReactiveCommand.CreateFromTask<ZendeskTicketNewCommentPayload, TicketItemResponse>(
					LoadTicketFromPushTapActionAsync);
			// Attachments can't be added during another upload or while composing a new request.
			AddAttachmentCommand = new MvxAsyncCommand(AddAttachmentActionAsync,
				() => !IsAddingAttachment && DetailState != SupportDetailState.NewRequest);
			// Sending is blocked while a send runs or while a draft's ticket is being created.
			SendMessageCommand = new MvxAsyncCommand(SendMessageActionAsync,
				() => !IsSendingMessage && !IsCreatingNewTicketActive);

			// WhenAnyValue emits the current state at once; Scan turns each state into a
			// (previous, current) pair, and Skip(2) ignores the initial value and the first
			// change. After that, each change saves the draft for the state being left, using
			// Comment as it is at that moment.
			Subscriptions.AddRange(new List<IDisposable>
			{
				Disposable.Create(() =>
				{
					_requestsCancellationTokenSource.Cancel();
					_requestsCancellationTokenSource.Dispose();
					_requestsCancellationTokenSource = null;
				}),

				this.WhenAnyValue(vm => vm.DetailState)
					.Scan((previous: SupportDetailState.NoTicketSelected,
							current: SupportDetailState.NoTicketSelected),
						(previous, current) => (previous.current, current))
					.Skip(2)
					.Subscribe(states => UpdateDraftComment(states.Item1, Comment))
			});

			// On iOS the draft is also saved when the MvvmCross lifetime reports Closing.
			if (xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
			{
				Subscriptions.Add(Observable
					.FromEventPattern<EventHandler<MvxLifetimeEventArgs>, MvxLifetimeEventArgs>(
						h => mvxLifetime.LifetimeChanged += h,
						h => mvxLifetime.LifetimeChanged -= h)
					.Where(x => x.EventArgs.LifetimeEvent == MvxLifetimeEvent.Closing)
					.Subscribe(_ => UpdateDraftComment(DetailState, Comment)));
			}
		}

		public MvxObservableCollection<TicketCommentGroupItemViewModel> Comments { get; } =
			new MvxObservableCollection<TicketCommentGroupItemViewModel>();

		public ReactiveCommand<IList<String>, Unit> OpenDraftCommand { get; }

		public ReactiveCommand<TicketItemViewModel, Unit> OpenTicketCommand { get; set; }

		public ReactiveCommand<ZendeskTicketNewCommentPayload, TicketItemResponse> LoadTicketFromPushTapCommand { get; }

		public IMvxAsyncCommand AddAttachmentCommand { get; }

		public IMvxAsyncCommand SendMessageCommand { get; }

		#region Properties

		public String Comment
		{
			get => _comment;
			set => SetProperty(ref _comment, value);
		}

		public SupportDetailState DetailState
		{
			get => _detailState;
			private set => SetProperty(ref _detailState, value);
		}

		public TicketItemResponse Ticket
		{
			get => _ticket;
			private set => SetProperty(ref _ticket, value);
		}

		public Boolean IsAddingAttachment
		{
			get => _isAddingAttachment;
			private set => SetProperty(ref _isAddingAttachment, value);
		}

		public Boolean IsSendingMessage
		{
			get => _isSendingMessage;
			private set => SetProperty(ref _isSendingMessage, value);
		}

		public Boolean IsCreatingNewTicket
		{
			get => _isCreatingNewTicket;
			private set => SetProperty(ref _isCreatingNewTicket, value);
		}

		public IExtendedInteraction<BaseInteractionResult> CommentAddInteraction => _commentAddInteraction;

		/// <summary>
		/// Token of the current request source, or None once disposal has nulled the source.
		/// </summary>
		public CancellationToken CancellationToken => _requestsCancellationTokenSource?.Token ?? CancellationToken.None;

		/// <summary>
		/// True only while the new ticket for a draft is being created.
		/// </summary>
		public Boolean IsCreatingNewTicketActive =>
			DetailState == SupportDetailState.NewRequest && IsCreatingNewTicket;

		#endregion

		#region Public Methods

		/// <summary>
		/// Ticket must already be set, since its Id is read. The id and token are captured first so
		/// both reloads target the same ticket; the ticket refresh runs in the background without
		/// being awaited, and the returned task follows only the comment reload.
		/// </summary>
		public Task ProcessPushAsync()
		{
			return PerformAsync(new SupportDetailViewModelHandledActionBuilder()
				.SetAction(() =>
				{
					Int64 ticketId = Ticket.Id;
					CancellationToken token = CancellationToken;
					PerformAsync(new SupportDetailViewModelHandledActionBuilder(false)
						.SetAction(() => LoadTicketAndPublishAsync(ticketId, token))
						.Build());
					return LoadCommentsAndMarkAsSeenAsync(ticketId, token);
				})
				.Build());
		}

		/// <summary>
		/// Resetting the token first makes loads still running for the old ticket see cancellation,
		/// so their continuations leave State alone.
		/// </summary>
		public override void Prepare(NavParameter parameter)
		{
			base.Prepare(parameter);

			ResetRequestsCancellationToken();

			Comments.Clear();
			Comment = null;
			Ticket = parameter?.Ticket;
		}

		public override void ViewDisappeared()
		{
			base.ViewDisappeared();
			// Persists the draft only when leaving a new request; other states are ignored by
			// UpdateDraftComment.
			UpdateDraftComment(DetailState, Comment);
		}

		#endregion

		#region Actions

		/// <summary>
		/// Prepare clears Comment, so the stored draft is restored only after it runs.
		/// </summary>
		private void OpenDraftAction(IList<String> emails)
		{
			DetailState = SupportDetailState.NewRequest;
			Prepare(new NavParameter(emails));
			State = PageStateType.Content;
			Comment = _xamarinEssentialsPreferences.GetPreference("SupportDraftComment", null);
		}

		private void OpenTicketAction(TicketItemViewModel item)
		{
			// Setting DetailState before Prepare lets the state observer save a draft being left
			// while Comment still holds its text.
			DetailState = SupportDetailState.TicketSelected;
			Prepare(new NavParameter(item.Item));

			CancellationToken cancellationToken = CancellationToken;

			// The comments load shows Loading and returns to Content only if no newer selection
			// cancelled the token in the meantime.
			var tasks = new List<Task>
			{
				PerformAsync(new SupportDetailViewModelHandledActionBuilder()
					.SetAction(() =>
					{
						State = PageStateType.Loading;
						return LoadCommentsAndMarkAsSeenAsync(item.Item.Id, cancellationToken);
					})
					.Build())
					.ContinueWith(_ =>
					{
						if (cancellationToken.IsCancellationRequested)
						{
							return;
						}

						State = PageStateType.Content;
					})
			};

			// A positive badge also starts a background reload of the ticket, whose fresh copy is
			// published to other listeners.
			if (item.BadgeCount > 0)
			{
				tasks.Add(PerformAsync(new SupportDetailViewModelHandledActionBuilder(false)
					.SetAction(() => LoadTicketAndPublishAsync(item.Item.Id, cancellationToken))
					.Build()));
			}

			Task.WhenAll(tasks);
		}

		/// <summary>
		/// Fetches and publishes the ticket named in a tapped push, then selects it. Prepare resets
		/// the token, so cancellationToken is read again afterwards to match the new source. If the
		/// fetch fails or is cancelled, ticket stays null and only the page state is restored.
		/// Comment loading isn't awaited, so the ticket is returned before the comments arrive.
		/// </summary>
		private async Task<TicketItemResponse> LoadTicketFromPushTapActionAsync(ZendeskTicketNewCommentPayload payload)
		{
			TicketItemResponse ticket = null;

			// Cancels whatever the previous selection was still loading.
			ResetRequestsCancellationToken();

			CancellationToken cancellationToken = CancellationToken;

			await PerformAsync(new SupportDetailViewModelHandledActionBuilder()
				.SetAction(async () =>
				{
					State = PageStateType.Loading;

					await LoadTicketAndPublishAsync(payload.TicketId, cancellationToken);

					DetailState = SupportDetailState.TicketSelected;
					ticket = Ticket;
					Prepare(new NavParameter(ticket));
					cancellationToken = CancellationToken;
				})
				.Build());

			// When the load was cancelled, State is left for the newer selection to set.
			if (ticket != null && !cancellationToken.IsCancellationRequested)
			{
				PerformAsync(new SupportDetailViewModelHandledActionBuilder()
					.SetAction(() => LoadCommentsAndMarkAsSeenAsync(payload.TicketId, cancellationToken))
					.Build())
					.ContinueWith(_ =>
					{
						if (cancellationToken.IsCancellationRequested)
						{
							return;
						}

						State = PageStateType.Content;
					});
			}
			else if (!cancellationToken.IsCancellationRequested)
			{
				State = PageStateType.Content;
			}

			return ticket;
		}

		private async Task LoadTicketAndPublishAsync(Int64 ticketId, CancellationToken token)
		{
			// Replaces Ticket with the server copy and broadcasts it.
			Ticket = (await _ticketsService.GetTicketAsync(ticketId, token)).Ticket;
			_mvxMessenger.Publish(new ZendeskTicketUpdatedMessage(this, Ticket));
		}

		/// <summary>
		/// Clearing first keeps comments from an earlier ticket out of the list; notifications are
		/// marked seen only after loading finished without an exception.
		/// </summary>
		private async Task LoadCommentsAndMarkAsSeenAsync(Int64 ticketId, CancellationToken token)
		{
			Comments.Clear();
			await LoadCommentsAsync(ticketId, token);

			MarkAsSeenPushNotifications(ticketId);
		}

		private async Task LoadCommentsAsync(Int64 ticketId, CancellationToken token)
		{
			// The cache key holds the ticket id, e.g. ZendeskTicket_42_Comments for ticket 42.
			var policy = FallbackToCachePolicyFactory.Create<TicketCommentsResponse>(
				_ => $"ZendeskTicket_{ticketId}_Comments");
			TicketCommentsResponse response = await policy.ExecuteAsync(token =>
				_ticketsService.GetTicketCommentsAsync(ticketId, token), token);

			// Only comments whose IsPublic is exactly true are kept; null counts as not public.
			TicketCommentItemResponse[] commentsResponse = response?.Comments
				?.Where(x => x.IsPublic == true)
				.ToArray();

			if (commentsResponse == null || commentsResponse.Length == 0)
			{
				return;
			}

			// The response order is reversed, then consecutive comments with the same IsReceived
			// are merged into one group; e.g. received, received, sent, received becomes three
			// groups [r, r], [s], [r].
			Comments.AddRange(commentsResponse
				.Reverse()
				.Select(ConvertCommentResponseToViewModel)
				.GroupWhile((prev, next) => prev.IsReceived == next.IsReceived)
				.Select(items => new TicketCommentGroupItemViewModel(items))
			);
		}

		/// <summary>
		/// Marks the unseen notifications of this ticket as seen.
		/// </summary>
		private void MarkAsSeenPushNotifications(Int64 ticketId)
		{
			// Each unseen notification is mapped to a new-comment payload and kept only when its
			// TicketId matches; a missing payload gives null, which never equals the id. A null
			// repository result passes null to the handler.
			_pushNotificationHandler.MarkAsSeenPushNotifications(
				_pushNotificationRepository
					.GetUnseenNotifications()
					?.Select(x => _mapper.Map<PushNotification<ZendeskTicketNewCommentPayload>>(x))
					.Where(x => x.Payload?.TicketId == ticketId)
					.Select(x => x.Identifier)
					.ToArray());
		}

		private Task AddAttachmentActionAsync()
		{
			return PerformAsync(new SupportDetailViewModelHandledActionBuilder()
				.SetAction(async () =>
				{
					// Ticket id and token are captured before the picker awaits, so a later
					// selection change can't redirect the upload.
					Int64? ticketId = _ticket?.Id;
					CancellationToken cancellationToken = CancellationToken;

					IsAddingAttachment = true;
					MediaFile[] mediaFiles = (await _mediaService.ChooseMediaAsync())?.Where(x => x != null).ToArray();

					// Nothing picked, or the selection changed; the continuation still resets
					// IsAddingAttachment.
					if (mediaFiles == null ||
						mediaFiles.Length <= 0 ||
						cancellationToken.IsCancellationRequested)
					{
						return;
					}

					Boolean isUploadConfirmed = await DialogService.ShowDialogAsync(new DialogConfig(
						TextProvider.GetText("Support.TicketAttachmentUploadDialog.Title"),
						TextProvider.GetText("Support.TicketAttachmentUploadDialog.Message"),
						TextProvider.GetText("Support.TicketAttachmentUploadDialog.PositiveButton"),
						TextProvider.GetText("Common.Cancel")));

					if (!isUploadConfirmed || cancellationToken.IsCancellationRequested)
					{
						return;
					}

					// 52428800 bytes is 50 MiB (50 × 1024 × 1024); larger files are dropped.
					var filesInfo = mediaFiles
						.Select(x => (File: x, FileInfo: _fileInfoFactory.Create(x.Filepath)))
						.Where(x => x.FileInfo.Length <= 52428800L)
						.ToArray();

					// One message covers all oversized files; the rest are still uploaded.
					if (mediaFiles.Length > filesInfo.Length)
					{
						ViewInteractionLocal.Raise(new BaseInteractionResult(false)
						{
							ErrorMessage = TextProvider.GetText("Support.TicketAttachment.TooBigMessage")
						});
					}

					// Empty files are skipped without a message.
					MediaFile[] filesToUpload = filesInfo
						.Where(f => f.FileInfo.Length > 0)
						.Select(f => f.File)
						.ToArray();

					if (filesToUpload is null || filesToUpload.Length == 0)
					{
						return;
					}

					UploadResponse uploadResponse = null;

					// Each upload sends the token from the previous response, so the first file
					// goes with a null token and later files reuse the returned token; only the
					// last response's token is attached to the comment.
					foreach (MediaFile media in filesToUpload)
					{
						await using (var memoryStream = new MemoryStream())
						{
							// The whole file is read into memory before uploading.
							await (await media.OpenAsync()).CopyToAsync(memoryStream);
							byte[] data = memoryStream.ToArray();

							uploadResponse = await _zendeskUploadsService.UploadFilesAsync(new UploadRequest
							{
								Data = data,
								Token = uploadResponse?.Upload?.Token,
								FileName = media.Filename
							}, cancellationToken);
						}
					}

					TicketResponse newTicketResponse = null;

					// With a known positive id, the attachments are posted as a comment on that
					// ticket; otherwise they wait for the ticket created later.
					if (ticketId.HasValue && ticketId > 0)
					{
						newTicketResponse = await _ticketsService.UpdateTicketAsync(ticketId.Value, new CreateTicketRequest
						{
							Ticket = new CreateTicketData
							{
								Comment = new CreateTicketComment
								{
									AuthorId = UserContext.ZendeskUser.Id,
									Body = ATTACHMENTS_BODY_MESSAGE,
									Uploads = new[] { uploadResponse.Upload.Token }
								}
							}
						}, cancellationToken);
					}

					// No update was made, so the upload is kept for CreateNewTicketAsync and the
					// user is told the files were added.
					if (newTicketResponse is null)
					{
						_uploadResponse = uploadResponse;
						await DialogService.ShowDialogAsync(new DialogConfig(
							TextProvider.GetText("Support.AddAttachmentsSuccessfulDialog.Title"),
							TextProvider.GetText("Support.AddAttachmentsSuccessfulDialog.Message"),
							TextProvider.GetText("Common.Dialog.PositiveButton")));
					}
					else
					{
						_mvxMessenger.Publish(new ZendeskTicketUpdatedMessage(this, newTicketResponse.Ticket));
						// The comment is echoed locally instead of reloading the list from the
						// server.
						AddNewComment(new TicketCommentItemResponse
						{
							Body = ATTACHMENTS_BODY_MESSAGE,
							AuthorId = UserContext.ZendeskUser.Id,
							Attachments = uploadResponse.Upload.Attachments
						});
						_commentAddInteraction.Raise(new BaseInteractionResult(true));
					}
				})
				.Build())
				.ContinueWith(_ => IsAddingAttachment = false);
		}

		private Task SendMessageActionAsync()
		{
			return PerformAsync(new ViewModelHandledAction.Builder()
				.SetAction(async () =>
				{
					IsSendingMessage = true;

					// Text and ticket id are captured before any await.
					String comment = Comment;
					Int64? ticketId = _ticket?.Id;

					if (!ticketId.HasValue || ticketId.Value < 0)
					{
						// Without a ticket id the text goes to a new ticket instead of an update.
						CreateNewTicketAsync();
						return;
					}

						TicketResponse updatedTicketResponse = await _ticketsService.UpdateTicketAsync(ticketId.Value,
						new CreateTicketRequest
						{
							Ticket = new CreateTicketData
							{
								Comment = new CreateTicketComment
								{
									Body = comment,
									AuthorId = UserContext.ZendeskUser.Id
								}
							}
						}, CancellationToken);

					// Other listeners get the updated ticket; the comment is echoed locally and
					// the input is cleared.
					_mvxMessenger.Publish(new ZendeskTicketUpdatedMessage(this, updatedTicketResponse.Ticket));

					AddNewComment(new TicketCommentItemResponse
					{
						Body = comment,
						AuthorId = UserContext.ZendeskUser.Id
					});

					Comment = null;
					_commentAddInteraction.Raise(new BaseInteractionResult(true));
				})
				.SetIsWithInteraction(true)
				.Build())
				.ContinueWith(_ => IsSendingMessage = false);
		}

		private Task CreateNewTicketAsync()
		{
			return PerformAsync(new SupportDetailViewModelHandledActionBuilder()
				.SetAction(async () =>
				{
					// The requester falls back to MaUser's email and name when no Zendesk user is
					// known yet; the CC list comes from the navigation parameter.
					IsCreatingNewTicket = true;

					String comment = Comment;

					var request = new CreateTicketRequest
					{
						Ticket = new CreateTicketData
						{
							Comment = new CreateTicketComment
							{
								Body = comment,
							},
							Requester = new Requester
							{
								Email = UserContext.ZendeskUser?.Email ?? UserContext.MaUser.Email,
								Name = UserContext.ZendeskUser?.Name ?? UserContext.MaUser.Name
							},
							EmailCcs = NavigationParameter?.EmailCcs?.Select(x => new EmailCc { UserEmail = x })
						}
					};

					// A pending upload from AddAttachmentActionAsync is attached to the first
					// comment.
					if (_uploadResponse?.Upload?.Token != null)
						request.Ticket.Comment.Uploads = new[] { _uploadResponse.Upload.Token };

					TicketResponse response = await _ticketsService.CreateTicketAsync(request, base.CancellationToken);

					// With no Zendesk user yet, one is searched and stored through UserService
					// before ZendeskUser.Id is read below.
					if (UserContext.ZendeskUser is null)
					{
						await UserService.SearchAndStoreZendeskUser(base.CancellationToken);
					}

					// Only if the user is still on the draft is the new ticket selected and its
					// comments echoed; otherwise the selection the user moved to is kept.
					if (DetailState == SupportDetailState.NewRequest)
					{
						Ticket = response.Ticket;

						AddNewComment(new TicketCommentItemResponse
						{
							Body = comment,
							AuthorId = UserContext.ZendeskUser.Id
						});

						if (_uploadResponse?.Upload != null)
						{
							AddNewComment(new TicketCommentItemResponse
							{
								Body = ATTACHMENTS_BODY_MESSAGE,
								AuthorId = UserContext.ZendeskUser.Id,
								Attachments = _uploadResponse.Upload.Attachments
							});
						}

						Comment = null;

						DetailState = SupportDetailState.TicketSelected;
						_commentAddInteraction.Raise(new BaseInteractionResult(true));
					}

					// Draft removal, the new-ticket broadcast and clearing the pending upload
					// happen whatever the current state.
					_xamarinEssentialsPreferences.RemovePreference("SupportDraftComment");

					_mvxMessenger.Publish(new ZendeskNewTicketCreatedMessage(this, response.Ticket));
					_uploadResponse = null;
				})
				.Build())
				.ContinueWith(_ => IsCreatingNewTicket = false);
		}

		/// <summary>
		/// Null-conditional calls cover the source being nulled by disposal.
		/// </summary>
		private void ResetRequestsCancellationToken()
		{
			_requestsCancellationTokenSource?.Cancel();
			_requestsCancellationTokenSource?.Dispose();
			_requestsCancellationTokenSource = new CancellationTokenSource();
		}

		/// <summary>
		/// The new comment joins the last group when that group holds a sent comment; otherwise it
		/// opens a new group, matching the runs built by LoadCommentsAsync.
		/// </summary>
		private void AddNewComment(TicketCommentItemResponse response)
		{
			TicketCommentItemViewModel ticketCommentViewModel = ConvertCommentResponseToViewModel(response);

			TicketCommentGroupItemViewModel group = Comments.LastOrDefault();

			if (group != null &&
				group.Any(x => !x.IsReceived))
			{
				group.Add(ticketCommentViewModel);
			}
			else
			{
				Comments.Add(new TicketCommentGroupItemViewModel
				{
					ticketCommentViewModel
				});
			}
		}

		private TicketCommentItemViewModel ConvertCommentResponseToViewModel(TicketCommentItemResponse response)
		{
			// The current Zendesk user's id is passed to each comment view model, so ZendeskUser
			// must be set before converting.
			var responseViewModel = new TicketCommentItemViewModel(response, UserContext.ZendeskUser.Id);
			// Attachment taps go to AttachmentTapActionAsync and are disabled while that
			// attachment is downloading.
			responseViewModel.SetAttachmentsTapCommand(AttachmentTapActionAsync, item => !item.IsDownloading);

			return responseViewModel;
		}

		/// <summary>
		/// Downloads the attachment into the temp folder unless a file with that name is already
		/// there, then opens it with the platform viewer.
		/// </summary>
		private Task AttachmentTapActionAsync(AttachmentItemViewModel item)
		{
			return PerformAsync(new ViewModelHandledAction.Builder()
				.SetAction(async () =>
				{
					using var client = _webClientFactory();
					CancellationToken cancellationToken = CancellationToken;

					DownloadProgressChangedEventHandler progressChangedHandler = null;
					// Each progress event updates the item and checks the token; once cancelled,
					// the handler unhooks itself and stops the download.
					progressChangedHandler = (sender, e) =>
					{
						item.DownloadProgress = e.ProgressPercentage;

						if (cancellationToken.IsCancellationRequested && client != null)
						{
							client.DownloadProgressChanged -= progressChangedHandler;
							client.CancelAsync();
						}
					};
					client.DownloadProgressChanged += progressChangedHandler;

					String tempFolder = Path.GetFullPath(Path.GetTempPath());
					// Path.GetFileName drops directory parts, so attachment 7 named "a/b.pdf"
					// becomes "7_b.pdf".
					String localFilePath = Path.GetFullPath(Path.Combine(
						tempFolder,
						$"{item.Item.Id}_{Path.GetFileName(item.Item.FileName ?? String.Empty)}"));

					// The resolved file must sit directly in the temp folder; otherwise the
					// exception handler shows the cannot-open message.
					if (!String.Equals(Path.GetDirectoryName(localFilePath)?.TrimEnd(Path.DirectorySeparatorChar),
						    tempFolder.TrimEnd(Path.DirectorySeparatorChar), StringComparison.Ordinal))
					{
						throw new InvalidOperationException("Attachment file name is not valid.");
					}

					// A name without an extension gets one from the content type; an unknown type
					// yields an empty string and nothing is added.
					if (string.IsNullOrEmpty(Path.GetExtension(localFilePath)) &&
					    MimeTypeMap.GetExtension(item.Item.ContentType, false) is { } extension &&
					    !string.IsNullOrEmpty(extension))
					{
						localFilePath += extension;
					}

					// An existing file is reused; IsDownloading disables the tap command during
					// the download.
					if (!File.Exists(localFilePath))
					{
						item.IsDownloading = true;
						byte[] fileBytes = await client.DownloadDataTaskAsync(item.Item.ContentUrl);
						await _fileProvider.SaveFileAsync(localFilePath, fileBytes, cancellationToken);
						item.IsDownloading = false;
					}

					await _fileViewer.OpenFileAsync(localFilePath);
				})
				.WithExceptionHandle(c =>
				{
					// Any failure shows one cannot-open message; the continuation resets
					// IsDownloading even after a failure.
					ViewInteractionLocal.Raise(new BaseInteractionResult(false)
					{
						ErrorMessage = TextProvider.GetText("Support.TicketAttachment.CannotOpenError")
					});
					return Task.CompletedTask;
				})
				.Build())
				.ContinueWith(c => item.IsDownloading = false);
		}

		/// <summary>
		/// Only new-request drafts are persisted; empty text removes the stored draft instead of
		/// saving it.
		/// </summary>
		private void UpdateDraftComment(SupportDetailState detailState, String comment)
		{
			if (detailState != SupportDetailState.NewRequest)
			{
				return;
			}

			if (String.IsNullOrEmpty(comment))
			{
				_xamarinEssentialsPreferences.RemovePreference("SupportDraftComment");
				return;
			}

			_xamarinEssentialsPreferences.SetPreference("SupportDraftComment", comment);
		}

		#endregion

		#region Support types

		/// <summary>
		/// The ticket constructor chains to the email one, so EmailCcs is an empty list rather than
		/// null.
		/// </summary>
		public class NavParameter
		{
			public NavParameter(TicketItemResponse ticket) : this()
			{
				Ticket = ticket;
			}

			public NavParameter(IList<String> emails = null)
			{
				EmailCcs = emails ?? new List<String>();
			}

			public IList<String> EmailCcs { get; }

			public TicketItemResponse Ticket { get; }
		}

		/// <summary>
		/// Treats cancellation exceptions as handled no-ops, so loads cancelled by a selection
		/// change raise no error; background ticket reloads pass false.
		/// </summary>
		private class SupportDetailViewModelHandledActionBuilder : ViewModelHandledAction.Builder
		{
			public SupportDetailViewModelHandledActionBuilder(Boolean isWithInteraction = true)
			{
				SetIsWithInteraction(isWithInteraction)
					.WithExceptionHandle<TaskCanceledException>(_ => Task.CompletedTask)
					.WithExceptionHandle<OperationCanceledException>(_ => Task.CompletedTask);
			}
		}

		#endregion
	}
}
