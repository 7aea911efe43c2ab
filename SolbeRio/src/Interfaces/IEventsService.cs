using System;
using System.Threading.Tasks;
using SolbeRio.Definitions.Events;

namespace SolbeRio.Interfaces
{
    /// <summary>
    /// Platform-agnostic interface for handling events from native layers.
    /// </summary>
    public interface IEventsService
    {
        /// <summary>
        /// Invokes when connection with the Rtc scanner is lost.
        /// </summary>
        event EventHandler ConnectionLost;

        /// <summary>
        /// Invokes when the power level at the Rtc scanner is updated.
        /// </summary>
        event EventHandler<PowerUpdatedEventArgs> PowerUpdated;

        /// <summary>
        /// Invokes when the pen drive is connected or disconnected.
        /// </summary>
        event EventHandler<PenDriveUpdatedEventArgs> PenDriveUpdated;

        /// <summary>
        /// Invokes when notification is received.
        /// </summary>
        event EventHandler<NotificationEventArgs> NotificationReceived;

        /// <summary>
        /// Invokes when progress of asynchronous operation on the Rtc scanner is changed.
        /// </summary>
        event EventHandler<ProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Invokes when remote measurement is requested by scanner.
        /// </summary>
        event EventHandler<MeasurementRequestedEventArgs> MeasurementRequested;

        /// <summary>
        /// Invokes when measurement progress changed.
        /// </summary>
        event EventHandler<MeasurementStateChangedEventArgs> MeasurementStateChanged;

        /// <summary>
        /// Invokes when native exception occured.
        /// </summary>
        event EventHandler<ExceptionEventArgs> ExceptionOccured;

        /// <summary>
        /// Polls application session events from native library.
        /// </summary>
        /// <returns>Task object.</returns>
        Task StartEventsObserveAsync();
        /// <summary>
        /// Releases the event observation that StartEventsObserveAsync began.
        /// </summary>
        Task ClearAsync();
    }
}
