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
            var screen = await RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email anna.meyer@example.com", "type password Secret123", "tap loginButton", "wait 3",
                "tap toolbar", "wait 1", "tap openMyBrinotroButton", "wait 2", "marker map_fragment 0");

            Assert.Contains("#resellersRecyclerView MvxRecyclerView 1 items", screen);
            Assert.Contains("#officeName TextView \"Nordscan GmbH\"", screen);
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
            Directory.Delete(data, true);
            return output + await error;
        }
    }
}
