/*
 * On entering the disconnected state, cancels the info-update background task and clears scanner
 * storage, undoing what the connected strategy set up. Cancellation is only signalled, so the job
 * may still be finishing when storage is cleared.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using MelneLin.States.Contexts;

namespace MelneLin.States
{
    /// <inheritdoc />
    public class RayScannerDisconnectedStateStrategy : RayScannerStateStrategy<RayScannerDisconnectedStateContext>
    {
        private readonly IBackgroundTaskService _backgroundTaskService;
        private readonly IRayScannerStorage _storage;

        /// <inheritdoc />
        public RayScannerDisconnectedStateStrategy(
            IBackgroundTaskService backgroundTaskService,
            IRayScannerStorage storage)
        {
            _backgroundTaskService = backgroundTaskService;
            _storage = storage;
        }

        /// <inheritdoc/>
        public override Task TransitAsync(RayScannerDisconnectedStateContext disconnectedStateContext)
        {
            _backgroundTaskService.CancelTask(BackgroundTaskType.RaySdkInfoUpdate);
            _storage.Clear();
            return Task.CompletedTask;
        }
    }
}
