/*
 * Adds a timeout to a task by racing it against Task.Delay. If the task finishes first, its result
 * or exception passes through. Otherwise a TimeoutException is thrown, or the onTimeout callback
 * supplies the outcome instead. Timing out does not stop the original task, which keeps running.
 * The timer's cancellation source is disposed when the method exits either way.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelneLin.Helpers
{
    public static class TaskExtensions
    {
        #region Public helpers
        public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, TimeSpan timeout, Func<TResult> onTimeout = null)
        {
            var timeoutCancellationTokenSource = new CancellationTokenSource();

            using (timeoutCancellationTokenSource)
            {
                // The token lets the delay's timer be released when the task wins the race.
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    timeoutCancellationTokenSource.Cancel();
                    // The task has already completed, so awaiting it returns its result at once or
                    // rethrows its exception.
                    return await task;
                }
                else
                {
                    // The message shows minutes and seconds, so a 90-second timeout reads as
                    // 01:30.
                    if (onTimeout == null)
                        throw new TimeoutException($"The operation has timed out after {timeout:mm\\:ss}");
                    else
                        return onTimeout();
                }
            }
        }

        public static async Task TimeoutAfter(this Task task, TimeSpan timeout, Action onTimeout = null)
        {
            var timeoutCancellationTokenSource = new CancellationTokenSource();

            using (timeoutCancellationTokenSource)
            {
                // This is the same race as the generic overload, but for tasks without a result.
                var completedTask = await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    timeoutCancellationTokenSource.Cancel();
                    await task;
                }
                else
                {
                    if (onTimeout == null)
                        throw new TimeoutException($"The operation has timed out after {timeout:mm\\:ss}");
                    else
                        onTimeout();
                }
            }
        }
        #endregion
    }
}
