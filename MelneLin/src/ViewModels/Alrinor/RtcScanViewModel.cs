/*
 * Runs one scan page in one of three modes, chosen by the navigation parameter: it shows an
 * existing scan's point clouds, starts a new scan from a time estimate, or reconnects to a scan
 * that is already running. Facade events for scan progress, exceptions, connection loss and a
 * scan-finished notification move a flag-based State through preparing, scanning, finishing,
 * loading and reconnecting. While the scan runs, a one-second timer counts the estimate down. When
 * progress reports finished, the active scan is cleared and the scan item is fetched and mapped.
 * Its point clouds are then loaded under a cancellation source that connection loss, deactivation,
 * a new-scan message or view destruction cancels. On iOS, lifetime events either resume the
 * connection or drop the scan subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Definitions;
using MelneLin.Android.ViewModels.Alrinor;
using AutoMapper;
using DynamicData;
using SolbeRio.Definitions.Graphics;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using SolbeRio.Definitions.Events;
using ScanRequest = SolbeRio.Definitions.Requests.ScanRequest;
using Timer = System.Timers.Timer;

namespace MelneLin.ViewModels.Alrinor
{
    public class RtcScanViewModel : PageViewModel<RtcScanViewModel.NavParameter>
    {
        private readonly IProjectsService _projectsService;
        private readonly IScansService _scansService;
        private readonly IScanService _scanService;
        private readonly IMvxMessenger _mvxMessenger;
        private readonly IMvxLifetime _mvxLifetime;
        private readonly IMapper _mapper;
        private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;
        private readonly IRtcActiveScanProvider _rtcActiveScanProvider;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Raised to hand loaded point clouds and their cancellation token to the view's renderer,
        /// or an empty result to clear it.
        /// </summary>
        private readonly ExtendedInteraction<RendererPointCloudsInteractionResult> _rendererPointCloudsInteraction = new();

        /// <summary>
        /// Holds combinable flags; code adds and removes single flags with | and &amp;~, and
        /// FinishScanProcess resets the whole value to None.
        /// </summary>
        private RtcScanViewStateType _state;
        private string _scanName;
        private TimeSpan _currentEstimation;
        /// <summary>
        /// Non-null only while a countdown runs; the progress handler tests it for null so a new
        /// countdown starts only when none is active.
        /// </summary>
        private Timer? _estimateTimer;
        /// <summary>
        /// Holds the progress and exception subscriptions apart from Subscriptions, so they can be
        /// dropped on deactivation and rebuilt on reconnect or a new scan.
        /// </summary>
        private CompositeDisposable? _scanProcessCompositeDisposable;
        private ScanItem _scanItem;
        /// <summary>
        /// Replaced on every load; cancelled, disposed and nulled on connection loss, deactivation,
        /// a new-scan message, view destruction or the next load.
        /// </summary>
        private CancellationTokenSource? _loadPointCloudsCts;
        /// <summary>
        /// Memoizes the finish-and-load task so the progress handler and the reconnect progress
        /// check share one run; a new-scan message clears it so the next scan can finish again.
        /// </summary>
        private Task? _finishScanAndLoadResult;

        public RtcScanViewModel(
            IAlrinorRtcFacade alrinorRtcFacade,
            IProjectsService projectsService,
            IScansService scansService,
            IScanService scanService,
            IRtcActiveScanProvider rtcActiveScanProvider,
            IMvxNavigationService navigationService,
            IMvxMessenger mvxMessenger,
            IMapper mapper,
            IMvxMessenger messenger,
            IMvxLifetime mvxLifetime,
            IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
            ILogger<RtcScanViewModel> logger) : base(navigationService, logger)
        {
            AlrinorRtcFacade = alrinorRtcFacade;
            _rtcActiveScanProvider = rtcActiveScanProvider;
            _projectsService = projectsService;
            _scansService = scansService;
            _scanService = scanService;
            _mvxMessenger = mvxMessenger;
            _mvxLifetime = mvxLifetime;
            _mapper = mapper;
            _xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;
            _messenger = messenger;
            StopScanCommand = new MvxAsyncCommand(StopScanActionAsync);
            // Settings (rename or delete) apply to a finished scan, so the command can execute
            // only when ScanItem is set.
            ScanSettingsCommand = new MvxAsyncCommand(ScanSettingsActionAsync, () => ScanItem != null);
            NewScanCommand = new MvxAsyncCommand(NewScanActionAsync);

            Subscriptions.AddRange(new IDisposable[]
            {
                Observable.FromEventPattern(h => alrinorRtcFacade.ConnectionLost += h, h => alrinorRtcFacade.ConnectionLost -= h).Subscribe(_ =>
                {
                    CancelLoadPointClouds();
                }),
                mvxMessenger.Subscribe<RtcNewScanMessage>(OnNewScanMessage),
                Observable.FromEventPattern<NotificationEventArgs>(h => alrinorRtcFacade.NotificationReceived += h, h => alrinorRtcFacade.NotificationReceived -= h)
                    .Where(x => x.EventArgs.Code == NotificationCode.ScanFinished && State.IsInScanProcess())
                    .Subscribe(x =>
                    {
                        FinishScanProcess();
                        _rtcActiveScanProvider.ActiveScan = null;
                        NavigationService.Close(this);
                    })
            });

            // Lifetime events are observed on iOS only; ViewDestroy removes the handler under the
            // same check.
            if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
            {
                _mvxLifetime.LifetimeChanged += OnLifetimeChanged;
            }
        }

        public IExtendedInteraction<RendererPointCloudsInteractionResult> RendererPointCloudsInteraction => _rendererPointCloudsInteraction;

        public IAlrinorRtcFacade AlrinorRtcFacade { get; }
        public IMvxAsyncCommand StopScanCommand { get; }
        public IMvxAsyncCommand ScanSettingsCommand { get; }
        public IMvxAsyncCommand NewScanCommand { get; }

        public RtcScanViewStateType State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public string ScanName
        {
            get => _scanName;
            private set => SetProperty(ref _scanName, value);
        }

        public TimeSpan CurrentEstimation
        {
            get => _currentEstimation;
            private set => SetProperty(ref _currentEstimation, value);
        }

        /// <summary>
        /// Does not raise change notifications; it stays fixed per scan as the base for recomputing
        /// remaining time from progress.
        /// </summary>
        public TimeSpan TotalEstimation { get; private set; }
        public IEnumerable<PointCloud>? PointCloudsCollection { get; private set; }

        public ScanItem ScanItem
        {
            get => _scanItem;
            private set => SetProperty(ref _scanItem, value);
        }

        public override void OnHardwareBackPressed()
        {
            NavigationService.Close(this);
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);
            var scanItem = parameter.ScanItem;
            // The name comes from the first non-null source in this order: scan request, reconnect
            // request, scan item.
            string? scanName = parameter.ScanRequest?.ScanName ?? parameter.ReconnectRequest?.ScanName ?? parameter.ScanItem?.Name;
            ScanItem = scanItem;
            ScanName = scanName!;

            // Only a fresh scan request adds PreparingToScan; the reconnect path sets its own
            // state in ConnectToActiveScanningAsync.
            if (NavigationParameter.ScanRequest is not null)
            {
                State |= RtcScanViewStateType.PreparingToScan;
            }
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // An existing scan item only needs its results shown, so no progress subscription is
            // made.
            if (_scanItem is not null)
            {
                LoadPointCloudsAsync();
                return;
            }

            PrepareForScanning();

            if (NavigationParameter.ReconnectRequest is not null)
            {
                // The reconnect runs on the thread pool and is not awaited, so view creation is
                // not blocked.
                Task.Run(ConnectToActiveScanningAsync);
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
            {
                _mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
            }
            CancelLoadPointClouds();
            FinishScanProcess();
        }

        private void CancelLoadPointClouds()
        {
            // Cancels before disposing, then nulls the field so repeated calls do nothing.
            _loadPointCloudsCts?.Cancel();
            _loadPointCloudsCts?.Dispose();
            _loadPointCloudsCts = null;
        }

        private Task LoadPointCloudsAsync()
        {
            return Task.Run(async () =>
            {
                State = RtcScanViewStateType.LoadingCloudPoints;
                await PerformAsync(new ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        // Cancels any earlier load before creating a new source, so only the
                        // latest load can publish results.
                        CancelLoadPointClouds();
                        _loadPointCloudsCts = new CancellationTokenSource();
                        var loadPointCloudsCancellationToken = _loadPointCloudsCts.Token;
                        // The simplification divider is derived from the scan's size, and the same
                        // token cancels both the task and the service call.
                        var pointClouds = await Task.Run(() => _projectsService.GetScanPointCloud(
                            _scanItem!.InternalUuid,
                            AlrinorRtcHelpers.GetPointCloudsSimplifyDivider(_scanItem.Size),
                            loadPointCloudsCancellationToken), loadPointCloudsCancellationToken);
                        // Checked again after the call returns, so a load cancelled late does not
                        // publish stale clouds.
                        loadPointCloudsCancellationToken.ThrowIfCancellationRequested();
                        PointCloudsCollection = pointClouds;
                        await RaisePropertyChanged(nameof(PointCloudsCollection));
                        _rendererPointCloudsInteraction.Raise(new RendererPointCloudsInteractionResult(pointClouds, loadPointCloudsCancellationToken));
                    }).Build());
                // Clears only the loading flag and leaves any flags set meanwhile.
                State &= ~RtcScanViewStateType.LoadingCloudPoints;
            });
        }

        private async Task FinishScanAndLoadResultAsync()
        {
            // Tracking stops first, and FinishScanProcess resets State to None, before loading
            // sets LoadingCloudPoints again.
            _rtcActiveScanProvider.ActiveScan = null;
            FinishScanProcess();
            await LoadScanItemResultAsync();
            // When no scan item was obtained, the page returns to None with nothing to draw.
            if (_scanItem is null)
            {
                State = RtcScanViewStateType.None;
                return;
            }
            await LoadPointCloudsAsync();
        }

        private async Task StopScanActionAsync()
        {
            // Tracking ends before the stop call, so progress events raised during stopping are
            // ignored.
            FinishScanProcess();
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(() => Task.Run(() => _scanService.Stop()))
                .Build());
            _rtcActiveScanProvider.ActiveScan = null;
            await NavigationService.Close(this);
        }

        private async Task ScanSettingsActionAsync()
        {
            var result = await DialogService.ShowSheetAsync(new SheetConfig(new[]
            {
                new SheetButton(TextProvider.GetText("RtcRename.Rename")),
                new SheetButton(TextProvider.GetText("Common.Delete"), true),
            }, TextProvider.GetText("Common.Cancel")));

            // Index 0 is Rename and 1 is Delete; any other result, such as cancel, does nothing.
            switch (result)
            {
                case 0:
                    var renameResult = await NavigationService.Navigate<RtcRenameViewModel, RtcRenameViewModel.NavParameter, RtcRenameViewModel.NavBackParameter>(new(_scanItem));

                    // A null back parameter means the rename was abandoned; otherwise ScanName is
                    // refreshed from _scanItem, not from the returned value.
                    if (renameResult is null)
                        return;

                    ScanName = _scanItem.Name;
                    _mvxMessenger.Publish(new RtcScanMessage(this, RtcScanMessageType.Renamed, _scanItem));
                    break;
                case 1:
                    // Deletes the scan, then publishes Deleted so other listeners can drop it, and
                    // closes the page afterwards.
                    await PerformAsync(new ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        await Task.Run(() => _scansService.DeleteScan(_scanItem.InternalUuid));

                        _messenger.Publish(new RtcScanMessage(this, RtcScanMessageType.Deleted, _scanItem));
                    })
                    .Build());
                    await NavigationService.Close(this);
                    break;
            }
        }

        private Task NewScanActionAsync()
        {
            // Opens the new-scan page for the same job id this page was opened with.
            return NavigationService.Navigate<RtcNewScanViewModel, RtcNewScanViewModel.NavParameter>(new(NavigationParameter.JobInternalUuid));
        }

        private void StartEstimateTimer()
        {
            StopTimer();
            // The local copy lets each tick handler check its own timer even after the field is
            // replaced; System.Timers.Timer raises Elapsed on a thread-pool thread.
            var estimateTimer = _estimateTimer = new Timer(1000) { AutoReset = true, Enabled = true };
            estimateTimer.Elapsed += (_, _) =>
            {
                // Skips a tick that arrives after this timer has been stopped.
                if (!estimateTimer.Enabled) return;

                // With 2 s left, ticks give 1 s, then 0 s; the next tick gives −1 s, so the
                // estimate clamps to zero, Scanning becomes FinishingScanning and the timer stops.
                var newTime = _currentEstimation.Subtract(TimeSpan.FromSeconds(1));
                if (newTime.TotalSeconds >= 0)
                {
                    CurrentEstimation = newTime;
                }
                else
                {
                    //end of estimation
                    CurrentEstimation = TimeSpan.Zero;
                    State = (_state & ~RtcScanViewStateType.Scanning) | RtcScanViewStateType.FinishingScanning;
                    StopTimer();
                }
            };
        }

        private void StopTimer()
        {
            _estimateTimer?.Stop();
            _estimateTimer?.Dispose();
            _estimateTimer = null;
        }

        /// <summary>
        /// Asks the scanner how far the running scan has got and picks a state from the answer.
        /// </summary>
        private Task ConnectToActiveScanningAsync()
        {
            State = RtcScanViewStateType.Reconnecting;

            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var currentProgress = await Task.Run(() => _scanService.GetProgress());
                    // A value of 0 means the scan has not started. Between 0 and 1 with a zero
                    // estimate, it shows FinishingScanning. Between 0 and 1 with time left, it
                    // stays Reconnecting until a progress event starts the timer. A value of 1 or
                    // more means finished.
                    if (currentProgress < 1)
                    {
                        if (currentProgress == 0)
                        {
                            State = RtcScanViewStateType.PreparingToScan;
                        }
                        else if (CurrentEstimation == TimeSpan.Zero)
                        {
                            State = RtcScanViewStateType.FinishingScanning;
                        }
                        return;
                    }

                    // ??= reuses a run already started by the progress handler, so results load
                    // only once.
                    await (_finishScanAndLoadResult ??= FinishScanAndLoadResultAsync());
                })
                .WithExceptionHandle(_ =>
                {
                    // On failure only the Reconnecting flag is removed.
                    State &= ~RtcScanViewStateType.Reconnecting;
                    return Task.CompletedTask;
                })
                .Build());
        }

        private async Task TryReconnectAsync()
        {
            // Does nothing when clouds are already shown, a reconnect is in progress, or the
            // facade has no pending reconnection task.
            if (PointCloudsCollection?.Any() == true || State.HasFlag(RtcScanViewStateType.Reconnecting))
                return;

            var reconnectionTcs = AlrinorRtcFacade.ReconnectionTcs;
            if (reconnectionTcs is null)
                return;

            State = RtcScanViewStateType.Reconnecting;

            // For an existing scan item, the code waits for the link to return and then reloads
            // its clouds.
            if (_scanItem != null)
            {
                await PerformAsync(new ViewModelHandledAction.Builder()
                        .SetAction(async () =>
                        {
                            var isReconnected = await reconnectionTcs.Task;
                            if (!isReconnected)
                                return;
                            await LoadPointCloudsAsync();
                        }).
                        Build());

                State &= ~RtcScanViewStateType.Reconnecting;
                return;
            }

            // Subscribing before the wait means progress events raised as soon as the link returns
            // are already observed.
            SubscribeOnScanProcess();

            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The countdown stops here and restarts from the next progress event once the
                    // remaining time is recomputed.
                    StopTimer();
                    var isSuccess = await reconnectionTcs.Task;
                    if (!isSuccess)
                    {
                        State &= ~RtcScanViewStateType.Reconnecting;
                        return;
                    }
                    await ConnectToActiveScanningAsync();
                })
                .WithExceptionHandle(_ =>
                {
                    State &= ~RtcScanViewStateType.Reconnecting;
                    return Task.CompletedTask;
                })
                .Build());
        }

        private async void OnLifetimeChanged(object sender, MvxLifetimeEventArgs e)
        {
            switch (e.LifetimeEvent)
            {
                case MvxLifetimeEvent.ActivatedFromMemory:
                    await TryReconnectAsync();
                    break;
                // Deactivation drops the load and the progress subscriptions; ActivatedFromMemory
                // rebuilds them through TryReconnectAsync.
                case MvxLifetimeEvent.Deactivated:
                    CancelLoadPointClouds();
                    UnsubscribeFromScanProcess();
                    break;
            }
        }

        private void FinishScanProcess()
        {
            StopTimer();
            UnsubscribeFromScanProcess();
            State = RtcScanViewStateType.None;
        }

        private void SubscribeOnScanProcess()
        {
            UnsubscribeFromScanProcess();
            // The first subscription follows scan progress and the second ends tracking on any
            // facade exception.
            _scanProcessCompositeDisposable = new CompositeDisposable
            {
                Observable
                    .FromEventPattern<ProgressEventArgs>(h => AlrinorRtcFacade.ScanProgressChanged += h,
                        h => AlrinorRtcFacade.ScanProgressChanged -= h)
                    .Scan(((ProgressEventArgs?)null, (ProgressEventArgs?)null), (previous, current) => (previous.Item2, current.EventArgs))
                    .Subscribe(x =>
                    {
                        //Push scan result
                        if (x.Item2.IsFinished)
                        {
                            _finishScanAndLoadResult ??= FinishScanAndLoadResultAsync();
                        }
                        //Push timer.
                        else if (_estimateTimer is null &&
                                 CurrentEstimation != TimeSpan.Zero &&
                                 x.Item2.Current != 0)
                        {
                            // If the previous event had Current 0, the initial estimate is kept.
                            // Otherwise remaining time is total × (1 − current/final): with a 10
                            // min total and progress 30 of 120, that is 10 × 0.75 = 7.5 min. A
                            // null previous event also recomputes.
                            CurrentEstimation = x.Item1?.Current is 0
                                ? CurrentEstimation
                                : TotalEstimation * (1 - ((double)x.Item2.Current / x.Item2.Final));
                            // Swaps the PreparingToScan and Reconnecting flags for Scanning and
                            // keeps any other flags.
                            State = (_state & ~RtcScanViewStateType.PreparingToScan & ~RtcScanViewStateType.Reconnecting) | RtcScanViewStateType.Scanning;
                            StartEstimateTimer();
                        }
                    }),
                Observable.FromEventPattern<ExceptionEventArgs>(h => AlrinorRtcFacade.ExceptionOccured += h,
                    h => AlrinorRtcFacade.ExceptionOccured -= h).Subscribe(_ =>
                {
                    FinishScanProcess();
                })
            };
        }

        private void UnsubscribeFromScanProcess()
        {
            _scanProcessCompositeDisposable?.Dispose();
            _scanProcessCompositeDisposable = null;
        }

        private void PrepareForScanning()
        {
            // Both start from the navigation estimate; only CurrentEstimation counts down
            // afterwards.
            TotalEstimation = CurrentEstimation = NavigationParameter.Estimation;
            SubscribeOnScanProcess();
        }

        /// <summary>
        /// Reuses this page for a new scan. It cancels loading, clears the finish task and the
        /// drawn clouds, then re-prepares. Because the new parameter has no ScanItem, ScanItem
        /// becomes null and PreparingToScan is added.
        /// </summary>
        private void OnNewScanMessage(RtcNewScanMessage message)
        {
            CancelLoadPointClouds();
            _finishScanAndLoadResult = null;
            PointCloudsCollection = null;
            RaisePropertyChanged(nameof(PointCloudsCollection));
            // An empty result tells the renderer to clear what it shows.
            _rendererPointCloudsInteraction.Raise(new RendererPointCloudsInteractionResult());
            Prepare(new NavParameter(message.ScanRequest, message.Estimation));
            PrepareForScanning();
        }

        private Task LoadScanItemResultAsync()
        {
            State = RtcScanViewStateType.LoadingCloudPoints;
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var scanItemResponse = await Task.Run(() => _scansService.GetActiveScan());
                    // Maps the service's active-scan response onto the ScanItem used for loading
                    // clouds and for settings.
                    ScanItem = _mapper.Map<ScanItem>(scanItemResponse);
                })
                .Build());
        }

        /// <summary>
        /// Each public constructor selects one page mode, and all of them set JobInternalUuid
        /// through the private constructor; for a reconnect, the id is the active project's.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(ScanRequest scanRequest, TimeSpan estimation) : this(scanRequest.JobInternalUuid)
            {
                ScanRequest = scanRequest;
                Estimation = estimation;
            }

            public NavParameter(ReconnectScanRequest reconnectScanRequest, TimeSpan estimation) : this(reconnectScanRequest.ActiveProject.InternalUuid)
            {
                ReconnectRequest = reconnectScanRequest;
                Estimation = estimation;
            }

            /// <summary>
            /// Viewing an existing scan needs no estimate, so Estimation stays TimeSpan.Zero.
            /// </summary>
            public NavParameter(ScanItem scanItem, byte[] jobInternalUuid) : this(jobInternalUuid)
            {
                ScanItem = scanItem;
            }

            private NavParameter(byte[] jobInternalUuid)
            {
                JobInternalUuid = jobInternalUuid;
            }

            public ScanRequest? ScanRequest { get; }
            public ReconnectScanRequest? ReconnectRequest { get; }
            public TimeSpan Estimation { get; }
            public ScanItem? ScanItem { get; }
            public byte[] JobInternalUuid { get; }
        }
    }
}
