/*
 * Drives the screen that starts a new scan for one job: it shows a time estimate, shows whether
 * the scanner is already busy, and starts the scan through the base class. Progress and busy state
 * are read from the scan service after the view is created. On iOS they are read again when the
 * app returns from memory, once the facade's reconnection task reports success. The State flags
 * combine, so estimating, starting and scanning can be set at the same time, and each step clears
 * only its own flag. Once the base class reports a started scan, this screen closes and passes the
 * request and estimate on through the messenger.
 */
using System;
using System.Threading.Tasks;
using MelneLin.Android.Definitions.Types;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;
using SolbeRio.Definitions.Requests;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using ViewModelHandledActionBuilder = MelneLin.Definitions.ViewModelHandledAction.Builder;

namespace MelneLin.Android.ViewModels.Alrinor
{
    public class RtcNewScanViewModel : BaseRtcNewScanViewModel<RtcNewScanViewModel.NavParameter>
    {
        private readonly IScanService _scanService;
        private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;
        private readonly IMvxLifetime _mvxLifetime;
        private readonly IAlrinorRtcFacade _alrinorRtcFacade;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Bit flags read by the view; each method changes only the flag it owns with |= and &amp;=
        /// ~ and leaves the others as they are.
        /// </summary>
        private RtcNewScanViewStateType _state;

        public RtcNewScanViewModel(
            IAlrinorRtcFacade alrinorRtcFacade, IScanService scanService, ISystemService systemService,
            IRtcScanSettingsProvider rtcScanSettingsProvider, ITimeSpanService timeSpanService,
            IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo, IRtcActiveScanProvider rtcActiveScanProvider,
            IMvxLifetime mvxLifetime, IScansService scansService, IPlatformEventTracker platformEventTracker,
            IMvxNavigationService navigationService, IMvxMessenger messenger, ILogger<RtcNewScanViewModel> logger)
            : base(
                alrinorRtcFacade, scanService, systemService, rtcScanSettingsProvider, timeSpanService,
                rtcActiveScanProvider, scansService, platformEventTracker, navigationService, logger)
        {
            _alrinorRtcFacade = alrinorRtcFacade;
            _scanService = scanService;
            _xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;
            _mvxLifetime = mvxLifetime;
            _messenger = messenger;

            ScanCommand = new MvxAsyncCommand(ScanActionAsync);

            // The lifetime handler is attached only on iOS, and ViewDestroy removes it under the
            // same check, so attaching and removing stay paired.
            if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
            {
                _mvxLifetime.LifetimeChanged += OnLifetimeChanged;
            }
        }

        /// <summary>
        /// The job id comes from the navigation parameter, so the base class can read it only after
        /// navigation has supplied that parameter.
        /// </summary>
        protected override byte[] JobInternalUuid => NavigationParameter.JobInternalUuid;

        public IMvxAsyncCommand ScanCommand { get; }

        public RtcNewScanViewStateType State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            PerformAsync(new ViewModelHandledActionBuilder()
                .SetAction(async () =>
                {
                    // The estimate is awaited before the progress read, so CalculatingEstimate is
                    // set and cleared before the scanning flag is refreshed.
                    Estimation = await RecalculateEstimationAsync();

                    await UpdateScanProgressAndStateAsync();
                })
                .Build());
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
            {
                _mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
            }
        }

        protected override async Task ScanStartedAsync(ScanRequest scanRequest)
        {
            // The screen is closed first, then the message carries the request together with the
            // estimate that was current when the scan began.
            await NavigationService.Close(this);

            _messenger.Publish(new RtcNewScanMessage(this, scanRequest, Estimation));
        }

        protected override async Task<TimeSpan> RecalculateEstimationAsync()
        {
            State |= RtcNewScanViewStateType.CalculatingEstimate;

            var estimation = await CalculateEstimationAsync();

            State &= ~RtcNewScanViewStateType.CalculatingEstimate;

            return estimation;
        }

        protected override void OnFacadeScanStarted()
        {
            State |= RtcNewScanViewStateType.IsScanning;
        }

        protected override void OnFacadeScanFinished()
        {
            State &= ~RtcNewScanViewStateType.IsScanning;
        }

        /// <summary>
        /// A progress event also sets IsScanning, so the screen shows the scan as running even if
        /// it never saw the start event.
        /// </summary>
        protected override void OnFacadeScanProgress()
        {
            State |= RtcNewScanViewStateType.IsScanning;
        }

        private async Task ScanActionAsync()
        {
            // While a scan runs, a busy dialog is shown and no new scan is started.
            if (_state.HasFlag(RtcNewScanViewStateType.IsScanning))
            {
                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                    new InfoDialogViewModel.NavParameter(
                        InfoDialogType.Error,
                        TextProvider.GetText("ScannerBusyBottomSheet.Header"),
                        TextProvider.GetText("RtcBusyBottomSheet.Message"),
                        TextProvider.GetText("RtcBusyBottomSheet.WaitButton")));

                return;
            }

            // StartScanning stays set for as long as ScanAsync runs and is cleared once it
            // finishes.
            State |= RtcNewScanViewStateType.StartScanning;

            await ScanAsync();

            State &= ~RtcNewScanViewStateType.StartScanning;
        }

        private async void OnLifetimeChanged(object sender, MvxLifetimeEventArgs e)
        {
            if (e.LifetimeEvent == MvxLifetimeEvent.ActivatedFromMemory)
            {
                await PerformAsync(new ViewModelHandledActionBuilder()
                    .SetAction(async () =>
                    {
                        // Progress is refreshed only when the facade has a reconnection task and
                        // that task completes with true; with no task or a false result nothing
                        // changes.
                        if (_alrinorRtcFacade.ReconnectionTcs is { } reconnectionTcs && await reconnectionTcs.Task)
                        {
                            await UpdateScanProgressAndStateAsync();
                        }
                    })
                    .Build());
            }
        }

        private async Task UpdateScanProgressAndStateAsync()
        {
            // Both service calls run on the thread pool, and progress is read before state, so the
            // scanning flag comes from a separate read from the one that gave the progress.
            var scanProgress = await Task.Run(() => _scanService.GetProgress());
            ScanProgress = scanProgress;

            var scanState = await Task.Run(() => _scanService.GetState());
            if (scanState.IsScanning())
            {
                State |= RtcNewScanViewStateType.IsScanning;
            }
            else
            {
                State &= ~RtcNewScanViewStateType.IsScanning;
            }
        }

        /// <summary>
        /// Carries the id of the job that the new scan belongs to.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(byte[] jobInternalUuid)
            {
                JobInternalUuid = jobInternalUuid;
            }

            public byte[] JobInternalUuid { get; }
        }
    }
}
