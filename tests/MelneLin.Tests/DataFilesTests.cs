/*
 * Reads the shipped data files through the app's FileProvider, backed here by a stub that maps
 * every requested path into an Assets folder under the test output directory. The tests load the
 * translations and check that each Translations key resolves to text. They also parse the time
 * zone list, drive the time zone settings view model until it finishes loading, and read the
 * licence texts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Localization;
using MelneLin.Services;
using MelneLin.Services.Interfaces;
using MelneLin.Services.Mocks;
using MelneLin.ViewModels.Ray;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// The data shipped in the head's assets, read the way the app reads it.
    /// </summary>
    public class DataFilesTests
    {
        /// <summary>
        /// Resolves every path against Assets beside the test binaries, so the files have to be
        /// present in the output folder.
        /// </summary>
        private sealed class AssetsFolder : IPlatformFileProvider
        {
            private static string PathOf(string filePath) => Path.Combine(AppContext.BaseDirectory, "Assets", filePath);

            public Task<string> ReadAllTextAsync(string filePath, CancellationToken token) => File.ReadAllTextAsync(PathOf(filePath), token);

            public Stream GetStream(string filePath) => File.OpenRead(PathOf(filePath));

            public bool Exists(string filePath) => File.Exists(PathOf(filePath));
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own provider.
        /// </summary>
        private readonly FileProvider _files = new FileProvider(new AssetsFolder());

        /// <summary>
        /// A key without a text throws when a screen asks for it.
        /// </summary>
        [Fact]
        public void EveryTranslationKeyHasAText()
        {
            var provider = new JsonTextProvider();
            provider.LoadJsonFromStream(_files.GetStream(InternalFileType.Localization, "translations.json"));

            // Collects the value of every public static field of Translations; these values are
            // the keys the screens ask for.
            var keys = typeof(Translations).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(x => (string)x.GetValue(null))
                .ToList();

            // Pins the number of keys, so adding or removing a field in Translations means
            // changing this count.
            Assert.Equal(294, keys.Count);
            // The key is passed as the assertion message, so a failure names the key that has no
            // text.
            Assert.All(keys, key => Assert.False(string.IsNullOrWhiteSpace(provider.GetText(null, null, key)), key));
        }

        [Fact]
        public async Task EveryTimeZoneParses()
        {
            var zones = (await _files.ReadAllTextAsync<IEnumerable<TimeZoneFileItem>>(InternalFileType.Data, "timeZones.json", CancellationToken.None))
                .Select(x => new TimeZoneItem(x.Offset, x.Cities, x.Code))
                .ToList();

            // These two entries, one half an hour ahead and one half an hour behind a whole hour,
            // check that the parsed Offset keeps both its minutes and its sign; for example, St
            // Johns has to come out as minus 3:30.
            Assert.Contains(zones, x => x.Code == "Asia/Kolkata" && x.Offset == new TimeSpan(5, 30, 0));
            Assert.Contains(zones, x => x.Code == "America/St_Johns" && x.Offset == -new TimeSpan(3, 30, 0));
            // No two entries may share a code, because the next test expects the page to find the
            // current zone by its code.
            Assert.Equal(zones.Count, zones.Select(x => x.Code).Distinct().Count());
        }

        /// <summary>
        /// The zone set on the Ray is preselected when the page opens again, not an earlier
        /// entry with the same offset.
        /// </summary>
        [Fact]
        public async Task ScannersZoneIsPreselectedByItsCode()
        {
            var scanner = new MockMaintenanceOperationsService();
            // The mock scanner now reports Europe/Berlin, which the view model is expected to
            // preselect.
            await scanner.SetTimeZoneAsync("Europe/Berlin", CancellationToken.None);
            var viewModel = new RayTimeZoneSettingsViewModel(new RayScannerStorage(null, new ConfigurationBuilder().Build()), _files, scanner,
                new MemoryCache(new MemoryCacheOptions()), null, NullLogger<RayTimeZoneSettingsViewModel>.Instance) { TextProvider = new KeyTextProvider() };

            viewModel.ViewCreated();
            // Loading goes on after ViewCreated returns, so the test polls every 50 ms until the
            // list is filled and the loading flag is cleared.
            while (viewModel.TimeZonesCollection.Count == 0 || viewModel.State.HasFlag(RayTimeZoneSettingsStateType.TimeZonesLoading))
            {
                await Task.Delay(50);
            }

            Assert.Equal("Europe/Berlin", viewModel.TimeZonesCollection[viewModel.CurrentTimeZoneIndex].Code);
        }

        /// <summary>
        /// One missing licence file fails the whole About page.
        /// </summary>
        [Fact]
        public async Task LicencesOfEveryPackageAreRead()
        {
            var licenses = await new AppLicensesService(_files).GetLicensesAsync(CancellationToken.None);

            // In the joined text, each package name is followed by a line break.
            Assert.Contains("Polly" + Environment.NewLine, licenses);
            Assert.Contains("Square.Picasso" + Environment.NewLine, licenses);
            Assert.Contains("Permission is hereby granted", licenses);
        }
    }
}
