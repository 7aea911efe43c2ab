/*
 * A base view model for starting a scan through the Alrinor RTC facade. It keeps the duration
 * estimate in step with the shared scan settings and turns facade events into ScanProgress. It
 * also picks which error dialog to show when a start fails. The constructor's subscriptions react
 * to settings changes, scan start, progress and notifications. ScanAsync creates two completion
 * sources before it sends the request, and the event handlers complete them, which links events to
 * the current attempt. Subclasses supply the job UUID and the estimation step, and they receive
 * hooks for start, progress, finish and the completed start.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels;
using MelneLin.ViewModels.Common;
using MelneLin.ViewModels.Alrinor;
using DynamicData;
using SolbeRio.Definitions.Events;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using ReactiveUI;
using ViewModelHandledAction = MelneLin.Definitions.ViewModelHandledAction;

namespace MelneLin.Android.ViewModels.Alrinor
{
    public abstract class BaseRtcNewScanViewModel<TParameter> : PageViewModel<TParameter>
    {
        private readonly IScanService _scanService;
        private readonly ISystemService _systemService;
        private readonly ITimeSpanService _timeSpanService;
        private readonly IRtcActiveScanProvider _rtcActiveScanProvider;
        private readonly IPlatformEventTracker _platformEventTracker;
        private readonly IScansService _scansService;

        private TimeSpan _estimation;
        private double? _scanProgress;
        /// <summary>
        /// ScanAsync sets this before each request and sets it back to null afterwards. A
        /// disk-space or battery notification completes it with true, and the timeout in the
        /// exception handler completes it with false. This lets the two handlers decide which of
        /// them reports a failed start.
        /// </summary>
        private TaskCompletionSource<bool>? _scanErrorNotificationTcs;
        /// <summary>
        /// The facade's ScanStarted event completes this. ScanAsync waits up to two seconds for it
        /// before it reads the active scan.
        /// </summary>
        private TaskCompletionSource<bool>? _scanStartedTcs;

        protected abstract byte[] JobInternalUuid { get; }

        /// <summary>
        /// Runs at the end of a start, even when waiting for the started event or looking up the
        /// active scan failed and was only logged.
        /// </summary>
        protected abstract Task ScanStartedAsync(ScanRequest scanRequest);

        protected abstract Task<TimeSpan> RecalculateEstimationAsync();

        protected abstract void OnFacadeScanStarted();

        protected abstract void OnFacadeScanFinished();

        protected abstract void OnFacadeScanProgress();

        protected BaseRtcNewScanViewModel(
            IAlrinorRtcFacade alrinorRtcFacade,
            IScanService scanService,
            ISystemService systemService,
            IRtcScanSettingsProvider rtcScanSettingsProvider,
            ITimeSpanService timeSpanService,
            IRtcActiveScanProvider rtcActiveScanProvider,
            IScansService scansService,
            IPlatformEventTracker platformEventTracker,
            IMvxNavigationService navigationService,
            ILogger logger) : base(navigationService, logger)
        {
            _scansService = scansService;
            _scanService = scanService;
            _systemService = systemService;
            _timeSpanService = timeSpanService;
            _rtcActiveScanProvider = rtcActiveScanProvider;
            _platformEventTracker = platformEventTracker;

            Settings = rtcScanSettingsProvider.Settings;

            Subscriptions.AddRange(new[]
            {
                Settings.WhenAnyValue(x => x.Resolution, x => x.IsDoubleScanning, x => x.IsCapturingImage, x => x.IsVisualTracking)
                    .Skip(1)
                    .Throttle(TimeSpan.FromMilliseconds(500))
                    .Do(_ => rtcScanSettingsProvider.Settings = Settings)
                    .Select(_ => RecalculateEstimationAsync().ToObservable())
                    .Switch()
                    .Subscribe(x => Estimation = x),

                Observable.FromEventPattern(h => alrinorRtcFacade.ScanStarted += h, h => alrinorRtcFacade.ScanStarted -= h)
                    .Subscribe(_ =>
                    {
                        // The null-conditional covers a start event that arrives before any
                        // ScanAsync has created the source. TrySetResult ignores repeats.
                        _scanStartedTcs?.TrySetResult(true);
                        ScanProgress = 0;
                        OnFacadeScanStarted();
                    }),

                Observable.FromEventPattern<ProgressEventArgs>(h => alrinorRtcFacade.ScanProgressChanged += h, h => alrinorRtcFacade.ScanProgressChanged -= h)
                    .Subscribe(x =>
                    {
                        if (x.EventArgs.IsFinished)
                        {
                            ScanProgress = 1;
                            OnFacadeScanFinished();
                        }
                        else
                        {
                            // The cast makes this a floating-point division. For example, Current
                            // 30 and Final 120 give 0.25, where integer division would give 0. If
                            // Final is 0, the result is infinity or NaN instead of an exception.
                            ScanProgress = (double)x.EventArgs.Current / x.EventArgs.Final;
                            OnFacadeScanProgress();
                        }
                    }),

                Observable.FromEventPattern<NotificationEventArgs>(h => alrinorRtcFacade.NotificationReceived += h, h => alrinorRtcFacade.NotificationReceived -= h)
                    .Where(x =>
                    {
                        // Only disk-space and battery codes pass, and only while a scan attempt
                        // holds a completion source that nothing has completed yet. Other codes,
                        // repeats, and notifications after the field is cleared show no dialog.
                        var code = x.EventArgs.Code;
                        return (code == NotificationCode.NotEnoughDiskSpace || code == NotificationCode.NoBattery)
                               && (_scanErrorNotificationTcs?.TrySetResult(true) ?? false);
                    })
                    .Subscribe(x => ShowStartScanErrorAsync(x.EventArgs.Code))
            });
        }

        public double? ScanProgress
        {
            get => _scanProgress;
            protected set => SetProperty(ref _scanProgress, value);
        }

        public TimeSpan Estimation
        {
            get => _estimation;
            protected set => SetProperty(ref _estimation, value);
        }

        public RtcScanSettings Settings { get; }

        protected async Task ScanAsync()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The battery is checked before any request is built. If there is no battery,
                    // or either side reads 0 percent, the battery dialog is shown and nothing is
                    // sent to the scan service.
                    var battery = await Task.Run(() => _systemService.GetBatteryStatus());
                    if (!battery.IsPresented || battery.LowSidePercent == 0 || battery.HighSidePercent == 0)
                    {
                        await ShowStartScanErrorAsync(NotificationCode.NoBattery);
                        return;
                    }

                    var scanRequest = GetScanRequest();

                    // Both sources exist before Scan is called, so events raised during or right
                    // after the request are matched to this attempt.
                    _scanErrorNotificationTcs = new TaskCompletionSource<bool>();
                    _scanStartedTcs = new TaskCompletionSource<bool>();

                    await Task.Run(() => _scanService.Scan(scanRequest));

                    // A tracking failure is logged and swallowed so that it never stops the scan
                    // start.
                    try
                    {
                        _platformEventTracker.SendEvent("ray_two_scan_started");
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Error occured while sending ray 2 scan start event");
                    }

                    try
                    {
                        // Any exception from the wait or from the lookup is logged, and ActiveScan
                        // is left unchanged. The flow still goes on to ScanStartedAsync.
                        await _scanStartedTcs.Task.TimeoutAfter(_timeSpanService.FromSeconds(2));
                        var scanData = await Task.Run(() => _scansService.GetActiveScan());

                        // The assignment inside the argument list stores the name reported by the
                        // service on scanRequest, which ScanStartedAsync receives later. The same
                        // name is passed as the first constructor argument.
                        _rtcActiveScanProvider.ActiveScan = new RtcActiveScan(
                            scanRequest.ScanName = scanData.Name,
                            scanData.InternalUuid,
                            scanRequest.JobInternalUuid,
                            _estimation);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(e, "Error occured while retrieving active scan");
                    }

                    await ScanStartedAsync(scanRequest);
                    // The name is cleared only after a completed start, so the next scan does not
                    // reuse it. ScanName is not among the watched settings, so this does not
                    // trigger a new estimate.
                    Settings.ScanName = null;
                })
                .WithExceptionHandle<SolbeRioException>(lEx =>
                {
                    // A local copy is taken because the field is set to null once PerformAsync
                    // returns, and the timeout callback must still reach this instance. If no
                    // source exists yet, for example because the battery read threw, the generic
                    // error is shown at once.
                    var scanErrorNotificationTcs = _scanErrorNotificationTcs;
                    // Waits up to two seconds for a disk or battery notification, whose handler
                    // shows its own dialog. If none arrives in time, the callback completes the
                    // source with false and shows the generic dialog.
                    return scanErrorNotificationTcs?.Task.TimeoutAfter(
                        _timeSpanService.FromSeconds(2),
                        () =>
                        {
                            scanErrorNotificationTcs.TrySetResult(false);
                            ShowStartScanErrorAsync();
                        }) ?? ShowStartScanErrorAsync();
                })
                .WithExceptionHandle(_ => ShowStartScanErrorAsync())
                .Build());

            // Once this is null, later notifications fail the Where filter and no longer show
            // dialogs.
            _scanErrorNotificationTcs = null;
        }

        /// <summary>
        /// If the action does not assign a value, the method returns TimeSpan.Zero. The request is
        /// built from the current settings through GetScanRequest.
        /// </summary>
        protected async Task<TimeSpan> CalculateEstimationAsync()
        {
            var estimation = default(TimeSpan);

            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var scanRequest = GetScanRequest();
                    estimation = await Task.Run(() => _scanService.GetEstimation(new GetEstimationRequest
                    {
                        Resolution = scanRequest.Resolution,
                        IsDoubleScanning = scanRequest.IsDoubleScanning,
                        IsVisualTracking = scanRequest.IsVisualTracking,
                        IsCapturingImages = scanRequest.IsCapturingImages
                    }));
                })
                .Build());

            return estimation;
        }

        /// <summary>
        /// An unmapped resolution throws SwitchExpressionException. Inside ScanAsync, that
        /// exception reaches the general handler and shows the generic start error.
        /// </summary>
        private ScanRequest GetScanRequest()
            => new ScanRequest
            {
                JobInternalUuid = JobInternalUuid,
                Resolution = Settings.Resolution switch
                {
                    RtcResolutionType.Low => ScanResolutionType.Low,
                    RtcResolutionType.Medium => ScanResolutionType.Medium,
                    RtcResolutionType.High => ScanResolutionType.High,
                    _ => throw new SwitchExpressionException(Settings.Resolution)
                },
                IsDoubleScanning = Settings.IsDoubleScanning,
                IsVisualTracking = Settings.IsVisualTracking,
                IsCapturingImages = Settings.IsCapturingImage,
                ScanName = Settings.ScanName
            };

        /// <summary>
        /// The tuple holds text keys that TextProvider resolves. For example, NoBattery maps to the
        /// RtcNoBatteryBottomSheet header and message, while null or any other code maps to the
        /// generic error texts.
        /// </summary>
        private Task ShowStartScanErrorAsync(NotificationCode? code = null)
        {
            var (header, message) = code switch
            {
                NotificationCode.NotEnoughDiskSpace => ("RtcNotEnoughDiskSpaceBottomSheet.Header", "RtcNotEnoughDiskSpaceBottomSheet.Message"),
                NotificationCode.NoBattery => ("RtcNoBatteryBottomSheet.Header", "RtcNoBatteryBottomSheet.Message"),
                _ => ("Common.UnknownError", "RtcCommonScanStartErrorBottomSheet.Message")
            };

            return NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                new InfoDialogViewModel.NavParameter(
                    InfoDialogType.Error,
                    TextProvider.GetText(header),
                    TextProvider.GetText(message),
                    TextProvider.GetText("Common.Dialog.GotIt")));
        }
    }
}
