/*
 * Holds the latest battery and memory responses as bindable properties and turns the memory
 * response into display text. Setting MemoryStatus recomputes MemoryStr and raises its change
 * notification.
 */
using SolbeRio.Definitions.Responses;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MvvmCross.Localization;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Alrinor
{
    public class AlrinorFacadeSubscriber : MvxNotifyPropertyChanged
    {
        private readonly IHumanizerService _humanizerService;
        private readonly IMvxTextProvider _textProvider;
        private BatteryResponse _batteryStatus;
        private MemoryResponse _memoryStatus;

        public AlrinorFacadeSubscriber(IHumanizerService humanizerService, IMvxTextProvider textProvider)
        {
            _humanizerService = humanizerService;
            _textProvider = textProvider;
        }

        public BatteryResponse BatteryStatus
        {
            get => _batteryStatus;
            set => SetProperty(ref _batteryStatus, value);
        }

        public MemoryResponse MemoryStatus
        {
            get => _memoryStatus;
            set
            {
                // SetProperty returns false when the value is unchanged, so MemoryStr is neither
                // recomputed nor re-announced.
                if (!SetProperty(ref _memoryStatus, value))
                {
                    return;
                }

                // This parses as (IsAttached ?? false) ? … : …. A null status or a detached memory
                // gives the "RtcInfo.NoMemory" text. An attached one gives the humanized free
                // bytes followed by the free-space hint.
                MemoryStr = _memoryStatus?.IsAttached ?? false ?
                                _humanizerService.GetSizeString(_memoryStatus.FreeBytes) + " " + _textProvider.GetText("RtcInfo.MemoryFreeSpace.Hint")
                                : _textProvider.GetText("RtcInfo.NoMemory");

                // MemoryStr has a plain private setter, so its change has to be raised here by
                // hand.
                RaisePropertyChanged(() => MemoryStr);
            }
        }

        public string MemoryStr { get; private set; }
    }
}
