/*
 * Display wrapper for a ticket that combines its creation date and id into one label. It also
 * picks a subject text and holds a badge count that raises change notifications.
 */
using System.Globalization;
using Business.Definitions.Responses.Zendesk;
using MelneLin.Definitions.Messages;
using MvvmCross.Plugin.Messenger;

namespace MelneLin.ViewModels.Support;

public class TicketItemViewModel : SupportSelectableItem
{
    private int _badgeCount;

    public TicketItemViewModel(TicketItemResponse item)
    {
        Item = item;
        // The date uses invariant-culture abbreviated month names; a null CreatedAt leaves the
        // date empty, so the label starts with " • №".
        DateAndNumber = $"{Item.CreatedAt?.ToString("d MMM yyyy", CultureInfo.InvariantCulture)} • №{item.Id}";
        // Falls back to Description only when Subject is null, not when it is empty.
        Subject = Item.Subject ?? Item.Description;
    }

    public string DateAndNumber { get; }

    public string Subject { get; }

    public TicketItemResponse Item { get; set; }

    public int BadgeCount
    {
        get => _badgeCount;
        set => SetProperty(ref _badgeCount, value);
    }
}
