/*
 * Declares checking, running and cancelling background work, each keyed by a BackgroundTaskType
 * value.
 */
using MelneLin.Definitions.Types;

namespace MelneLin.Services.Interfaces
{
    public interface IBackgroundTaskService
    {
        bool IsTaskRunning(BackgroundTaskType taskType);
        void Run(BackgroundTaskType taskType);
        void CancelTask(BackgroundTaskType taskType);
    }
}
