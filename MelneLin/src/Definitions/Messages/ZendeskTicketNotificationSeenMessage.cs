/*
 * Messenger message reporting how many notifications for one Zendesk ticket, identified by its
 * numeric id, were seen.
 */
using MvvmCross.Plugin.Messenger;

namespace MelneLin.Definitions.Messages
{
    public class ZendeskTicketNotificationSeenMessage : MvxMessage
    {
        public ZendeskTicketNotificationSeenMessage(object sender, long ticketId, int notificationsSeen) : base(sender)
        {
            TicketId = ticketId;
            NotificationsSeen = notificationsSeen;
        }

        public long TicketId { get; }

        public int NotificationsSeen { get; }
    }
}
