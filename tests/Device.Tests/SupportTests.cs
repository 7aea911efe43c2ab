using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Support: a signed-in user lists her tickets, reads, writes and comments on them, attaches
    /// and opens files, sends feedback and follows a push message to its ticket.
    /// </summary>
    public class SupportTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public SupportTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// The refreshed list holds the user's tickets once each, the last updated first.
        /// </summary>
        [Fact]
        public async Task RefreshedTicketsListShowsLastUpdatedFirst()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn,
                "tap support_help", "wait 1", "refresh ticketsListRefresher"]);

            var list = screen.Substring(screen.LastIndexOf("> refresh", StringComparison.Ordinal));
            Assert.Contains("#ticketsList MvxRecyclerView 3 items", list);
            Assert.Matches("№502\"[^№]*№501\"[^№]*№503\"", list);
        }

        /// <summary>
        /// A ticket opened from the list shows its comments.
        /// </summary>
        [Fact]
        public async Task OpenedTicketShowsItsComments()
        {
            // The list is sorted by the last update: №502, №501, №503.
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn,
                "tap support_help", "wait 2", "item ticketsList 1", "wait 2"]);

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("\"№501\"", ticket);
            Assert.Contains("RecyclerView 2 items", ticket);
            Assert.Contains("Please turn location on and try again.", ticket);
            // The picture and the link are dropped, the words between them stay.
            Assert.Contains("See  and the  for details.", ticket);
        }

        /// <summary>
        /// A new request is sent as a ticket; Send gets its label back once sent.
        /// </summary>
        [Fact]
        public async Task SentRequestBecomesATicketAndSendKeepsItsLabel()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email li.wei@example.com", "type password Passw0rd!",
                "tap loginButton", "wait 3", "tap support_help", "wait 2", "tap newRequestButton",
                "type layout_ticket_commentEdit The Leo certificate link does not open.", "tap layout_ticket_sendMessage", "wait 2");

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("#comment TextView \"The Leo certificate link does not open.\"", ticket);
            Assert.Contains("#layout_ticket_sendMessage ExtendedButton \"Send\" disabled", ticket);
        }

        /// <summary>
        /// A comment sent on an open ticket shows in it.
        /// </summary>
        [Fact]
        public async Task SentCommentShowsInItsTicket()
        {
            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn,
                "tap support_help", "wait 1", "item ticketsList 0", "wait 1",
                "type layout_ticket_commentEdit It is a second computer at home.", "tap layout_ticket_sendMessage"]);

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("\"№502\"", ticket);
            Assert.Contains("#comment TextView \"It is a second computer at home.\"", ticket);
        }

        /// <summary>
        /// Picked files are uploaded to the open ticket as an attachments comment; a file
        /// over 50 MiB is left out with its message.
        /// </summary>
        [Fact]
        public async Task PickedFileIsAttachedAndTooBigOneIsLeftOut()
        {
            var file = NewFile("scan log");
            var big = NewFile(string.Empty);
            using (var stream = File.OpenWrite(big))
            {
                stream.SetLength(50 * 1024 * 1024 + 1);
            }

            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn,
                "tap support_help", "wait 1", "item ticketsList 0", "wait 1",
                "tap layout_ticket_addAttachment", "dialog 2", $"pick {big} {file}", "dialog positive"]);
            File.Delete(file);
            File.Delete(big);

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains($"#attachment_name TextView \"{Path.GetFileName(file)}\"", ticket);
            Assert.DoesNotContain(Path.GetFileName(big), ticket);
            Assert.Contains("#toast_label TextView \"The file is too big. Attachments may be up to 50 MB.\"", ticket);
        }

        /// <summary>
        /// A tapped attachment is downloaded and handed to a viewer app.
        /// </summary>
        [Fact]
        public async Task TappedAttachmentOpensInAViewer()
        {
            var file = NewFile("scan log");
            var name = Path.GetFileName(file);

            var screen = await _servers.RunDeviceAsync([.. AccountTests.SignIn,
                "tap support_help", "wait 1", "item ticketsList 0", "wait 1",
                "tap layout_ticket_addAttachment", "dialog 2", "pick " + file, "dialog positive", $"tap \"{name}\""]);
            var opened = Directory.GetFiles(Path.GetTempPath(), "*_" + name).Single();
            var text = File.ReadAllText(opened);
            File.Delete(file);
            File.Delete(opened);

            Assert.Contains("intent to another app: android.intent.action.VIEW content://", screen);
            Assert.Contains("/" + Path.GetFileName(opened), screen);
            Assert.Equal("scan log", text);
        }

        /// <summary>
        /// Feedback with an attachment is sent as a ticket that holds both.
        /// </summary>
        [Fact]
        public async Task FeedbackWithAttachmentBecomesATicket()
        {
            var file = NewFile("sketch");

            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email li.wei@example.com", "type password Passw0rd!",
                "tap loginButton", "wait 3", "tap support_idea", "type feedback_comment_editor A dark theme, please.",
                "tap feedback_add_attachment", "dialog 2", "pick " + file, "tap feedback_send_message", "dialog positive",
                "tap button_info", "tap support_help", "wait 1", "item ticketsList 0", "wait 1");
            File.Delete(file);

            Assert.Contains("#header TextView \"Thank you for your feedback!\"", screen);
            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("#comment TextView \"A dark theme, please.\"", ticket);
            Assert.Contains($"#attachment_name TextView \"{Path.GetFileName(file)}\"", ticket);
        }

        /// <summary>
        /// A push about a new comment, once signed in, posts a notification that opens its
        /// ticket; one that comes while signed out is ignored.
        /// </summary>
        [Fact]
        public async Task PushNotificationOpensItsTicket()
        {
            var screen = await _servers.RunDeviceAsync([
                "push {\"type\":\"ZendeskTicketNewComment\",\"body\":\"Signed out\",\"payload\":\"{\\\"ticket_id\\\":501}\"}",
                .. AccountTests.SignIn,
                "push {\"type\":\"ZendeskTicketNewComment\",\"body\":\"Support answered\",\"payload\":\"{\\\"ticket_id\\\":503}\"}",
                "notification 0"]);

            Assert.DoesNotContain("request: Signed out", screen);
            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("\"№503\"", ticket);
            Assert.Contains("#comment TextView \"The scanner rejects my .rpr file.\"", ticket);
        }

        /// <summary>
        /// Writes a small file for the file picker into the temp folder, under a name of its own.
        /// </summary>
        private static string NewFile(string text)
        {
            var path = Path.Combine(Path.GetTempPath(), $"device-test-{Guid.NewGuid():N}.txt");
            File.WriteAllText(path, text);
            return path;
        }
    }
}
