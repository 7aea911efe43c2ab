using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Device.Tests
{
    /// <summary>
    /// Starts the server stand-ins (stubs/Servers) on a free loopback port for the device.
    /// </summary>
    public sealed class ServersFixture : IAsyncLifetime
    {
        public WebApplication App { get; private set; }

        public string BaseUrl => App.Urls.First() + "/";

        public async Task InitializeAsync()
        {
            App = Servers.ServersApp.Build(new[] { "--Port=0" });
            await App.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await App.DisposeAsync();
        }

        /// <summary>The last screen the device printed.</summary>
        public static string LastScreen(string output) => output.Substring(output.LastIndexOf("=== ", StringComparison.Ordinal));

        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs the device in a new data folder against the servers, feeding it the commands, and
        /// returns what it printed; the folder is deleted afterwards.
        /// </summary>
        public async Task<string> RunDeviceAsync(params string[] commands)
        {
            var data = NewDataFolder();
            var output = await RunDeviceInAsync(data, commands);
            Directory.Delete(data, true);
            return output;
        }

        /// <summary>
        /// Runs the device on the data folder against the servers, feeding it the commands, and
        /// returns what it printed (the screens, then the app's log); the folder is kept. A first
        /// command "--tablet" starts a tablet-sized device.
        /// </summary>
        public async Task<string> RunDeviceInAsync(string data, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            // The device runs on this folder's runtime settings: its libraries come from the same
            // frameworks as the servers' (ASP.NET Core's shared framework).
            foreach (var arg in new[] { "exec", "--runtimeconfig", "Device.Tests.runtimeconfig.json", "--depsfile", "Device.Tests.deps.json",
                         "Device.dll", "--data", data, "--server", BaseUrl })
            {
                start.ArgumentList.Add(arg);
            }
            var tablet = commands.FirstOrDefault() == "--tablet";
            if (tablet)
            {
                start.ArgumentList.Add("--tablet");
            }

            using var device = Process.Start(start);
            var error = device.StandardError.ReadToEndAsync();
            foreach (var command in commands.Skip(tablet ? 1 : 0))
            {
                await device.StandardInput.WriteLineAsync(command);
            }
            await device.StandardInput.WriteLineAsync("quit");
            device.StandardInput.Close();
            var output = await device.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromMinutes(2));
            await device.WaitForExitAsync();
            return output + await error;
        }
    }

    /// <summary>
    /// The start: the device launches the head's launcher activity in a data folder of its own and
    /// the app runs to its first screen.
    /// </summary>
    public class StartTests : IClassFixture<ServersFixture>
    {
        private readonly ServersFixture _servers;

        public StartTests(ServersFixture servers)
        {
            _servers = servers;
        }

        [Fact]
        public async Task FirstLaunchShowsMain()
        {
            var screen = await _servers.RunDeviceAsync();

            Assert.Contains("=== MainPhoneActivity", screen);
        }

        /// <summary>
        /// A user who signed in at one launch sees Home at the next.
        /// </summary>
        [Fact]
        public async Task StoredSignedInUserShowsHome()
        {
            var data = ServersFixture.NewDataFolder();
            await _servers.RunDeviceInAsync(data, AccountTests.SignIn);

            var screen = await _servers.RunDeviceInAsync(data);
            Directory.Delete(data, true);

            Assert.Contains("=== HomeActivity", screen);
        }
    }
}
