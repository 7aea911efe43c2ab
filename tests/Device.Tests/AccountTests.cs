using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Account and sign-in on the device: signing in with a password or a social account, password
    /// recovery and reset, the profile, signing out and About.
    /// </summary>
    public class AccountTests : IClassFixture<ServersFixture>
    {
        /// <summary>
        /// The commands that sign anna.meyer@example.com in from Main and let Home load.
        /// </summary>
        internal static readonly string[] SignIn =
            { "tap apply", "tap button_myartec", "type email anna.meyer@example.com", "type password Secret123", "tap loginButton", "wait 2" };

        private readonly ServersFixture _servers;

        public AccountTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Signing in with email and password opens Home with that account's scanners.
        /// </summary>
        [Fact]
        public async Task PasswordSignInOpensHome()
        {
            var screen = await _servers.RunDeviceAsync(SignIn);

            var home = screen.Substring(screen.IndexOf("> tap loginButton", StringComparison.Ordinal));
            Assert.Contains("=== HomeActivity", home);
            Assert.Contains("\"RAY-0104211\"", home);
        }

        /// <summary>
        /// A social sign-in runs from the login chooser through the sign-in page's redirect to
        /// the app's callback and opens Home.
        /// </summary>
        [Fact]
        public async Task SocialSignInOpensHome()
        {
            var page = _servers.BaseUrl + "mybrinotro/auth/google_mobile?callback=BrinotroRemote";

            var screen = await _servers.RunDeviceAsync("tap apply", "tap button_google", "open " + page, "wait 2");

            Assert.Contains("sign-in page waiting: " + page, screen);
            Assert.Contains("=== HomeActivity", screen.Substring(screen.IndexOf("> open", StringComparison.Ordinal)));
        }

        /// <summary>
        /// On a tablet, a social sign-in that the provider refuses names the provider, as on the
        /// phone.
        /// </summary>
        [Fact]
        public async Task TabletSocialSignInErrorNamesTheProvider()
        {
            var screen = await _servers.RunDeviceAsync("--tablet", "tap btnTwitterLogin", "open brinotroremote://callback?error_code=2", "wait 1");

            Assert.Contains("#header TextView \"Twitter sign-in failed\"", ServersFixture.LastScreen(screen));
        }

        /// <summary>
        /// Password recovery sends the instructions to the typed email.
        /// </summary>
        [Fact]
        public async Task RecoverySendsInstructionsToTypedEmail()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "tap forgotPasswordButton", "type email li.wei@example.com", "tap send_instructions");

            Assert.Contains("#info TextView \"li.wei@example.com will receive an email", screen);
        }

        /// <summary>
        /// The e-mailed link sets a new password, with which the user then signs in.
        /// </summary>
        [Fact]
        public async Task NewPasswordFromMailedLinkSignsIn()
        {
            var mails = new FakeLogCollector();
            _servers.App.Services.GetRequiredService<ILoggerFactory>().AddProvider(new FakeLoggerProvider(mails));
            using var http = new HttpClient();
            await http.PostAsync(_servers.BaseUrl + "mybrinotro/api/v1/send_reset_password.json",
                new StringContent("{\"user\":{\"email\":\"li.wei@example.com\"}}", Encoding.UTF8, "application/json"));
            var link = mails.LatestRecord.Message.Substring(mails.LatestRecord.Message.IndexOf("https://", StringComparison.Ordinal));

            var screen = await _servers.RunDeviceAsync("open " + link, "type tvNewPassword Changed42x", "type tvConfirmPassword Changed42x",
                "tap btnChangePassword", "tap button_info", "type email li.wei@example.com", "type password Changed42x", "tap loginButton");

            Assert.Contains("#header TextView \"Password changed\"", screen);
            Assert.Contains("=== HomeActivity", screen.Substring(screen.IndexOf("> tap loginButton", StringComparison.Ordinal)));
        }

        /// <summary>
        /// The Home menu opens the signed-in user's profile, which stays after a refresh.
        /// </summary>
        [Fact]
        public async Task ProfileShowsAfterRefresh()
        {
            var screen = await _servers.RunDeviceAsync([.. SignIn, "tap toolbar", "refresh refreshLayout"]);

            var profile = screen.Substring(screen.IndexOf("> refresh refreshLayout", StringComparison.Ordinal));
            Assert.Contains("#email TextView \"anna.meyer@example.com\"", profile);
            Assert.Contains("#phone TextView \"+49 30 1234567\"", profile);
            // The reseller's row is bound again, and its map still shows one pin.
            Assert.Contains("#map MapView 1 markers", profile);
        }

        /// <summary>
        /// Signing out, confirmed, goes back to Main.
        /// </summary>
        [Fact]
        public async Task SignOutReturnsToMain()
        {
            var screen = await _servers.RunDeviceAsync([.. SignIn, "tap toolbar", "tap logoutButton", "dialog positive"]);

            Assert.Contains("=== MainPhoneActivity (resumed)\n", screen.Substring(screen.IndexOf("> dialog positive", StringComparison.Ordinal)));
        }

        /// <summary>
        /// About shows the app's name and version, then the bundled licence texts.
        /// </summary>
        [Fact]
        public async Task AboutShowsAppAndLicences()
        {
            var screen = await _servers.RunDeviceAsync("tap myBrinotroLoginButton");

            Assert.Contains("#about_text TextView \"Brinotro Remote 1.0\\n\\nAutofac.Extras.Moq\\n\\nMIT License", screen);
        }
    }
}
