/*
 * Stores the active scan as JSON in preferences under a single key and keeps no copy in memory.
 * Each get deserializes a new object, so changes to it are not saved until it is assigned back.
 * When deserialization fails, get returns null.
 */
using MelneLin.Definitions.Models;
using MelneLin.Services.Interfaces;
using Newtonsoft.Json;

namespace MelneLin.Services
{
    public class RtcActiveScanProvider : IRtcActiveScanProvider
    {
        private readonly IXamarinEssentialsPreferences _xamarinEssentialsPreferences;
        private readonly JsonConverterService _jsonConverterService;

        public RtcActiveScanProvider(IXamarinEssentialsPreferences xamarinEssentialsPreferences, JsonConverterService jsonConverterService)
        {
            _xamarinEssentialsPreferences = xamarinEssentialsPreferences;
            _jsonConverterService = jsonConverterService;
        }

        public RtcActiveScan ActiveScan
        {
            get => _jsonConverterService.TryDeserializeObject<RtcActiveScan>(_xamarinEssentialsPreferences.GetPreference("RtcActiveScanCache", null), out var value) ? value : null;
            set => _xamarinEssentialsPreferences.SetPreference("RtcActiveScanCache", JsonConvert.SerializeObject(value));
        }
    }
}
