/*
 * Checks that RTC scan options written through one provider are read back by a new provider built
 * on the same preferences wrapper, JSON converter and AutoMapper mapper. It also checks that an
 * absent or unparsable stored value gives the default settings. The constructor points the
 * Essentials app-data folder at a fresh directory before any provider is built, so each test
 * starts with no stored preferences.
 */
using AutoMapper;
using MelneLin.Definitions;
using MelneLin.Definitions.Types;
using MelneLin.Services;
using MelneLin.ViewModels.Alrinor;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// The RTC scan options are kept in the preferences between runs (the scan name is not).
    /// </summary>
    public class RtcScanSettingsProviderTests
    {
        private readonly XamarinEssentialsWrapper _preferences = new XamarinEssentialsWrapper();
        private readonly JsonConverterService _json = new JsonConverterService(NullLogger<JsonConverterService>.Instance);
        private readonly IMapper _mapper;

        public RtcScanSettingsProviderTests()
        {
            // xUnit creates a new class instance for each test, so every test gets its own fresh
            // folder and its own mapper.
            AppData.UseFreshFolder();
            _mapper = new MapperConfiguration(x => x.AddProfile(new AppMapperProfile(_json, null))).CreateMapper();
        }

        private RtcScanSettingsProvider NewProvider() => new RtcScanSettingsProvider(_preferences, _json, _mapper);

        [Fact]
        public void SettingsAreKeptBetweenRuns()
        {
            NewProvider().Settings = new RtcScanSettings
            {
                Resolution = RtcResolutionType.Low,
                IsDoubleScanning = true,
                IsCapturingImage = false,
                ScanName = "Hall"
            };

            // This is a second provider instance, so the values must come back through the stored
            // preferences and not from the object that was written to.
            var settings = NewProvider().Settings;

            Assert.Equal(RtcResolutionType.Low, settings.Resolution);
            Assert.True(settings.IsDoubleScanning);
            Assert.False(settings.IsCapturingImage);
            Assert.Null(settings.ScanName);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("{not json")]
        public void MissingOrUnreadableSettingsGiveTheDefaults(string stored)
        {
            // The null row leaves the key unset; the other row stores text that cannot be parsed
            // as JSON under the key the provider reads.
            if (stored != null)
                _preferences.SetPreference("RtcScanSettingsCache", stored);

            var settings = NewProvider().Settings;

            // The expected defaults are High resolution, image capture and visual tracking on, and
            // double scanning off.
            Assert.Equal(RtcResolutionType.High, settings.Resolution);
            Assert.True(settings.IsCapturingImage);
            Assert.True(settings.IsVisualTracking);
            Assert.False(settings.IsDoubleScanning);
        }
    }
}
