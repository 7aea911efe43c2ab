/*
 * Support detail states: nothing selected, a new request, or a selected ticket.
 */
namespace MelneLin.Definitions.Types
{
    public enum SupportDetailState
    {
        NoTicketSelected,
        NewRequest,
        TicketSelected,
    }
}
