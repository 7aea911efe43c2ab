/*
 * Collects a feedback comment and optional media attachments, then submits them as a new support
 * ticket, closes itself and opens a success dialog. AddAttachmentAsync filters the chosen media by
 * size into SelectedAttachments. SendMessageAsync uploads that collection, builds the ticket
 * request, and runs the pre- and post-creation hooks in that order. Both wrap their work in
 * PerformAsync with interaction enabled and set a busy flag around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Definitions.Requests.Zendesk;
using Business.Interfaces.Zendesk;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Definitions.Media;
using MelneLin.Helpers;
using MelneLin.Helpers.Interfaces;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;

namespace MelneLin.ViewModels.Support;

public class FeedbackViewModel : CommentViewModel
{
    public FeedbackViewModel(
        IDialogService dialogService,
        IMediaService mediaService,
        ITicketsService ticketsService,
        IZendeskUploadsService zendeskUploadsService,
        IFileInfoFactory fileInfoFactory,
        IMvxNavigationService navigationService,
        ILogger<FeedbackViewModel> logger)
        : base(
            dialogService,
            mediaService,
            ticketsService,
            zendeskUploadsService,
            fileInfoFactory,
            navigationService,
            logger)
    {
        AddAttachmentCommand = new MvxAsyncCommand(() => AddAttachmentAsync());
        // Removal is refused while IsSendingMessage is true, so the collection passed to the
        // upload does not change mid-send.
        RemoveItemCommand = new MvxCommand<MediaFile>(RemoveItemAction, _ => !IsSendingMessage);
        SendMessageCommand = new MvxAsyncCommand(() => SendMessageAsync());
        SelectedAttachments = new MvxObservableCollection<MediaFile>();
    }

    public IMvxCommand<MediaFile> RemoveItemCommand { get; }

    public MvxObservableCollection<MediaFile> SelectedAttachments { get; }

    protected override async Task AddAttachmentAsync(long? ticketId = null)
    {
        IsAddingAttachment = true;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                var chosenFiles = await MediaService.ChooseMediaAsync();

                // A null picker result and null entries both end up as an empty list, which ends
                // the action without touching SelectedAttachments.
                var filesCandidates = chosenFiles?
                                          .Where(x => x is not null)
                                          .ToList()
                                      ?? new List<MediaFile>();

                if (filesCandidates is null || !filesCandidates.Any())
                {
                    return;
                }

                var maxFileSize = 52428800L;

                // Pairs each candidate with its file info and keeps only files whose length is at
                // most maxFileSize; the limit is inclusive.
                var fileInfoCollection = filesCandidates
                    .Select(x => (x, FileInfoFactory.Create(x.Filepath)))
                    .Where(x => x.Item2.Length <= maxFileSize)
                    .ToList();

                // Any dropped file raises a single error interaction for the whole batch, but the
                // remaining files still go on to be added.
                if (filesCandidates.Count > fileInfoCollection.Count)
                {
                    var result = new BaseInteractionResult(false)
                    {
                        ErrorMessage = TextProvider.GetText("Support.TicketAttachment.TooBigMessage")
                    };

                    ViewInteractionLocal.Raise(result);
                }

                // Zero-length files are removed silently after the size check, so they never
                // trigger the warning. Example: with three files, one over the limit and one
                // empty, the warning is raised once and only the third file is attached.
                fileInfoCollection = fileInfoCollection
                    .Where(x => x.Item2.Length != 0)
                    .ToList();

                if (fileInfoCollection.Count == 0)
                {
                    return;
                }

                // Appends to earlier selections rather than replacing them; the same file chosen
                // twice is added twice.
                SelectedAttachments.AddRange(fileInfoCollection.Select(x => x.Item1));
            })
            .SetIsWithInteraction(true)
            .Build());

        // Cleared only after PerformAsync returns, so the flag spans the whole pick-and-filter
        // action.
        IsAddingAttachment = false;
    }

    protected override async Task SendMessageAsync(long? ticketId = null)
    {
        IsSendingMessage = true;

        await PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(async () =>
            {
                // The upload runs before the request is built; UploadResponse is read afterwards
                // and handed to PostCreateTicketAsync.
                if (SelectedAttachments.Count > 0)
                {
                    await UploadAttachmentsAsync(SelectedAttachments, ticketId);
                }

                var request = new CreateTicketRequest
                {
                    Ticket = new CreateTicketData
                    {
                        Comment = new CreateTicketComment
                        {
                            Body = Comment
                        }
                    }
                };

                // Each field falls back to MaUser on its own, whenever ZendeskUser is null or that
                // particular Zendesk value is null.
                request.Ticket.Requester = new Requester
                {
                    Email = UserContext.ZendeskUser?.Email ?? UserContext.MaUser.Email,
                    Name = UserContext.ZendeskUser?.Name ?? UserContext.MaUser.Name
                };

                // The hook receives the fully built request, requester included, just before it is
                // sent.
                await PreCreateTicketAsync(request);

                var response = await TicketsService.CreateTicketAsync(request, CancellationToken);

                await PostCreateTicketAsync(response, UploadResponse);
            })
                .SetIsWithInteraction(true)
                .Build());

        IsSendingMessage = false;
    }

    protected override async Task PostCreateTicketAsync(
        Business.Definitions.Responses.Zendesk.TicketResponse ticket,
        Business.Definitions.Responses.Zendesk.UploadResponse response)
    {
        // Closes this view first, then opens the success info dialog with a title, button text and
        // a null third argument.
        await NavigationService.Close(this);

        var parameter = new InfoDialogViewModel.NavParameter(
            InfoDialogType.Success,
            TextProvider.GetText("Feedback.BottomSheetInfo.Success.Title"),
            null,
            TextProvider.GetText("Feedback.BottomSheetInfo.Success.Button"));

        await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(parameter);
    }

    private void RemoveItemAction(MediaFile file)
    {
        // Collection.Remove drops only the first equal item, so a file added twice needs two
        // removals.
        SelectedAttachments.Remove(file);
    }
}
