using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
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
        /// Main → Connect to scanner → Ray, with the scanner's network in reach, until the connect
        /// has read the scanner; then the commands that follow.
        /// </summary>
        private static string[] Connected(params string[] then) =>
            new[] { "wifi add RY1-0001 ray-stand-in-password", "tap connectToScannerButton", "item rv_new_connection 0", "wait 4" }.Concat(then).ToArray();

        /// <summary>
        /// A connected Ray is listed among the recent connections, and picking it opens its
        /// connect page for that serial number.
        /// </summary>
        [Fact]
        public async Task RecentConnectionOpensItsScanner()
        {
            var output = await _servers.RunDeviceAsync(Connected("back", "tap connectToScannerButton", "item rvRecentlyConnected 0"));

            Assert.Contains("#recent_exchanges_item_serial_number TextView \"123456 •", output);
            var screen = ServersFixture.LastScreen(output);
            Assert.Contains("=== RayConnectActivity", screen);
            Assert.Contains("#textView_rayConnect_bottomSheet_serial TextView \"123456\"", screen);
            Assert.Contains("#button_rayConnect_bottomSheet_scanner_interaction ExtendedButton \"Connect\"", screen);
        }

        /// <summary>
        /// Main → Connect to scanner → Ray joins the scanner's network and reads it.
        /// </summary>
        [Fact]
        public async Task ConnectOverWifiReadsTheScanner()
        {
            var screen = ServersFixture.LastScreen(await _servers.RunDeviceAsync(Connected()));

            Assert.Contains("#button_rayConnect_bottomSheet_scanner_interaction ExtendedButton \"Scan\"", screen);
            Assert.Contains("#textView_rayConnect_bottomSheet_serial TextView \"123456\"", screen);
        }

        /// <summary>
        /// The menu's manual connection shows the Wi-Fi steps, and Copy password puts the
        /// scanner's Wi-Fi password on the clipboard; once the phone is on that Wi-Fi and
        /// connected, the steps give way to the scanner's stats.
        /// </summary>
        [Fact]
        public async Task ManualConnectionCopiesTheWifiPassword()
        {
            var output = await _servers.RunDeviceAsync(
                "tap connectToScannerButton", "item rv_new_connection 0", "tap button_rayConnect_menu", "dialog 0", "tap button_rayConnect_bottomSheet_copyPassword",
                "wifi add RY1-0001 ray-stand-in-password", "wait 4");

            var screen = ServersFixture.LastScreen(output.Substring(0, output.IndexOf("> wifi add", StringComparison.Ordinal)));
            Assert.Contains("#layout_rayConnect_bottomSheet_wifiInfo", screen);
            Assert.Contains("clipboard: \"ray-stand-in-password\"", screen);
            var connected = ServersFixture.LastScreen(output);
            Assert.DoesNotContain("#layout_rayConnect_bottomSheet_wifiInfo", connected);
            Assert.Contains("#layout_rayConnect_bottomSheet_stats", connected);
        }

        /// <summary>
        /// The learning centre lists the playlist's public videos; the private and unlisted
        /// ones stay out.
        /// </summary>
        [Fact]
        public async Task LearningCentreListsOnlyPublicVideos()
        {
            var screen = ServersFixture.LastScreen(await _servers.RunDeviceAsync("tap connectToScannerButton", "item rv_new_connection 0"));

            Assert.Contains("#textView_rayConnect_bottomSheet_learningCenter_counter TextView \"(3)\"", screen);
            Assert.Contains("#title TextView \"Ray: first connection\"", screen);
            Assert.Contains("#title TextView \"Ray: choosing scan zones\"", screen);
            Assert.Contains("#title TextView \"Ray: software update\"", screen);
            Assert.DoesNotContain("Private video", screen);
            Assert.DoesNotContain("Ray: updating calibration", screen);
        }

        /// <summary>
        /// A scan started from the scan page runs until Stop, and the page returns to its
        /// settings once the scanner has stopped.
        /// </summary>
        [Fact]
        public async Task StartedScanStops()
        {
            var output = await _servers.RunDeviceAsync(Connected(
                "tap button_rayConnect_bottomSheet_scanner_interaction", "tap scan_button", "wait 6", "tap scan_process_button", "wait 4"));

            Assert.Contains("#scan_process_button ExtendedButton \"Stop\"", ServersFixture.LastScreen(output.Substring(0, output.LastIndexOf("> tap scan_process_button", StringComparison.Ordinal))));
            var screen = ServersFixture.LastScreen(output);
            Assert.Contains("=== RayScanActivity", screen);
            Assert.DoesNotContain("#scan_process_bottom_sheet", screen);
            Assert.Contains("#scan_button ExtendedButton \"Scan\"", screen);
        }

        /// <summary>
        /// The menu's preview images list the scanner's previews, oldest capture first and
        /// no other files, and a tapped one opens full size.
        /// </summary>
        [Fact]
        public async Task PreviewImagesListAndOpen()
        {
            var output = await _servers.RunDeviceAsync(Connected("tap button_rayConnect_menu", "dialog 0", "item recycler_view 0"));

            var list = output.Substring(output.LastIndexOf("=== RayPreviewResultsActivity", StringComparison.Ordinal));
            Assert.Contains("#recycler_view MvxRecyclerView 3 items", list);
            Assert.Matches(@"\[0\]\s+#preview_result_image ImageView\s+#preview_result_title TextView ""scan_24_03_14_16_45_Preview.jpg""", list);
            Assert.DoesNotContain(".fls", list);
            Assert.Contains("=== ScalableImageActivity", ServersFixture.LastScreen(output));
        }

        /// <summary>
        /// A picked .rpr file is sent to the scanner and made its calibration; the sheet
        /// closes once the scanner has taken it.
        /// </summary>
        [Fact]
        public async Task CalibrationFileIsSentToTheScanner()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rpr");
            await File.WriteAllTextAsync(file, "calibration");

            var output = await _servers.RunDeviceAsync(Connected("tap button_rayConnect_menu", "dialog 1", "tap button", "pick " + file, "wait 7"));
            File.Delete(file);

            Assert.Contains("dialog: RayCalibrationSettingsFragment", output);
            var screen = ServersFixture.LastScreen(output);
            Assert.Contains("=== RayConnectActivity", screen);
            Assert.DoesNotContain("dialog:", screen);
        }

        /// <summary>
        /// A picked release package is uploaded and installed, the scanner restarts and
        /// the phone joins its Wi-Fi again.
        /// </summary>
        [Fact]
        public async Task SoftwareUpdateReconnects()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                zip.CreateEntry("release/MaintService.exe");
                zip.CreateEntry("release/SurphaserService.exe");
            }

            var output = await _servers.RunDeviceAsync(Connected("tap button_rayConnect_menu", "dialog 2", "tap btn_update", "pick " + file, "wait 19"));
            File.Delete(file);

            var screen = ServersFixture.LastScreen(output);
            Assert.Contains("#header TextView \"Software updated\"", screen);
            Assert.Contains("#message TextView \"The scanner was updated and the app is connected to it again.\"", screen);
        }
    }
}
