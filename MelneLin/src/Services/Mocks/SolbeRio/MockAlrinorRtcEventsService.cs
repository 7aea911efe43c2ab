/*
 * Stands in for the device event stream. Nothing is observed, and events fire only when other code
 * calls the matching Invoke method, as the mock scan service does for progress. Each Invoke method
 * raises its event synchronously on the caller's thread with this object as sender, and does
 * nothing while the event has no subscribers. StartEventsObserveAsync and ClearAsync complete at
 * once, so their order relative to the Invoke calls does not matter.
 */
using System;
using System.Threading.Tasks;
using SolbeRio.Definitions.Events;
using SolbeRio.Interfaces;

namespace Services.Mocks.SolbeRio
{
    public class MockAlrinorRtcEventsService : IEventsService
    {
        public event EventHandler ConnectionLost;
        public event EventHandler<PowerUpdatedEventArgs> PowerUpdated;
        public event EventHandler<PenDriveUpdatedEventArgs> PenDriveUpdated;
        public event EventHandler<NotificationEventArgs> NotificationReceived;
        public event EventHandler<ProgressEventArgs> ProgressChanged;
        public event EventHandler<MeasurementRequestedEventArgs> MeasurementRequested;
        public event EventHandler<MeasurementStateChangedEventArgs> MeasurementStateChanged;
        public event EventHandler<ExceptionEventArgs> ExceptionOccured;

        public Task StartEventsObserveAsync()
        {
            return Task.CompletedTask;
        }

        public Task ClearAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called by the mock scan service, mostly from inside its Task.Run loop, so
        /// ProgressChanged handlers may run on a thread-pool thread.
        /// </summary>
        public void InvokeProgressChanged(ProgressEventArgs progressEventArgs)
        {
            ProgressChanged?.Invoke(this, progressEventArgs);
        }

        public void InvokeConnectionLost(EventArgs eventArgs)
        {
            ConnectionLost?.Invoke(this, eventArgs);
        }

        public void InvokePowerUpdated(PowerUpdatedEventArgs powerUpdatedEventArgs)
        {
            PowerUpdated?.Invoke(this, powerUpdatedEventArgs);
        }

        public void InvokePenDriveUpdated(PenDriveUpdatedEventArgs penDriveUpdatedEventArgs)
        {
            PenDriveUpdated?.Invoke(this, penDriveUpdatedEventArgs);
        }

        public void InvokeMeasurementRequested(MeasurementRequestedEventArgs measurementRequestedEventArgs)
        {
            MeasurementRequested?.Invoke(this, measurementRequestedEventArgs);
        }

        public void InvokeMeasurementStateChanged(MeasurementStateChangedEventArgs measurementStateChangedEventArgs)
        {
            MeasurementStateChanged?.Invoke(this, measurementStateChangedEventArgs);
        }

        public void InvokeExceptionOccured(ExceptionEventArgs exceptionEventArgs)
        {
            ExceptionOccured?.Invoke(this, exceptionEventArgs);
        }
    }
}
