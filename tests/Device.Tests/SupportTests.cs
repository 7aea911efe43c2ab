using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Support: a signed-in user opens one of her tickets from the list and reads its comments.
    /// </summary>
    public class SupportTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public SupportTests(ServersFixture servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task OpenedTicketShowsItsComments()
        {
            // The list is sorted by the last update: №502, №501, №503.
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email anna.meyer@example.com", "type password Secret123",
                "tap loginButton", "wait 3", "tap support_help", "wait 2", "item ticketsList 1", "wait 2");

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("\"№501\"", ticket);
            Assert.Contains("RecyclerView 2 items", ticket);
            Assert.Contains("Please turn location on and try again.", ticket);
        }

        /// <summary>
        /// A new request is sent as a ticket (job 18); Send gets its label back once sent.
        /// </summary>
        [Fact]
        public async Task SentRequestBecomesATicketAndSendKeepsItsLabel()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email anna.meyer@example.com", "type password Secret123",
                "tap loginButton", "wait 3", "tap support_help", "wait 2", "tap newRequestButton",
                "type layout_ticket_commentEdit The Leo certificate link does not open.", "tap layout_ticket_sendMessage", "wait 2");

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("#comment TextView \"The Leo certificate link does not open.\"", ticket);
            Assert.Contains("#layout_ticket_sendMessage ExtendedButton \"Send\" disabled", ticket);
        }
    }
}
