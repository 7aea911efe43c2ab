using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Services;
using Microsoft.AspNetCore.Builder;
using Xamarin.Essentials;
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

        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs the device in a new data folder against the servers, feeding it the commands, and
        /// returns what it printed.
        /// </summary>
        public Task<string> RunDeviceAsync(params string[] commands) => RunDeviceInAsync(NewDataFolder(), commands);

        /// <summary>
        /// Runs the device on the data folder against the servers, feeding it the commands, and
        /// returns what it printed (the screens, then the app's log).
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

        [Fact]
        public async Task StoredSignedInUserShowsHome()
        {
            var data = ServersFixture.NewDataFolder();
            DeviceHost.AppDataDirectory = data;
            // An earlier launch of the app on this phone, then a sign-in kept in its secure storage.
            Assert.True(VersionTracking.IsFirstLaunchEver);
            using var http = new HttpClient();
            var login = await http.PostAsync(_servers.BaseUrl + "mybrinotro/api/v1/login.json", new StringContent(
                "{\"user\":{\"email\":\"anna.meyer@example.com\",\"password\":\"Secret123\"}}", Encoding.UTF8, "application/json"));
            var token = (string)JsonNode.Parse(await login.Content.ReadAsStringAsync())["auth_token"];
            await new UserContext(new SecureStorageService(new XamarinEssentialsWrapper()))
                .StoreAsync(new MyBrinotroUser { Email = "anna.meyer@example.com", Name = "Anna Meyer", AuthToken = token });

            var screen = await _servers.RunDeviceInAsync(data);

            Assert.Contains("=== HomeActivity", screen);
        }

        private static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "device-test-" + Guid.NewGuid().ToString("N"));
    }
}
