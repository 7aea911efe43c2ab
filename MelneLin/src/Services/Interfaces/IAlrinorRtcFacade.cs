/*
 * Declares an RTC facade: events report a lost connection, scan start, progress, state changes,
 * exceptions and notifications. StartAsync takes a cancellation token, ClearAsync takes none, and
 * ReconnectionTcs exposes a task source completed with a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SolbeRio.Definitions.Events;

namespace MelneLin.Services.Interfaces
{
    public interface IAlrinorRtcFacade
    {
        event EventHandler? ConnectionLost;
        event EventHandler<ProgressEventArgs>? ScanProgressChanged;
        event EventHandler? ScanStarted;
        event EventHandler<MeasurementStateChangedEventArgs>? ScanStateChanged;
        event EventHandler<ExceptionEventArgs>? ExceptionOccured;
        event EventHandler<NotificationEventArgs>? NotificationReceived;
        TaskCompletionSource<bool> ReconnectionTcs { get; }
        Task StartAsync(CancellationToken token);
        Task ClearAsync();
    }
}
