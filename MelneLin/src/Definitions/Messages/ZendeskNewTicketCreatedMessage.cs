/*
 * Messenger message announcing a newly created Zendesk ticket, carrying the ticket response it was
 * given.
 */
using Business.Definitions.Responses.Zendesk;
using MvvmCross.Plugin.Messenger;

namespace MelneLin.Definitions.Messages
{
    public class ZendeskNewTicketCreatedMessage : MvxMessage
    {
        public ZendeskNewTicketCreatedMessage(object sender, TicketItemResponse ticket) : base(sender)
        {
            Ticket = ticket;
        }

        public TicketItemResponse Ticket { get; }
    }
}
