/*
 * Describes a background job that reports its BackgroundTaskType and runs asynchronously,
 * receiving a CancellationToken from the caller.
 */
using MelneLin.Definitions.Types;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelneLin.Definitions.BackgroundTasks
{
    public interface IBackgroundTask
    {
        BackgroundTaskType Type { get; }
        Task RunAsync(CancellationToken token);
    }
}
