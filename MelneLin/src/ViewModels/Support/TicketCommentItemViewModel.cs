/*
 * Wraps one ticket comment for display. It decides whether the comment came from someone other
 * than the current user and wraps its attachments, which can later be given a shared tap handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Definitions.Responses.Zendesk;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Support;

public class TicketCommentItemViewModel : MvxNotifyPropertyChanged
{
    public TicketCommentItemViewModel(TicketCommentItemResponse item, long currentUserZendeskId)
    {
        Item = item;
        // Example: an author id of 42 and a current user id of 7 give IsReceived true; equal ids
        // mark the comment as the user's own.
        IsReceived = item.AuthorId != currentUserZendeskId;
        // Stays null when the response has no attachment list, not empty.
        Attachments = item.Attachments?.Select(x => new AttachmentItemViewModel(x)).ToList();
    }

    public TicketCommentItemResponse Item { get; }

    public bool IsReceived { get; }

    public IEnumerable<AttachmentItemViewModel> Attachments { get; }

    public bool IsFirstInGroup { get; set; }

    public void SetAttachmentsTapCommand(
        Func<AttachmentItemViewModel, Task> action,
        Func<AttachmentItemViewModel, bool> canExecute)
    {
        // Returns early for a null list; otherwise each attachment gets its own command built from
        // the same delegates.
        var attachments = Attachments?.ToList();

        if (attachments is null)
        {
            return;
        }

        attachments.ForEach(x => x.AttachmentTapCommand = new MvxAsyncCommand<AttachmentItemViewModel>(action, canExecute));
    }
}
