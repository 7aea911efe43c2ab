using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// The RTC scanner on the project's mocks, walked on the device.
    /// </summary>
    public class RtcTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public RtcTests(ServersFixture servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task TypedWifiConnectsToTheScanner()
        {
            var screen = await _servers.RunDeviceAsync(
                "wifi add BrinotroRay-1234567 secret123",
                "tap connectToScannerButton",
                "item rv_new_connection 1",
                "type wifi_ssid_text BrinotroRay-1234567",
                "type wifi_password_text secret123",
                "tap scanner_interaction_button",
                "wait 6");

            // The whole serial number fits in the field, so the form is valid and the connect runs.
            Assert.Contains("ExtendedTextInputEditText \"BrinotroRay-1234567\"", screen);
            Assert.Contains("#scanner_interaction_button ExtendedButton \"Scan\"", screen);
        }
    }
}
