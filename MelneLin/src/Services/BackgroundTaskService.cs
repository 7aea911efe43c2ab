/*
 * Keeps at most one background job per task type, stored with its cancellation source in a
 * concurrent dictionary. Run(type) first cancels any earlier job of that type, then resolves the
 * job object from the MvvmCross container and starts it. A continuation removes the entry when the
 * job ends, but only if the entry still holds that same task. CancelTask signals cancellation and
 * removes the entry without waiting for the job to stop.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.BackgroundTasks;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MvvmCross;

namespace MelneLin.Services
{
    public class BackgroundTaskService : IBackgroundTaskService
    {
        private readonly ConcurrentDictionary<BackgroundTaskType, (Task task, CancellationTokenSource cancellationTokenSource)> _tasks;

        public BackgroundTaskService()
        {
            _tasks = new ConcurrentDictionary<BackgroundTaskType, (Task task, CancellationTokenSource cancellationTokenSource)>();
        }

        /// <summary>
        /// True while an entry exists. The entry lasts until the completion continuation or
        /// CancelTask removes it.
        /// </summary>
        public bool IsTaskRunning(BackgroundTaskType taskType) => _tasks.TryGetValue(taskType, out var task);

        public void Run(BackgroundTaskType taskType)
        {
            CancelTask(taskType);

            switch (taskType)
            {
                case BackgroundTaskType.RaySdkInfoUpdate:
                    // TryResolve yields null when the type is not registered, and then nothing is
                    // started.
                    var updateRaySdkInfoBackgroundTask = Mvx.IoCProvider.TryResolve<UpdateRaySdkInfoBackgroundTask>();
                    if (updateRaySdkInfoBackgroundTask != null)
                    {
                        Run(
                            BackgroundTaskType.RaySdkInfoUpdate,
                            updateRaySdkInfoBackgroundTask.RunAsync,
                            null);
                    }

                    break;
            }
        }

        public void CancelTask(BackgroundTaskType taskType)
        {
            // Returns early when there is no entry or its token is already cancelled. A source
            // created with new CancellationTokenSource can always be cancelled, so the
            // CanBeCanceled test never skips entries made here.
            if (!_tasks.TryGetValue(taskType, out var data)
                || !data.cancellationTokenSource.Token.CanBeCanceled
                || data.cancellationTokenSource.Token.IsCancellationRequested)
            {
                return;
            }

            data.cancellationTokenSource.Cancel();
            _tasks.TryRemove(taskType, out _);
        }

        private void Run(BackgroundTaskType taskType, Func<CancellationToken, Task> task, Func<Task, Task> onComplete)
        {
            // The public Run cancels first, so this throws only if another caller added the same
            // type in between.
            if (_tasks.TryGetValue(taskType, out _))
            {
                throw new BackgroundTaskServiceException("Task already running");
            }

            var cancellationTokenSource = new CancellationTokenSource();

            // Calling the delegate starts the job here, and it runs synchronously until its first
            // await. The TryAdd result is ignored.
            _tasks.TryAdd(taskType, (task(cancellationTokenSource.Token), cancellationTokenSource));

            _tasks[taskType].task.ContinueWith(async t =>
            {
                if (onComplete != null)
                {
                    await onComplete(t);
                }

                // Comparing task identity stops an old job's completion from removing a
                // replacement that was added after it was cancelled.
                if (_tasks.TryGetValue(taskType, out var taskData) && t == taskData.task)
                {
                    _tasks.TryRemove(taskType, out _);
                }
            });
        }
    }
}
