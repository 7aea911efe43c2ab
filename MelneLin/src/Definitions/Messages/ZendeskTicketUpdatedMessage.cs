/*
 * Messenger message announcing that a Zendesk ticket changed, carrying the updated ticket
 * response.
 */
using Business.Definitions.Responses.Zendesk;
using MvvmCross.Plugin.Messenger;

namespace MelneLin.Definitions.Messages
{
    public class ZendeskTicketUpdatedMessage : MvxMessage
    {
        public ZendeskTicketUpdatedMessage(object sender, TicketItemResponse ticket) : base(sender)
        {
            Ticket = ticket;
        }

        public TicketItemResponse Ticket { get; }
    }
}
