/*
 * Successful interaction result holding the index of the selected support push ticket.
 */
namespace MelneLin.Definitions.Interactions
{
    public class SupportPushTicketSelectedResult : BaseInteractionResult
    {
        public SupportPushTicketSelectedResult(int index) : base(true)
        {
            Index = index;
        }

        public int Index { get; }
    }
}
