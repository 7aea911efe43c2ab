/*
 * Reads the settings from preferences once, in the constructor, mapping them from their stored
 * form, and uses new defaults when that read fails. The getter returns the same cached instance,
 * so changes to it persist only when Settings is assigned again.
 */
using MelneLin.Definitions.Models;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Alrinor;
using AutoMapper;
using Newtonsoft.Json;

namespace MelneLin.Services
{
    public class RtcScanSettingsProvider : IRtcScanSettingsProvider
    {
        private readonly IXamarinEssentialsPreferences _xamarinEssentialsPreferences;
        private readonly IMapper _mapper;

        private RtcScanSettings _settings;

        public RtcScanSettingsProvider(IXamarinEssentialsPreferences xamarinEssentialsPreferences, JsonConverterService jsonConverterService, IMapper mapper)
        {
            _xamarinEssentialsPreferences = xamarinEssentialsPreferences;
            _mapper = mapper;
            _settings = jsonConverterService.TryDeserializeObject<RtcScanPreferenceSettings>(_xamarinEssentialsPreferences.GetPreference("RtcScanSettingsCache", null), out var value) ? _mapper.Map<RtcScanSettings>(value) : new RtcScanSettings();
        }

        public RtcScanSettings Settings
        {
            get => _settings;
            // The assignment inside the Map call updates the cache first, so the saved JSON always
            // matches the value Settings returns.
            set => _xamarinEssentialsPreferences.SetPreference("RtcScanSettingsCache", JsonConvert.SerializeObject(_mapper.Map<RtcScanPreferenceSettings>(_settings = value)));
        }
    }
}
