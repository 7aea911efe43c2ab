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
            var screen = await RunDeviceAsync(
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

        /// <summary>
        /// Runs the device in a new data folder against the servers with these commands and returns
        /// what it printed.
        /// </summary>
        private async Task<string> RunDeviceAsync(params string[] commands)
        {
            var data = Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            foreach (var arg in new[] { "exec", "--runtimeconfig", "Device.Tests.runtimeconfig.json", "--depsfile", "Device.Tests.deps.json",
                         "Device.dll", "--data", data, "--server", _servers.BaseUrl })
            {
                start.ArgumentList.Add(arg);
            }

            using var device = Process.Start(start);
            var error = device.StandardError.ReadToEndAsync();
            foreach (var command in commands)
            {
                await device.StandardInput.WriteLineAsync(command);
            }
            await device.StandardInput.WriteLineAsync("quit");
            device.StandardInput.Close();
            var output = await device.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromMinutes(2));
            await device.WaitForExitAsync();
            Directory.Delete(data, true);
            await error;
            return output;
        }
    }
}
