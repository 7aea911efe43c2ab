/*
 * Backs a support page where the user writes a comment and attaches media for a support ticket.
 * AddAttachmentAsync lets the user pick media and confirm, drops files that are too large or
 * empty, and hands the rest to UploadAttachmentsAsync. That method uploads the files one at a
 * time, chaining the upload token. It then either appends them to an existing ticket or keeps the
 * result in UploadResponse until a ticket exists. SendMessageAsync creates a ticket, attaching any
 * kept token through PreCreateTicketAsync, or appends the comment to an existing ticket, and
 * clears the comment and pending upload on success. Virtual hooks let derived view models react
 * after each step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Media;
using MelneLin.Definitions.Models;
using MelneLin.Helpers;
using MelneLin.Helpers.Interfaces;
using MelneLin.Services.Interfaces;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;

namespace MelneLin.ViewModels.Support;

public abstract class CommentViewModel : PageViewModel
{
    private readonly IDialogService _dialogService;
    private readonly IZendeskUploadsService _zendeskUploadsService;

    /// <summary>
    /// 50 * 1024 * 1024 = 52,428,800 bytes. Only files strictly larger than this are rejected, so a
    /// file of exactly this size is still uploaded.
    /// </summary>
    public const int MAX_ONE_FILE_SIZE_IN_BYTES = 50 * 1024 * 1024;

    #region Fields

    /// <summary>
    /// Set true before and false after the awaited PerformAsync in AddAttachmentAsync, so the view
    /// can show progress while the picker, dialog and uploads run.
    /// </summary>
    private bool _isAddingAttachment;
    private bool _isSendingMessage;

    private string _comment;

    #endregion

    #region  Constructor

    protected CommentViewModel(
        IDialogService dialogService,
        IMediaService mediaService,
        ITicketsService ticketsService,
        IZendeskUploadsService zendeskUploadsService,
        IFileInfoFactory fileInfoFactory,
        IMvxNavigationService navigationService,
        ILogger logger)
        : base(navigationService, logger)
    {
        _dialogService = dialogService;
        MediaService = mediaService;
        TicketsService = ticketsService;
        _zendeskUploadsService = zendeskUploadsService;
        FileInfoFactory = fileInfoFactory;
    }

    #endregion

    #region Properties

    protected IMediaService MediaService { get; }

    protected ITicketsService TicketsService { get; }

    protected IFileInfoFactory FileInfoFactory { get; }

    public IMvxAsyncCommand AddAttachmentCommand { get; protected set; }

    public IMvxAsyncCommand SendMessageCommand { get; protected set; }

    public string Comment
    {
        get => _comment;

        set => SetProperty(ref _comment, value);
    }

    public bool IsAddingAttachment
    {
        get => _isAddingAttachment;

        set => SetProperty(ref _isAddingAttachment, value);
    }

    public bool IsSendingMessage
    {
        get => _isSendingMessage;

        set => SetProperty(ref _isSendingMessage, value);
    }

    /// <summary>
    /// Holds uploads made before any ticket exists. PostAddAttachmentAsync sets it,
    /// PreCreateTicketAsync reads its token, and SendMessageAsync clears it after a message goes
    /// through.
    /// </summary>
    protected UploadResponse UploadResponse { get; private set; }

    #endregion

    #region Inherited Methods

    protected virtual Task PostAddAttachmentAsync(TicketResponse ticket, UploadResponse upload)
    {
        // attachments were already added to the existing ticket
        if (ticket != null)
            return Task.CompletedTask;

        // With no ticket yet, the upload is kept so the next SendMessageAsync can attach it when
        // creating the ticket.
        UploadResponse = upload;

        return _dialogService.ShowDialogAsync(new DialogConfig(
            TextProvider.GetText("Support.AddAttachmentsSuccessfulDialog.Title"),
            TextProvider.GetText("Support.AddAttachmentsSuccessfulDialog.Message"),
            TextProvider.GetText("Common.Dialog.PositiveButton")));
    }

    protected virtual Task PostUpdateTicketAsync(TicketResponse ticket)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only one token is attached. Each upload request in UploadAttachmentsAsync carries the
    /// previous response's token, so the last response's token stands for the whole batch.
    /// </summary>
    protected virtual Task PreCreateTicketAsync(CreateTicketRequest request)
    {
        // With no pending upload, the request is sent without Uploads.
        if (UploadResponse?.Upload?.Token == null)
            return Task.CompletedTask;

        // Overwrites any Uploads already set on the request.
        request.Ticket.Comment.Uploads = new[] { UploadResponse.Upload.Token };

        return Task.CompletedTask;
    }

    protected virtual Task PostCreateTicketAsync(TicketResponse ticket, UploadResponse uploadResponse)
    {
        return Task.CompletedTask;
    }

    #endregion

    #region protected virtual methods

    /// <summary>
    /// A null or non-positive ticketId means no ticket exists yet, so uploads are kept instead of
    /// being posted to a ticket.
    /// </summary>
    protected virtual async Task AddAttachmentAsync(long? ticketId)
    {
        async Task ActionAsync()
        {
            var mediaItems = await MediaService.ChooseMediaAsync();

            // Null entries are dropped. A null or empty selection returns before the confirmation
            // dialog is shown.
            var mediaToUpload = mediaItems?.Where(x => x != null).ToList();
            if (mediaToUpload == null || !mediaToUpload.Any())
                return;

            // ask user if they want to upload
            var isUploadConfirmed = await _dialogService.ShowDialogAsync(new DialogConfig(
                    TextProvider.GetText("Support.TicketAttachmentUploadDialog.Title"),
                    TextProvider.GetText("Support.TicketAttachmentUploadDialog.Message"),
                    TextProvider.GetText("Support.TicketAttachmentUploadDialog.PositiveButton"),
                    TextProvider.GetText("Common.Cancel"))
            );

            if (!isUploadConfirmed) return;

            // Sizes are read once per picked file, and both the size check and the empty-file
            // check use this list.
            var mediaWithSizes = mediaToUpload.Select(x => (Media: x, FileInfo: FileInfoFactory.Create(x.Filepath))).ToList();

            // check files too big, zendesk will fail on them
            var tooBig = mediaWithSizes.Where(x => x.FileInfo.Length > MAX_ONE_FILE_SIZE_IN_BYTES).ToList();
            // One error message is raised however many files are too big. For example, if three
            // files are picked and one is 60 MB, the message is shown and the other two are still
            // uploaded.
            if (tooBig != null && tooBig.Any())
            {
                ViewInteractionLocal.Raise(new BaseInteractionResult(false)
                {
                    ErrorMessage =
                        TextProvider.GetText("Support.TicketAttachment.TooBigMessage")
                });

                // remove too big from list to be added
                mediaToUpload = mediaToUpload.Except(tooBig.Select(x => x.Media)).ToList();

                // may be 0
                if (mediaToUpload.Count == 0)
                    return;
            }

            // check for 0 byte which will also fail
            var zeroSized = mediaWithSizes.Where(x => x.FileInfo.Length == 0).ToList();
            // Empty files are removed without any message to the user.
            if (zeroSized != null && zeroSized.Any())
            {
                // remove empty files from list to be added
                mediaToUpload = mediaToUpload.Except(zeroSized.Select(x => x.Media)).ToList();

                // may be 0
                if (mediaToUpload.Count == 0)
                    return;
            }

            // At this point at least one file remains, which UploadAttachmentsAsync relies on.
            await UploadAttachmentsAsync(mediaToUpload, ticketId);
        }

        // start
        IsAddingAttachment = true;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(ActionAsync)
            .SetIsWithInteraction(true)
            .Build());

        // end
        IsAddingAttachment = false;
    }

    /// <summary>
    /// Follows the same ticketId rule as AddAttachmentAsync: null or non-positive creates a ticket,
    /// otherwise the comment is appended to that ticket.
    /// </summary>
    protected virtual async Task SendMessageAsync(long? ticketId)
    {
        // start
        IsSendingMessage = true;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                // The body is the current Comment as typed, and may be null or empty.
                var request = new CreateTicketRequest
                {
                    Ticket = new CreateTicketData
                    {
                        Comment = new CreateTicketComment { Body = Comment }
                    }
                };

                TicketResponse ticket;
                // if this is a brand new ticket for the user we need to create it
                if (ticketId == null || ticketId <= 0)
                {
                    // need to create the ticket first
                    request.Ticket.Requester =
                        new Requester
                        {
                            Email = UserContext.ZendeskUser?.Email ?? UserContext.MaUser.Email,
                            Name = UserContext.ZendeskUser?.Name ?? UserContext.MaUser.Name
                        };

                    // so we can attach uploads have the base do it
                    await PreCreateTicketAsync(request);

                    // The requester prefers the Zendesk user's email and name and falls back to
                    // the app user's when no Zendesk user is loaded.
                    ticket = await TicketsService.CreateTicketAsync(request, CancellationToken);

                    // so we can update upon the creation of the ticket the parent VM
                    await PostCreateTicketAsync(ticket, UploadResponse);
                }
                else // need to call base to append message to ticket and pass up the VM chain
                {
                    // Unlike the create path, this dereferences ZendeskUser directly, so a Zendesk
                    // user must be loaded before commenting on an existing ticket.
                    request.Ticket.Comment.AuthorId = UserContext.ZendeskUser.Id;

                    ticket = await TicketsService.UpdateTicketAsync(ticketId.Value, request, CancellationToken);


                    // so we can update upon the update of the ticket the parent VM
                    await PostUpdateTicketAsync(ticket);
                }

                // Reached only if the create or update call returned, so a failed send keeps the
                // typed comment and the pending upload for a retry.
                UploadResponse = null;
                Comment = null;
            })
            .SetIsWithInteraction(true)
            .Build());
        // end
        IsSendingMessage = false;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Files are uploaded strictly one after another because each request needs the token returned
    /// by the one before it.
    /// </summary>
    protected async Task UploadAttachmentsAsync(System.Collections.Generic.IList<MediaFile> mediaToUpload, long? ticketId)
    {
        // zendesk upload attachments
        UploadResponse uploadResponse = null;

        foreach (var media in mediaToUpload)
        {
            // The whole file is buffered in memory, up to the 50 MB limit, because the upload
            // request takes a byte array.
            await using var memoryStream = new MemoryStream();
            var stream = await media.OpenAsync();

            await stream.CopyToAsync(memoryStream);

            var b = memoryStream.ToArray();

            // The first request has a null token. Later ones pass the previous response's token,
            // so all files end up under one token.
            uploadResponse =
                await _zendeskUploadsService.UploadFilesAsync(new UploadRequest
                    { Data = b, Token = uploadResponse?.Upload?.Token, FileName = media.Filename }, CancellationToken);
        }


        // Stays null for a new ticket, which tells PostAddAttachmentAsync to keep the upload
        // instead of treating it as already attached.
        TicketResponse ticketResponse = null;

        // have to possibly update the ticket
        if (ticketId != null && ticketId > 0)
        {
            // Posts a separate comment with the fixed body "Attachments" that carries the token.
            // This relies on at least one file having been uploaded above.
            ticketResponse = await TicketsService.UpdateTicketAsync(ticketId.Value,
                new CreateTicketRequest
                {
                    Ticket = new CreateTicketData
                    {
                        Comment = new CreateTicketComment
                        {
                            AuthorId = UserContext.ZendeskUser.Id,
                            Body = "Attachments",
                            Uploads = new[] { uploadResponse.Upload.Token }
                        }
                    }
                }, CancellationToken);
        }

        // Called on both paths, so derived view models see the result whether or not a ticket was
        // updated.
        await PostAddAttachmentAsync(ticketResponse, uploadResponse);
    }

    #endregion
}

/// <summary>
/// Adds a typed navigation parameter to the base view model so it can be navigated to with a value
/// through MvvmCross.
/// </summary>
public abstract class CommentViewModel<TParameter>
    : CommentViewModel, IMvxViewModel<TParameter>
{
    #region Fields

    private TParameter _navigationParameter;

    #endregion

    protected CommentViewModel(
        IDialogService dialogService,
        IMediaService mediaService,
        ITicketsService ticketsService,
        IZendeskUploadsService zendeskUploadsService,
        IFileInfoFactory fileInfoFactory,
        IMvxNavigationService navigationService,
        ILogger logger)
        : base(dialogService, mediaService, ticketsService, zendeskUploadsService, fileInfoFactory, navigationService, logger)
    {
    }

    #region Properties

    public TParameter NavigationParameter
    {
        get => _navigationParameter;
        private set => SetProperty(ref _navigationParameter, value);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// MvvmCross calls Prepare with the navigation value before the view model is initialized. The
    /// value is stored through SetProperty so bindings are notified.
    /// </summary>
    public virtual void Prepare(TParameter parameter)
    {
        NavigationParameter = parameter;
    }

    #endregion
}
