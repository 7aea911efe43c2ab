/*
 * On entering the connected state, records the Wi-Fi SSID in scanner storage. It then loads the
 * first saved scanner record for the serial number and, if that record has scan settings, maps
 * them into storage. Finally it starts the info-update background task. When no record or no
 * settings are found, the settings already in storage are left as they are. All the work is
 * synchronous, and the returned task is already complete.
 */
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using MelneLin.States.Contexts;
using AutoMapper;
using Storage.Interfaces;

namespace MelneLin.States
{
    /// <inheritdoc />
    public class RayScannerConnectedStateStrategy : RayScannerStateStrategy<RayScannerConnectedStateContext>
    {
        private readonly IRayScannerStorage _storage;
        private readonly IRayScannerRepository _rayScannerRepository;
        private readonly IBackgroundTaskService _backgroundTaskService;
        private readonly IMapper _mapper;

        /// <inheritdoc />
        public RayScannerConnectedStateStrategy(
            IRayScannerStorage storage,
            IRayScannerRepository rayScannerRepository,
            IBackgroundTaskService backgroundTaskService,
            IMapper mapper)
        {
            _storage = storage;
            _rayScannerRepository = rayScannerRepository;
            _backgroundTaskService = backgroundTaskService;
            _mapper = mapper;
        }

        /// <inheritdoc />
        public override Task TransitAsync(RayScannerConnectedStateContext connectedStateContext)
        {
            _storage.WifiSsid = connectedStateContext.WifiSsid;

            var scanSettings = _rayScannerRepository
                .GetBySerialNumber(connectedStateContext.SerialNumber)
                .FirstOrDefault()
                ?.ScanSettings;

            if (scanSettings != null)
            {
                _storage.ScanSettings = _mapper.Map<RayScanSettings>(scanSettings);
            }

            // BackgroundTaskService.Run cancels any earlier run of this type first, so connecting
            // again restarts the update.
            _backgroundTaskService.Run(BackgroundTaskType.RaySdkInfoUpdate);

            return Task.CompletedTask;
        }
    }
}
