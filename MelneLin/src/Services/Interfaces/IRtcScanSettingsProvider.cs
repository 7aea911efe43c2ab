using MelneLin.ViewModels.Alrinor;

namespace MelneLin.Services.Interfaces
{
    public interface IRtcScanSettingsProvider
    {
        /// <summary>
        /// Alrinor scan settings shared between screens; null when none are set.
        /// </summary>
        public RtcScanSettings? Settings { get; set; }
    }
}
