using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// The RTC scanner on the project's mocks, walked on the device.
    /// </summary>
    public class RtcTests : IClassFixture<ServersFixture>
    {
        /// <summary>Main → Connect to scanner → RTC: the scanner's network typed in and joined.</summary>
        private static readonly string[] Connect =
        {
            "wifi add BrinotroRay-1234567 secret123",
            "tap connectToScannerButton",
            "item rv_new_connection 1",
            "type wifi_ssid_text BrinotroRay-1234567",
            "type wifi_password_text secret123",
            "tap scanner_interaction_button",
            "wait 6"
        };

        private readonly ServersFixture _servers;

        public RtcTests(ServersFixture servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// The typed Wi-Fi of the scanner connects to it and the Scan button shows.
        /// </summary>
        [Fact]
        public async Task TypedWifiConnectsToTheScanner()
        {
            var screen = await _servers.RunDeviceAsync(Connect);

            // The whole serial number fits in the field, so the form is valid and the connect runs.
            Assert.Contains("ExtendedTextInputEditText \"BrinotroRay-1234567\"", screen);
            Assert.Contains("#scanner_interaction_button ExtendedButton \"Scan\"", screen);
        }

        /// <summary>
        /// A new project goes to the top of the scanner's projects and a deleted one leaves them.
        /// </summary>
        [Fact]
        public async Task NewProjectIsListedFirstAndDeletedProjectLeaves()
        {
            var screen = ServersFixture.LastScreen(await RunOnProjectsAsync("tap new_project_button", "item projects_list 1 tap widget_rtcproject_delete"));

            Assert.Matches("\\[0\\](\\s+#[^\\n]*)*?\\s+#widget_rtcproject_title TextView \"Project 60\"", screen);
            Assert.DoesNotContain("\"Project 0\"", screen);
        }

        /// <summary>
        /// The name typed in the rename sheet replaces the project's name in the list.
        /// </summary>
        [Fact]
        public async Task RenamedProjectShowsItsNewName()
        {
            var screen = ServersFixture.LastScreen(await RunOnProjectsAsync("item projects_list 0 tap widget_rtcproject_rename", "type nameEditor Site A", "tap rename"));

            Assert.Contains("#widget_rtcproject_title TextView \"Site A\"", screen);
            Assert.DoesNotContain("\"Project 0\"", screen);
        }

        /// <summary>
        /// A project's scans are listed with VIS-linked scans as one group, and a deleted scan leaves the list.
        /// </summary>
        [Fact]
        public async Task ScansAreGroupedByVisAndDeletedScanLeaves()
        {
            var screen = ServersFixture.LastScreen(await RunOnProjectsAsync("item projects_list 0 tap widget_rtcproject_content", "item scansList 3 tap widget_scanitem_delete"));

            // The mocks' three scans of VIS group 123 (4000, 8000 and 10000 bytes) make one entry.
            Assert.Contains("#widget_vrgroup_title TextView \"3 scans\"", screen);
            Assert.Contains("21.5 KB\"", screen);
            // The deleted scan is the mocks' only one of 1000 bytes.
            Assert.Contains("#scansList MvxRecyclerView 3 items", screen);
            Assert.DoesNotContain("1000 B", screen);
        }

        /// <summary>
        /// Scan in a project starts a scan on the scanner and opens the scan screen.
        /// </summary>
        [Fact]
        public async Task ScanOpensTheRunningScan()
        {
            var screen = ServersFixture.LastScreen(await RunOnProjectsAsync("item projects_list 0 tap widget_rtcproject_content", "tap scanButton", "wait 4"));

            Assert.StartsWith("=== RtcScanActivity", screen);
            Assert.Contains("#button_stop_scanning ExtendedButton", screen);
        }

        /// <summary>
        /// A running scan counts down from its estimate, and Stop ends it and goes back to the project's scans.
        /// </summary>
        [Fact]
        public async Task RunningScanCountsDownAndStops()
        {
            var output = await RunOnProjectsAsync("item projects_list 0 tap widget_rtcproject_content", "tap scanButton", "wait 8", "tap button_stop_scanning");

            // The mocks' scan takes 26 s and reports its progress after 5 s.
            var running = output.Substring(output.LastIndexOf("=== RtcScanActivity", StringComparison.Ordinal));
            Assert.Contains("#text_view_scan_header TextView \"Scanning...\"", running);
            Assert.Contains("#text_view_estimation TextView \"0:2", running);
            var screen = ServersFixture.LastScreen(output);
            Assert.StartsWith("=== RtcScansActivity", screen);
            Assert.Contains("#scanButton ExtendedButton \"0:26\"", screen);
        }

        /// <summary>
        /// A VIS group opens its scans, all shown, and a tapped scan and All scans are unticked.
        /// </summary>
        [Fact]
        public async Task VisGroupShowsItsScansAndTapUnticksOne()
        {
            var screen = ServersFixture.LastScreen(await RunOnProjectsAsync("item projects_list 0 tap widget_rtcproject_content", "item scansList 0", "tap sceneModeButton", "item scansRecyclerView 1"));

            Assert.Contains("#scansRecyclerView MvxRecyclerView 4 items", screen);
            Assert.Contains("#rtc_visscanselect_all_checkBox MaterialCheckBox unchecked", screen);
            Assert.Matches("#widget_visscan_checkbox MaterialCheckBox unchecked\\s+#widget_visscan_title TextView \"test 2\"", screen);
            Assert.Matches("#widget_visscan_checkbox MaterialCheckBox checked\\s+#widget_visscan_title TextView \"test 3\"", screen);
        }

        /// <summary>Connects, opens the scanner's projects and runs the commands there.</summary>
        private Task<string> RunOnProjectsAsync(params string[] commands) =>
            _servers.RunDeviceAsync(Connect.Append("tap scanner_interaction_button").Concat(commands).ToArray());
    }
}
