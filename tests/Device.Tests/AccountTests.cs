using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Account and sign-in on the device: a social sign-in runs from the login chooser through the
    /// sign-in page's redirect to the app's callback and opens Home.
    /// </summary>
    public class AccountTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public AccountTests(ServersFixture servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task SocialSignInOpensHome()
        {
            var page = _servers.BaseUrl + "mybrinotro/auth/google_mobile?callback=BrinotroRemote";

            var screen = await _servers.RunDeviceAsync("tap apply", "tap button_google", "open " + page);

            Assert.Contains("sign-in page waiting: " + page, screen);
            Assert.Contains("=== HomeActivity", screen.Substring(screen.IndexOf("> open", StringComparison.Ordinal)));
        }
    }
}
