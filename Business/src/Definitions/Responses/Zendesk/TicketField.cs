/*
 * Describes a ticket field by its numeric id, with an untyped value.
 */
namespace Business.Definitions.Responses.Zendesk
{
    public class TicketField
    {
        public long Id { get; set; }
        public object Value { get; set; }
    }
}
