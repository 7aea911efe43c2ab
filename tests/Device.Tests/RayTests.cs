using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// The Ray scanner on the project's mocks, reached over the device's simulated Wi-Fi.
    /// </summary>
    public class RayTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public RayTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Main → Connect to scanner → Ray joins the scanner's network and reads it (job 25); with
        /// Wi-Fi off the connect stops at its message.
        /// </summary>
        [Fact]
        public async Task ConnectOverWifiAndWifiOffMessage()
        {
            var connected = await _servers.RunDeviceAsync("wifi add RY1-0001 ray-stand-in-password", "tap connectToScannerButton", "item rv_new_connection 0", "wait 6");
            Assert.Contains("#button_rayConnect_bottomSheet_scanner_interaction ExtendedButton \"Scan\"", connected);
            Assert.Contains("#textView_rayConnect_bottomSheet_serial TextView \"123456\"", connected);

            var wifiOff = await _servers.RunDeviceAsync("wifi off", "tap connectToScannerButton", "item rv_new_connection 0", "wait 1");
            Assert.Contains("dialog: AlertDialog \"Wi-Fi is off\"", wifiOff);
        }
    }
}
