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
            var connected = await RunDeviceAsync("wifi add RY1-0001 ray-stand-in-password", "tap connectToScannerButton", "item rv_new_connection 0", "wait 6");
            Assert.Contains("#button_rayConnect_bottomSheet_scanner_interaction ExtendedButton \"Scan\"", connected);
            Assert.Contains("#textView_rayConnect_bottomSheet_serial TextView \"123456\"", connected);

            var wifiOff = await RunDeviceAsync("wifi off", "tap connectToScannerButton", "item rv_new_connection 0", "wait 1");
            Assert.Contains("dialog: AlertDialog \"Wi-Fi is off\"", wifiOff);
        }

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
            await error;
            Directory.Delete(data, true);
            return output;
        }
    }
}
