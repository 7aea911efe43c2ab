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

            var screen = await RunDeviceAsync("tap apply", "tap button_google", "open " + page);

            Assert.Contains("sign-in page waiting: " + page, screen);
            Assert.Contains("=== HomeActivity", screen.Substring(screen.IndexOf("> open", StringComparison.Ordinal)));
        }

        /// <summary>
        /// Runs the device on a new data folder, feeds it the commands and returns what it printed.
        /// </summary>
        private async Task<string> RunDeviceAsync(params string[] commands)
        {
            var data = Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            foreach (var arg in new[] { "exec", "--runtimeconfig", "Device.Tests.runtimeconfig.json", "--depsfile", "Device.Tests.deps.json",
                         "Device.dll", "--data", data, "--server", _servers.BaseUrl })
            {
                start.ArgumentList.Add(arg);
            }

            using var device = Process.Start(start);
            foreach (var command in commands)
            {
                await device.StandardInput.WriteLineAsync(command);
            }
            await device.StandardInput.WriteLineAsync("quit");
            device.StandardInput.Close();
            var output = await device.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromMinutes(2));
            await device.WaitForExitAsync();
            Directory.Delete(data, true);
            return output;
        }
    }
}
