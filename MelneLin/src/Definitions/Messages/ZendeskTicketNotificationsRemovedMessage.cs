/*
 * Messenger message reporting how many notifications were removed for one Zendesk ticket,
 * identified by its numeric id.
 */
using MvvmCross.Plugin.Messenger;

namespace MelneLin.Definitions.Messages
{
    public class ZendeskTicketNotificationsRemovedMessage : MvxMessage
    {
        public ZendeskTicketNotificationsRemovedMessage(object sender, long ticketId, int notificationsRemoved) : base(sender)
        {
            TicketId = ticketId;
            NotificationsRemoved = notificationsRemoved;
        }

        public long TicketId { get; }

        public int NotificationsRemoved { get; }
    }
}
