/*
 * Turns native events into .NET events. StartEventsObserveAsync subscribes the session and both
 * workflows to one EventQueue, then starts a background loop. The loop pops events, checks the
 * native last-error code, and raises the event whose stored subscription handle matches the
 * sender. The loop holds _eventObservingSemaphore for its whole life and releases it in its
 * finally block. ClearAsync cancels the loop, waits on that semaphore, then disposes the queue and
 * releases the handles. Only ClearAsync resets _isObserving, so it must run before observing can
 * begin again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SolbeRio.Definitions.Events;
using SolbeRio.DllImports;
using static SolbeRio.DllImports.Api;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    public class EventsService : IEventsService
    {
        public event EventHandler? ConnectionLost;
        public event EventHandler<PowerUpdatedEventArgs>? PowerUpdated;
        public event EventHandler<PenDriveUpdatedEventArgs>? PenDriveUpdated;
        public event EventHandler<NotificationEventArgs>? NotificationReceived;
        public event EventHandler<ProgressEventArgs>? ProgressChanged;
        public event EventHandler<MeasurementRequestedEventArgs>? MeasurementRequested;
        public event EventHandler<MeasurementStateChangedEventArgs>? MeasurementStateChanged;
        public event EventHandler<ExceptionEventArgs>? ExceptionOccured;

        /// <summary>
        /// A single slot held by the running loop. ClearAsync acquires it to learn that the loop
        /// has finished, and releases it so a later start can take it.
        /// </summary>
        private readonly SemaphoreSlim _eventObservingSemaphore = new(1, 1);

        /// <summary>
        /// Set true once the loop is launched and false only at the end of ClearAsync; both public
        /// methods return early based on it.
        /// </summary>
        private bool _isObserving;

        private SystemWorkflow? _systemWorkflow;
        private MeasurementWorkflow? _measurementWorkflow;
        private EventQueue? _eventQueue;
        private Session? _session;

        private CancellationTokenSource? _eventsObservingCts;

        /// <summary>
        /// Returns as soon as the loop is queued on the thread pool, not when observing ends; loop
        /// errors reach callers only through ExceptionOccured.
        /// </summary>
        public async Task StartEventsObserveAsync()
        {
            if (_isObserving) return;

            _session = AlrinorRtc.Instance.Session;

            _systemWorkflow = new SystemWorkflow(_session);
            _measurementWorkflow = new MeasurementWorkflow(_session);
            _eventQueue = new EventQueue(30, 10000);
            
            // All seven subscriptions feed the same queue, so the loop tells sources apart only by
            // the sender handle each subscription stores.
            _session.SubscribeToOnConnectionLostEvent(_eventQueue);
            _systemWorkflow.SubscribeToOnPowerUpdated(_eventQueue);
            _systemWorkflow.SubscribeToOnPenDriveUpdated(_eventQueue);
            _measurementWorkflow.SubscribeToOnProgress(_eventQueue);
            _measurementWorkflow.SubscribeToOnNotification(_eventQueue);
            _measurementWorkflow.SubscribeToOnMeasurementRequested(_eventQueue);
            _measurementWorkflow.SubscribeToOnMeasurementStateChanged(_eventQueue);
            
            // Cancels and drops any token source still held before creating the one this loop will
            // watch.
            CancelEventsObserving();
            var eventsObservingToken = (_eventsObservingCts = new CancellationTokenSource()).Token;
            
            // Waits for any earlier holder of the slot; the loop launched below keeps it until its
            // finally block runs.
            await _eventObservingSemaphore
                .WaitAsync(eventsObservingToken);
            
            _isObserving = true;
            
            // Not awaited, so the loop runs alongside the caller.
            Task.Run(async () =>
            {
                try
                {
                    while (!eventsObservingToken.IsCancellationRequested)
                    {
                        eventsObservingToken.ThrowIfCancellationRequested();
                        
                        var evt = _eventQueue.Pop();
                        // Whether Pop produced an event is judged by this error code rather than
                        // by evt itself.
                        var result = Rtc360_Api_GetLastError();
                        
                        // Checked again after Pop returns, because cancellation can arrive while
                        // Pop is blocked; that event is dropped. ClearAsync waits for the loop to
                        // exit before it releases the queue.
                        eventsObservingToken.ThrowIfCancellationRequested();
                        
                        // A timeout means no event arrived; the loop goes round and checks
                        // cancellation again.
                        if (result == DllImports.Enums.Rtc360_Error.Rtc360_Error_Timeout)
                        {
                            continue;
                        }

                        // Any other error is thrown, caught below and raised as ExceptionOccured,
                        // which ends the loop.
                        if (result != DllImports.Enums.Rtc360_Error.Rtc360_Error_None)
                        {
                            throw new SolbeRioException(result);
                        }

                        // Handles are checked in this order, and the first match wins. A lost
                        // connection ends the loop after raising its event, but _isObserving stays
                        // true, so ClearAsync is still needed before starting again.
                        if (evt.sender.handle == _session.ConnectionLostSubscriptionHandle?.handle)
                        {
                            ConnectionLost?.Invoke(this, EventArgs.Empty);
                            break;
                        }

                        if (evt.sender.handle == _systemWorkflow.PowerSubscriptionHandle?.handle)
                        {
                            PowerUpdated?.Invoke(this, new PowerUpdatedEventArgs(evt));
                            continue;
                        }
                        
                        if (evt.sender.handle == _systemWorkflow.PenDriveSubscriptionHandle?.handle)
                        {
                            PenDriveUpdated?.Invoke(this, new PenDriveUpdatedEventArgs(evt));
                            continue;
                        }
                        
                        if (evt.sender.handle == _measurementWorkflow.NotificationSubscriptionHandle?.handle)
                        {
                            NotificationReceived?.Invoke(this, new NotificationEventArgs(evt));
                            continue;
                        }
                        
                        if (evt.sender.handle == _measurementWorkflow.ProgressSubscriptionHandle?.handle)
                        {
                            ProgressChanged?.Invoke(this, new ProgressEventArgs(evt));
                            continue;
                        }
                        
                        if (evt.sender.handle == _measurementWorkflow.MeasurementRequestedSubscriptionHandle?.handle)
                        {
                            MeasurementRequested?.Invoke(this, new MeasurementRequestedEventArgs(evt));
                            continue;
                        }
                        
                        // Last check, so no continue is needed; an event matching no handle is
                        // dropped without notice.
                        if (evt.sender.handle == _measurementWorkflow.MeasurementStateChangedSubscriptionHandle?.handle)
                        {
                            MeasurementStateChanged?.Invoke(this, new MeasurementStateChangedEventArgs(evt));
                        }
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    ExceptionOccured?.Invoke(this, new ExceptionEventArgs(ex));
                }
                finally
                {
                    // Runs on every exit path, letting ClearAsync proceed.
                    _eventObservingSemaphore.Release();
                }
            });
        }
        
        /// <summary>
        /// Tears down in the reverse order of setup: the queue first, then the workflows, then the
        /// session's handle.
        /// </summary>
        public async Task ClearAsync()
        {
            if (!_isObserving) return;
            
            CancelEventsObserving();
            
            // Blocks until the loop's finally releases the semaphore, so the queue, workflows and
            // session are released only after the loop has exited, and _isObserving turns false
            // after that.
            await _eventObservingSemaphore.WaitAsync();
            
            _eventQueue?.Clear();
            _eventQueue?.Dispose();
            _eventQueue = null;
            
            _measurementWorkflow?.Dispose();
            _measurementWorkflow = null;

            // The system workflow is not disposed here; only its two subscription handles are
            // released before the reference is dropped.
            _systemWorkflow?.ReleasePowerSubscriptionHandle();
            _systemWorkflow?.ReleasePenDriveSubscriptionHandle();
            _systemWorkflow = null;
            
            _session?.ReleaseConnectionLostSubscriptionHandle();
            _session = null;
            
            _isObserving = false;
            // Frees the slot so a later StartEventsObserveAsync can acquire it in its own
            // WaitAsync.
            _eventObservingSemaphore.Release();
        }

        /// <summary>
        /// Does nothing when no source exists. A token already handed to the loop stays cancelled
        /// after its source is disposed and nulled here.
        /// </summary>
        private void CancelEventsObserving()
        {
            _eventsObservingCts?.Cancel();
            _eventsObservingCts?.Dispose();
            _eventsObservingCts = null;
        }
    }
}
