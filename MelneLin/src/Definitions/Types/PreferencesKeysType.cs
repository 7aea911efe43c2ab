/*
 * String keys for stored responses and support ticket data.
 */
namespace MelneLin.Definitions.Types
{
    public static class PreferencesKeysType
    {
        public const string MA_SCANNERS_RESPONSE = "MaScannersResponse";

        public const string ZENDESK_TICKETS = "ZendeskTickets";

        /// <summary>
        /// This is a format string: string.Format with ticket id 42 yields
        /// ZendeskTicket_42_Comments, giving one key per ticket.
        /// </summary>
        public const string ZENDESK_TICKET_COMMENTS = "ZendeskTicket_{0}_Comments";

        public const string MA_APPLICATIONS_RESPONSE = "MaApplicationsResponse";
    }
}
