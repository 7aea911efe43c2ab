using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Resellers on the device: from Account to the reseller map, where tapping an office's marker
    /// opens its details sheet.
    /// </summary>
    public class ResellersTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public ResellersTests(ServersFixture servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task MarkerOpensOfficeDetails()
        {
            var screen = await _servers.RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email li.wei@example.com", "type password Passw0rd!", "tap loginButton", "wait 3",
                "tap toolbar", "wait 1", "tap openMyBrinotroButton", "wait 2", "marker map_fragment 0");

            Assert.Contains("#officeName TextView \"Nordscan GmbH\"", screen);
        }
    }
}
