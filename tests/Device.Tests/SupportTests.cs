using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Support: a signed-in user opens one of her tickets from the list and reads its comments.
    /// </summary>
    public class SupportTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public SupportTests(ServersFixture servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task OpenedTicketShowsItsComments()
        {
            // The list is sorted by the last update: №502, №501, №503.
            var screen = await RunDeviceAsync(
                "tap apply", "tap button_myartec", "type email anna.meyer@example.com", "type password Secret123",
                "tap loginButton", "wait 3", "tap support_help", "wait 2", "item ticketsList 1", "wait 2");

            var ticket = screen.Substring(screen.LastIndexOf("=== TicketActivity", StringComparison.Ordinal));
            Assert.Contains("\"№501\"", ticket);
            Assert.Contains("RecyclerView 2 items", ticket);
            Assert.Contains("Please turn location on and try again.", ticket);
        }

        /// <summary>
        /// Runs the device in a new data folder against the servers, feeding it the commands, and
        /// returns what it printed.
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
            return output + await error;
        }
    }
}
