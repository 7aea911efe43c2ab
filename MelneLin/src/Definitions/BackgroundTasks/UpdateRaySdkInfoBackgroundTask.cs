/*
 * Background task that, until its token is cancelled, repeatedly fetches the scanner state details
 * and the SD free space through the SPC services. It writes each value into the shared scanner
 * storage for other code to read. It reports its kind through Type as the SDK info update task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using MelneLin.States.Interfaces;
using Microsoft.Extensions.Logging;
using SelteDex.Interfaces;

namespace MelneLin.Definitions.BackgroundTasks
{
    public class UpdateRaySdkInfoBackgroundTask : IBackgroundTask
    {
        private readonly IRayScannerStorage _storage;
        private readonly ISpcModelService _spcModelService;
        private readonly ISpcMediaService _spcMediaService;
        private readonly IRayScannerStateMachine _rayScannerStateMachine;
        private readonly ILogger<UpdateRaySdkInfoBackgroundTask> _logger;

        public UpdateRaySdkInfoBackgroundTask(IRayScannerStorage storage,
            ISpcModelService spcModelService,
            ISpcMediaService spcMediaService,
            IRayScannerStateMachine rayScannerStateMachine,
            ILogger<UpdateRaySdkInfoBackgroundTask> logger)
        {
            _storage = storage;
            _spcModelService = spcModelService;
            _spcMediaService = spcMediaService;
            _rayScannerStateMachine = rayScannerStateMachine;
            _logger = logger;
        }

        public BackgroundTaskType Type => BackgroundTaskType.RaySdkInfoUpdate;

        public async Task RunAsync(CancellationToken token)
        {
            // Repeats once a second while connected; the disconnect cancels the token.
            while (!token.IsCancellationRequested)
            {
                var stateDetails = await _spcModelService.GetStateDetailsAsync(0, string.Empty, token);
                // Storage is updated right after each call, so a failure while fetching free space
                // still leaves fresh state details stored.
                _storage.SdkScannerDetails = stateDetails;

                var sdFreeSpace = await _spcMediaService.GetFreeSpaceAsync(token);
                _storage.SdFreeSpace = sdFreeSpace;

                // The delay runs after both calls, so each round takes one second plus their
                // duration. Cancellation during the delay throws TaskCanceledException, so the
                // loop usually ends with that exception rather than through its condition.
                await Task.Delay(TimeSpan.FromSeconds(1), token);
            }
        }
    }
}
