/*
 * Drives a scanner's preview and full-scan page. Each scan command builds a request, sets up the
 * scanner service in a fixed order and starts the run. While the run lasts, the growing image is
 * fetched line by line into a bitmap, and a one-second timer counts the estimate down. The page's
 * mode is a set of RayScanViewStateType flags in State, changed through ChangeStateAsync, which
 * applies each transform under a one-permit semaphore. Subscriptions feed scanner status into
 * those flags, close the page when the connection or SD card is lost, and wind each run down on
 * finish or abort messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Types;
using MelneLin.Graphics;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.States.Interfaces;
using MelneLin.ViewModels.Common;
using AutoMapper;
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Polly;
using SelteDex.Definitions.Exceptions;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;
using SelteDex.Interfaces;
using Storage.Definitions.Data;
using Storage.Interfaces;
using Xamarin.Essentials;

namespace MelneLin.ViewModels.Ray
{
    public class RayScanViewModel : PageViewModel
    {
        #region Fields

        private readonly ISpcModelService _spcModelService;
        private readonly IScannerCalculatorService _scannerCalculatorService;
        private readonly IRayScannerRepository _rayScannerRepository;
        private readonly IPlatformBackgroundTaskService _platformBackgroundTaskService;
        private readonly IMvxMessenger _messenger;
        private readonly IXamarinEssentialsAppInfo _xamarinEssentialsAppInfo;
        private readonly IMapper _mapper;
        private readonly IPlatformEventTracker _platformEventTracker;

        /// <summary>
        /// One-permit gate taken by ChangeStateAsync. State changes come from commands,
        /// subscriptions, timer ticks and background polling, so each read-modify-write of the
        /// flags must run alone or one change could overwrite another.
        /// </summary>
        private readonly SemaphoreSlim _stateChangeSemaphore;

        /// <summary>
        /// Fixed densities sent for every preview in place of the stored settings' densities; see
        /// GetScanRequestParams.
        /// </summary>
        private const double PREVIEW_VERTICAL_DENSITY = 20;
        private const double PREVIEW_HORIZONTAL_DENSITY = 7;

        private RayScanViewStateType _state;
        private TimeSpan _estimate;
        /// <summary>
        /// Ticks once a second to lower Estimate. It is created inside the delegate passed to the
        /// background task service, and StartEstimateTimer and StopTimer stop and dispose it.
        /// </summary>
        private System.Timers.Timer? _estimateTimer;
        /// <summary>
        /// Its task is what the background task service waits on. Completing it, with true from
        /// StopTimer or false from a restart, ends that background task.
        /// </summary>
        private TaskCompletionSource<bool>? _timerTcs;
        private CustomBitmap _imageBitmap;
        /// <summary>
        /// Built anew for each observed run from the reported image size, and fed raw scan lines on
        /// each polling pass.
        /// </summary>
        private RayBitmapInterpolator? _rayBitmapInterpolator;
        /// <summary>
        /// Replaced for each observed run. StopScanCommand, ViewDestroy and every RayScannerMessage
        /// cancel it to end image polling.
        /// </summary>
        private CancellationTokenSource? _observeScanImageProcessCts;

        #endregion

        #region Constructors

        public RayScanViewModel(IRayScannerStateMachine rayScannerStateMachine,
                                IRayScannerStorage rayScannerStorage,
                                ISpcModelService spcModelService,
                                IScannerCalculatorService scannerCalculatorService,
                                IRayScannerRepository rayScannerRepository,
                                IPlatformBackgroundTaskService platformBackgroundTaskService,
                                IMvxMessenger messenger,
                                IXamarinEssentialsAppInfo xamarinEssentialsAppInfo,
                                IMapper mapper,
                                IMvxNavigationService navigationService,
                                IPlatformEventTracker platformEventTracker,
                                ILogger<RayScanViewModel> logger) :
            base(navigationService, logger)
        {
            RayScannerStorage = rayScannerStorage;
            RayScannerStateMachine = rayScannerStateMachine;
            _platformEventTracker = platformEventTracker;
            _spcModelService = spcModelService;
            _scannerCalculatorService = scannerCalculatorService;
            _rayScannerRepository = rayScannerRepository;
            _platformBackgroundTaskService = platformBackgroundTaskService;
            _messenger = messenger;
            _xamarinEssentialsAppInfo = xamarinEssentialsAppInfo;
            _mapper = mapper;

            // The command takes a function, so the target mode is read when the command runs.
            // GetMainStateForTransition swaps only the mode flags, so HasPreview and the zone
            // flags carry over.
            TransitToMainStateCommand = new MvxAsyncCommand<Func<RayScanViewStateType>>(x => ChangeStateAsync(_ => GetMainStateForTransition(x())));
            NavigateBackCommand = new MvxAsyncCommand(
                async () =>
                {
                    // Close scan settings view model if basic main state
                    if (State.HasFlag(RayScanViewStateType.BaseSettings))
                    {
                        await NavigationService.Close(this);
                        return;
                    }

                    // From any other mode, going back lands on BaseSettings and leaves zone
                    // selection. For example, AdvancedSettings|HasPreview|ScanPreviewZoneSelection
                    // becomes BaseSettings|HasPreview.
                    await ChangeStateAsync(_ => GetMainStateForTransition(RayScanViewStateType.BaseSettings) & ~RayScanViewStateType.ScanPreviewZoneSelection);
                },
                () => !_state.HasFlag(RayScanViewStateType.PerformingPreview) && !_state.HasFlag(RayScanViewStateType.PerformingScan));
            // Preview and full scan share ScanAction and the same enablement rule, so both need a
            // connected, idle scanner with no error.
            PreviewCommand = new MvxAsyncCommand(() => ScanAction(true), CanExecuteScanCommand);
            ScanCommand = new MvxAsyncCommand(() => ScanAction(false), CanExecuteScanCommand);
            StopScanCommand = new MvxAsyncCommand(
                async () =>
                {
                    // The stop request runs through PerformAsync with interaction, and image
                    // polling is cancelled only after that call returns. Timer and state cleanup
                    // is handled in the RayScannerMessage handler.
                    await PerformAsync(new ViewModelHandledAction.Builder().SetAction(() => _spcModelService.StopAsync(CancellationToken))
                                                                          .SetIsWithInteraction(true)
                                                                          .Build());
                    _observeScanImageProcessCts?.Cancel();
                });
            // Toggles only the zone selection flag and leaves every other flag as it was.
            TriggerScanPreviewZoneSelectionCommand = new MvxAsyncCommand(() => ChangeStateAsync(state => state.HasFlag(RayScanViewStateType.ScanPreviewZoneSelection) ? state & ~RayScanViewStateType.ScanPreviewZoneSelection : state | RayScanViewStateType.ScanPreviewZoneSelection));
            SelectAllScanPreviewCommand = new MvxAsyncCommand<Func<Rectangle>>(
                async rect =>
                {
                    // An empty rectangle is ignored. The function is called twice, once for this
                    // check and once for the value added.
                    if (rect() == Rectangle.Empty)
                    {
                        return;
                    }

                    await ChangeStateAsync(state => state & ~RayScanViewStateType.ScanPreviewZoneSelection);
                    // Clearing and then adding replaces any earlier zones with this single
                    // rectangle. Each change also runs ScanPreviewZonesOnCollectionChanged, which
                    // updates HasSelectedZone.
                    ScanPreviewZones.Clear();
                    ScanPreviewZones.Add(rect());
                });
            ClearScanPreviewZonesCommand = new MvxAsyncCommand(
                async () =>
                {
                    // Leaves selection mode and drops all zones. The collection handler then
                    // clears HasSelectedZone, and the next full scan falls back to the default
                    // regions.
                    await ChangeStateAsync(state => state & ~RayScanViewStateType.ScanPreviewZoneSelection);
                    ScanPreviewZones.Clear();
                });

            // Subscriptions are set up after the semaphore, initial state and zone collection
            // exist, because a subscription may report its current value at once and change state.
            _stateChangeSemaphore = new SemaphoreSlim(1, 1);
            State = RayScanViewStateType.BaseSettings;
            ScanPreviewZones = new MvxObservableCollection<Rectangle>();
            ScanPreviewZones.CollectionChanged += ScanPreviewZonesOnCollectionChanged;
            InitSubscriptions();
            // Blank placeholder shown until a preview or scan image exists. ResetImageBitmapAsync
            // uses the same size.
            _imageBitmap = new CustomBitmap(1488, 540);
        }

        #endregion

        #region Commands

        public IMvxAsyncCommand<Func<RayScanViewStateType>> TransitToMainStateCommand { get; }
        public IMvxAsyncCommand PreviewCommand { get; }
        public IMvxAsyncCommand ScanCommand { get; }
        public IMvxAsyncCommand StopScanCommand { get; }
        public IMvxAsyncCommand TriggerScanPreviewZoneSelectionCommand { get; }
        public IMvxAsyncCommand<Func<Rectangle>> SelectAllScanPreviewCommand { get; }
        public IMvxAsyncCommand ClearScanPreviewZonesCommand { get; }

        #endregion

        #region Properties

        public IRayScannerStateMachine RayScannerStateMachine { get; }

        public IRayScannerStorage RayScannerStorage { get; }

        /// <summary>
        /// Null when no scanner details or no battery info are present.
        /// </summary>
        public string? BatteryStr => RayScannerStorage.SdkScannerDetails?.BatteryInfo?.GetPowerString(TextProvider);

        public string? SdFreeSpaceStr => RayScannerStorage.GetFreeMemoryString(TextProvider);

        public RayScanViewStateType State
        {
            get => _state;
            // Raises change notification for the view. Mode changes from commands and callbacks go
            // through ChangeStateAsync so they do not race.
            set => SetProperty(ref _state, value);
        }

        public TimeSpan Estimate
        {
            get => _estimate;
            // Set from the scan estimation in seconds, then lowered each second by the timer's
            // Elapsed handler, which runs on a thread-pool thread.
            private set => SetProperty(ref _estimate, value);
        }

        public string SensitivityText
        {
            get
            {
                // Any value other than Low or High, including a null storage or null settings,
                // shows the Medium text.
                var sensitivity = RayScannerStorage?.ScanSettings?.Sensitivity;
                return sensitivity switch
                {
                    (int)RayScannerSensitivityTypes.Low => TextProvider.GetText("RayScanSettings.Sensitivity.Low"),
                    (int)RayScannerSensitivityTypes.High => TextProvider.GetText("RayScanSettings.Sensitivity.High"),
                    _ => TextProvider.GetText("RayScanSettings.Sensitivity.Medium")
                };
            }
        }

        public CustomBitmap ImageBitmap
        {
            get => _imageBitmap;
            private set => SetProperty(ref _imageBitmap, value);
        }

        /// <summary>
        /// Rectangles the user marks on the preview image. GetScanRegionsAsync turns them into scan
        /// regions for a full scan, and they are cleared once any scan has started.
        /// </summary>
        public MvxObservableCollection<Rectangle> ScanPreviewZones { get; }

        /// <summary>
        /// Set only after a scan has started and read when ScanFinished arrives, to tell a finished
        /// preview from a finished scan. It raises no change notification.
        /// </summary>
        public bool IsPerformingPreview { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Starts a preview or a full scan. The Starting flag is set first and the stored settings
        /// are saved to the repository entity. The scanner is then set up in order: calculator,
        /// regions, file name, tilt mode, calculator configuration, estimation, new scan, params,
        /// start. Any failure shows the not-started dialog and returns to BaseSettings. Both
        /// Starting flags are cleared after PerformAsync returns.
        /// </summary>
        private async Task ScanAction(bool isPreview)
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                                      .SetAction(async () =>
                                       {
                                           if (isPreview)
                                           {
                                               await ChangeStateAsync(state => state | RayScanViewStateType.StartingPreviewing);
                                           }
                                           else
                                           {
                                               // For a full scan only, an analytics event is sent
                                               // on the thread pool without awaiting, so it does
                                               // not hold up the start.
                                               _ = PerformAsync(new ViewModelHandledAction.Builder().SetAction(() => Task.Run(() => _platformEventTracker.SendEvent("ray_one_scan_started"))).Build());
                                               await ChangeStateAsync(state => state | RayScanViewStateType.StartingScanProcess);
                                           }

                                           // Copies the current scan settings onto the stored
                                           // scanner entity that matches the serial number. With
                                           // no match this step is skipped.
                                           var scannerEntity = _rayScannerRepository.GetBySerialNumber(RayScannerStorage.SerialNumber)?.FirstOrDefault();
                                           if (scannerEntity != null)
                                           {
                                               scannerEntity.ScanSettings = _mapper.Map<ScanSettings>(RayScannerStorage.ScanSettings);
                                               _rayScannerRepository.Update(scannerEntity);
                                           }

                                           // The request comes from GetScanRequestParams, whose
                                           // ScanParams is a ScanModeParamsRequest; the cast below
                                           // relies on that.
                                           var request = GetScanRequestParams(isPreview);
                                           await _spcModelService.CreateCalculatorAsync(CancellationToken);
                                           var scanParams = request.ScanParams as ScanModeParamsRequest;
                                           // Regions are read before ScanPreviewZones is cleared
                                           // further down, so the user's zones feed this scan
                                           // only.
                                           var regions = await GetScanRegionsAsync(isPreview, CancellationToken);
                                           scanParams!.ScanRegions = regions.ToArray();
                                           if (!isPreview)
                                           {
                                               // A full scan is named from the app name and
                                               // platform, plus a "-suffix" when the settings hold
                                               // one. The same name goes to the service and onto
                                               // the request. A preview keeps the request's default
                                               // file name.
                                               var fileName = $"{_xamarinEssentialsAppInfo.GetAppName()}-{DeviceInfo.Platform}";
                                               if (!string.IsNullOrEmpty(RayScannerStorage.ScanSettings.ScanFileNameSuffix))
                                               {
                                                   fileName += $"-{RayScannerStorage.ScanSettings.ScanFileNameSuffix}";
                                               }

                                               await _spcModelService.SetScanFileNameAsync(fileName, CancellationToken);
                                               request.ScanFileName = fileName;
                                           }

                                           await _spcModelService.SetTiltModeAsync(RayScannerStorage.ScanSettings.IsTiltCorrection ? TiltSearchMode.TiltCorrectionOn : TiltSearchMode.TiltCorrectionOff, CancellationToken);
                                           // The calculator returns the configuration it accepted,
                                           // and mapping it back replaces ScanParams. The estimate
                                           // and the scan below therefore use the calculator's
                                           // values.
                                           var configurationDetails = await _scannerCalculatorService.SetConfigurationAsync(request.ScanParams, null, CancellationToken);
                                           request.ScanParams = _mapper.Map<ScanModeParamsRequest>(configurationDetails);
                                           var scanEstimations = await _scannerCalculatorService.GetScanEstimationsAsync(request.ScanParams, CancellationToken);

                                           // NewScan, SetParams and Scan run in this order. A
                                           // false result from ScanAsync becomes
                                           // PerformScanException, so the handler below shows the
                                           // not-started dialog.
                                           await _spcModelService.NewScanAsync(CancellationToken);
                                           await _spcModelService.SetParamsAsync(request, AppInfo.Name, CancellationToken);
                                           var scanStart = await _spcModelService.ScanAsync((ScanModeParamsRequest)request.ScanParams, CancellationToken);
                                           if (!scanStart)
                                           {
                                               throw new PerformScanException();
                                           }

                                           // Reached only once the scanner has accepted the scan.
                                           // The zones are used up, the old preview flag is
                                           // dropped, the estimate is set and image polling
                                           // begins. IsPerformingPreview is set last, for the
                                           // ScanFinished handler.
                                           ScanPreviewZones.Clear();
                                           await ChangeStateAsync(state => state & ~RayScanViewStateType.HasPreview);
                                           Estimate = TimeSpan.FromSeconds(scanEstimations.Time);
                                           ObserveScanImageProcess(RayScannerStorage.ScanSettings.IsTexture);
                                           IsPerformingPreview = isPreview;
                                       })
                                      .SetIsWithInteraction(true)
                                      .WithExceptionHandle(async _ =>
                                       {
                                           // On any failure, the user is told the scan did not
                                           // start and the page returns to BaseSettings, keeping
                                           // the non-mode flags.
                                           await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(false, TextProvider.GetText("RayScan.ScanningError.Title"), TextProvider.GetText("RayScan.ScanningNotStartedDialog.Message"), TextProvider.GetText("Common.Dialog.GotIt")));
                                           await ChangeStateAsync(_ => GetMainStateForTransition(RayScanViewStateType.BaseSettings));
                                       })
                                      .Build());

            // Runs whether or not the start succeeded, so neither Starting flag is left behind.
            await ChangeStateAsync(state => state & ~RayScanViewStateType.StartingPreviewing & ~RayScanViewStateType.StartingScanProcess);
        }

        /// <summary>
        /// Restarts the countdown. An earlier timer is stopped and disposed, and its task is
        /// completed with false to end the earlier background task. A new pending task is then
        /// handed to the background task service. Example: an estimate of 3 s ticks to 2, 1 and 0.
        /// On the next tick the subtraction gives -1 s, so Estimate is held at zero and the timer
        /// stops.
        /// </summary>
        private void StartEstimateTimer()
        {
            _estimateTimer?.Stop();
            _estimateTimer?.Dispose();
            _timerTcs?.TrySetResult(false);
            _timerTcs = new TaskCompletionSource<bool>();
            _platformBackgroundTaskService.RunAsync(
                () =>
                {
                    _estimateTimer = new System.Timers.Timer(1000)
                    {
                        AutoReset = true,
                        Enabled = true
                    };
                    _estimateTimer.Elapsed += (_, _) =>
                    {
                        var estimateSpan = _estimate.Subtract(TimeSpan.FromSeconds(1));
                        if (estimateSpan.TotalSeconds >= 0)
                        {
                            Estimate = estimateSpan;
                            return;
                        }

                        Estimate = TimeSpan.Zero;
                        StopTimer();
                    };
                    // Returning the pending task keeps the background task open until StopTimer or
                    // the next StartEstimateTimer completes it.
                    return _timerTcs.Task;
                });
        }

        /// <summary>
        /// Stops the countdown and completes the pending task with true so the background task
        /// ends. With no timer or task, the null checks make this a no-op.
        /// </summary>
        private void StopTimer()
        {
            _estimateTimer?.Stop();
            _estimateTimer?.Dispose();
            _timerTcs?.TrySetResult(true);
        }

        /// <summary>
        /// Builds the request for one run. A preview uses the fixed preview densities, the Preview
        /// mode key, no colour capture, no camera frames and no sound, and sets IsDeletePreview. A
        /// full scan takes densities, texture and sound from the stored settings and asks for 8
        /// frames. Configuration name, calibration and the other flags are the same for both.
        /// </summary>
        private SurphaserParamsRequest GetScanRequestParams(bool isPreview)
        {
            return new SurphaserParamsRequest
            {
                IsParametersInitialized = true,
                ScanParams = new ScanModeParamsRequest
                {
                    IsPreview = isPreview,
                    VerticalDensity = isPreview ? PREVIEW_VERTICAL_DENSITY : RayScannerStorage.ScanSettings.VerticalDensity,
                    HorizontalDensity = isPreview ? PREVIEW_HORIZONTAL_DENSITY : RayScannerStorage.ScanSettings.HorizontalDensity,
                    UserModeKey = isPreview ? "Preview" : "Normal",
                    UserModeName = isPreview ? "Preview" : "Normal",
                    ConfigurationName = "StandardConfiguration_1pass_HQ",
                    IsAllowToTakeColor = !isPreview && RayScannerStorage.ScanSettings.IsTexture
                },
                ScanFileName = "scan.c3d",
                CameraOptions = new CameraParamsData
                {
                    TWait = 3,
                    IsMakeSeriesBeforeScan = !isPreview && RayScannerStorage.ScanSettings.IsTexture,
                    NFrame = isPreview ? 0 : 8
                },
                SecondaryOptions = new ScanOptionsData
                {
                    CalibrationType = "ONCE",
                    PreviewCalibrationType = string.Empty,
                    IsDeletePreview = isPreview,
                    IsPreviewAutoExport = true,
                    IsSoundOn = !isPreview && RayScannerStorage.ScanSettings.IsSoundsEnabled,
                    IsFansOn = true,
                    IsPanRet = true,
                    IsInsertDate = true
                }
            };
        }

        /// <summary>
        /// Returns a flat list with four values per region. A preview, or a full scan with no
        /// zones, gets the default list of two regions. Otherwise the service converts the zones
        /// using the converter string saved from the last preview, falling back to the scanner's
        /// current one when none was saved.
        /// </summary>
        private async Task<IEnumerable<double>> GetScanRegionsAsync(bool isPreview, CancellationToken token)
        {
            var defaultRegions = new double[] { 0, 185, 45, 180, 0, 185, -180, -45 };
            if (isPreview || !ScanPreviewZones.Any())
            {
                return defaultRegions;
            }

            var parameters = await _spcModelService.GetParamsAsync(CancellationToken);
            var converterString = RayScannerStorage.ConverterString ?? parameters.ConverterString;
            var converterPixels = await _spcModelService.ConvertPixelsToRegionsAsync(ScanPreviewZones, converterString, token);
            var regions = new List<double>();
            // The third and fourth values of each four-value chunk are taken as start and end
            // angles. When they differ in sign and neither is zero, the region is split at zero:
            // {10, 20, -30, 40} becomes {10, 20, -30, 0} and {10, 20, 0, 40}. Chunks such as {10,
            // 20, 30, 40} or {10, 20, 0, 40} pass through unchanged.
            for (var i = 0; i < converterPixels.Length; i += 4)
            {
                var parameterChunk = converterPixels.Skip(i).Take(4);
                var bottomStartAngle = parameterChunk.ElementAt(2);
                var bottomEndAngle = parameterChunk.ElementAt(3);
                if (Math.Sign(bottomStartAngle) != Math.Sign(bottomEndAngle) && bottomStartAngle != 0 && bottomEndAngle != 0)
                {
                    regions.AddRange(new[] { parameterChunk.ElementAt(0), parameterChunk.ElementAt(1), bottomStartAngle, 0 });
                    regions.AddRange(new[] { parameterChunk.ElementAt(0), parameterChunk.ElementAt(1), 0, bottomEndAngle });
                    continue;
                }

                regions.AddRange(parameterChunk);
            }

            return regions;
        }

        /// <summary>
        /// Swaps the main mode. The three settings flags and the two performing flags are cleared
        /// from the current state, and the given flags are ORed in; &amp; binds tighter than |, so
        /// the new flags are never masked. For example, AdvancedSettings|HasPreview with
        /// BaseSettings gives BaseSettings|HasPreview. It reads _state, and every caller runs it
        /// inside a ChangeStateAsync transform, where _state equals the value passed in.
        /// </summary>
        private RayScanViewStateType GetMainStateForTransition(RayScanViewStateType state) => _state & ~RayScanViewStateType.SensitivitySettings &
                                                                                           ~RayScanViewStateType.BaseSettings &
                                                                                           ~RayScanViewStateType.AdvancedSettings &
                                                                                           ~RayScanViewStateType.PerformingPreview &
                                                                                           ~RayScanViewStateType.PerformingScan | state;

        /// <summary>
        /// Keeps HasSelectedZone in step with whether any zone exists. The change starts without
        /// being awaited and is applied once the semaphore is free.
        /// </summary>
        private void ScanPreviewZonesOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ScanPreviewZones.Any())
            {
                _ = ChangeStateAsync(state => state | RayScanViewStateType.HasSelectedZone);
            }
            else
            {
                _ = ChangeStateAsync(state => state & ~RayScanViewStateType.HasSelectedZone);
            }
        }

        /// <summary>
        /// Requires scanner details to be present, the scanner to be neither busy nor in error, and
        /// the connection state machine to be in Connected.
        /// </summary>
        private bool CanExecuteScanCommand() => RayScannerStorage.SdkScannerDetails is { } sdkScannerDetails && !sdkScannerDetails.IsBusy() && !sdkScannerDetails.IsError() && RayScannerStateMachine.CurrentState == RayScannerStateType.Connected;

        /// <summary>
        /// Shows a Clone of the stored preview, or a blank 1488x540 bitmap when there is none. When
        /// a stored preview exists, HasPreview and zone selection are restored so the user can mark
        /// zones on it again.
        /// </summary>
        private async Task ResetImageBitmapAsync()
        {
            ImageBitmap = RayScannerStorage.PreviewBitmap?.Clone() ?? new CustomBitmap(1488, 540);
            if (RayScannerStorage.PreviewBitmap != null)
            {
                await ChangeStateAsync(state => state | RayScanViewStateType.HasPreview | RayScanViewStateType.ScanPreviewZoneSelection);
            }
        }

        /// <summary>
        /// The transform receives the current flags and must return the whole new state. Holding
        /// the semaphore across read and write stops two callers from both reading the same old
        /// value and losing one change.
        /// </summary>
        private async Task ChangeStateAsync(Func<RayScanViewStateType, RayScanViewStateType> expr)
        {
            await _stateChangeSemaphore.WaitAsync();
            State = expr(_state);
            _stateChangeSemaphore.Release();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// If the page opens while the scanner is already running a preview or scan, the remaining
        /// time is estimated from the scanner's parameters and progress, and image polling resumes.
        /// Otherwise the stored preview or a blank bitmap is shown.
        /// </summary>
        public override void ViewCreated()
        {
            base.ViewCreated();
            if (RayScannerStorage.SdkScannerDetails?.State.HasFlag(SPCState.PreviewBusy) == true || RayScannerStorage.SdkScannerDetails?.State.HasFlag(SPCState.ScanBusy) == true)
            {
                Task.Run(() => PerformAsync(new ViewModelHandledAction.Builder().SetAction(async () =>
                                                                                   {
                                                                                       var parameters = await _spcModelService.GetParamsAsync(CancellationToken);
                                                                                       var scanEstimations = await _scannerCalculatorService.GetScanEstimationsAsync(_mapper.Map<ScanModeParamsRequest>(parameters.ScanParams), CancellationToken);
                                                                                       // The full estimate is scaled by the unfinished
                                                                                       // share: 600 s at progress 25 gives 600 * (100 - 25)
                                                                                       // / 100 = 450 s.
                                                                                       Estimate = TimeSpan.FromSeconds(scanEstimations.Time * (100 - RayScannerStorage.SdkScannerDetails!.Progress) / 100.0d);
                                                                                       StartEstimateTimer();
                                                                                   })
                                                                               .Build()));
                // Resumed polling is told no texture was asked for, so the taking-images phase is
                // entered only if the scanner reports it.
                ObserveScanImageProcess(false);
            }
            else
            {
                _ = ResetImageBitmapAsync();
            }
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // Ends image polling, detaches the zone handler and stops the countdown, so no
            // callback works on a page that is gone.
            _observeScanImageProcessCts?.Cancel();
            ScanPreviewZones.CollectionChanged -= ScanPreviewZonesOnCollectionChanged;
            StopTimer();
        }

        private void ObserveScanImageProcess(bool isScanningWithTexture)
        {
            _observeScanImageProcessCts = new CancellationTokenSource();
            // Follows one run on the thread pool. It waits for the scanner to report busy, waits
            // out any image-taking phase and retries until the image size is ready. It then
            // fetches, once a second, the lines added since the last pass. Polling ends only
            // through cancellation or an error. The continuation clears the waiting and
            // taking-images flags however the task ends.
            _ = Task.Run(() => PerformAsync(new ViewModelHandledAction.Builder().SetAction(async () =>
                                                                           {
                                                                               await ChangeStateAsync(state => state | RayScanViewStateType.WaitingForImage);

                                                                               // Checks once a second. The delay observes the
                                                                               // token, so cancelling ends the wait with
                                                                               // TaskCanceledException.
                                                                               while (!RayScannerStorage.SdkScannerDetails.IsBusy())
                                                                               {
                                                                                   await Task.Delay(TimeSpan.FromSeconds(1), _observeScanImageProcessCts.Token);
                                                                               }

                                                                               // When texture was asked for or images are already
                                                                               // being taken, TakingImages is shown. A first 5 s
                                                                               // pause lets the phase start, then the flag stays
                                                                               // while the scanner reports taking images, checked
                                                                               // every 2 s.
                                                                               if (isScanningWithTexture || RayScannerStorage.SdkScannerDetails.IsTakingImages())
                                                                               {
                                                                                   await ChangeStateAsync(state => state | RayScanViewStateType.TakingImages);
                                                                                   await Task.Delay(TimeSpan.FromSeconds(5), _observeScanImageProcessCts.Token);

                                                                                   while (RayScannerStorage.SdkScannerDetails.IsTakingImages())
                                                                                   {
                                                                                       await Task.Delay(TimeSpan.FromSeconds(2), _observeScanImageProcessCts.Token);
                                                                                   }

                                                                                   await ChangeStateAsync(state => state & ~RayScanViewStateType.TakingImages);
                                                                               }

                                                                               // The outer policy repeats every 1 s while the
                                                                               // response says the image is not ready. The inner
                                                                               // one repeats every 2 s when the service throws an
                                                                               // ImageSize SelteDexException. Neither has a retry
                                                                               // limit; the token is what stops them.
                                                                               var retryPolicy = Policy.HandleResult<ImageSizeResponse>(r => !r.IsImageReady)
                                                                                                       .WaitAndRetryForeverAsync(_ => TimeSpan.FromSeconds(1));

                                                                               var selteDexExceptionPolicy = Policy.Handle<SelteDexException>(ex => ex.Type == SelteDexExceptionType.ImageSize)
                                                                                                                     .WaitAndRetryForeverAsync(_ => TimeSpan.FromSeconds(2));

                                                                               var retryWrap = retryPolicy.WrapAsync(selteDexExceptionPolicy);
                                                                               var imageSize = await retryWrap.ExecuteAsync(_ => _spcModelService.GetImageSizeAsync(_), _observeScanImageProcessCts.Token);

                                                                               await ChangeStateAsync(state => state & ~RayScanViewStateType.WaitingForImage);
                                                                               StartEstimateTimer();
                                                                               // The new bitmap takes the reported width and
                                                                               // height. It becomes ImageBitmap and is handed to
                                                                               // the interpolator, whose updates are announced by
                                                                               // raising the ImageBitmap change below.
                                                                               _rayBitmapInterpolator = new RayBitmapInterpolator(imageSize.Height, imageSize.FrontEnd, ImageBitmap = new CustomBitmap(imageSize.Width, imageSize.Height));
                                                                               var imageWidthProcessed = 0;
                                                                               // Each pass fetches raw lines from the count already
                                                                               // processed up to the current count, then stores
                                                                               // that count. For example, counts of 120 and then
                                                                               // 300 request (0, 120) and then (120, 300), so lines
                                                                               // are not fetched twice.
                                                                               while (!_observeScanImageProcessCts.IsCancellationRequested)
                                                                               {
                                                                                   var imageCurrentNLines = await _spcModelService.GetImageCurrentNLinesAsync(_observeScanImageProcessCts.Token);
                                                                                   var scanRawLines = await _spcModelService.GetNCompressedRawScanLinesAsync(imageWidthProcessed, imageCurrentNLines.LinesCount, _observeScanImageProcessCts.Token);
                                                                                   imageWidthProcessed = imageCurrentNLines.LinesCount;

                                                                                   _rayBitmapInterpolator.UpdateBitmap(scanRawLines.XPix, scanRawLines.Buffer);
                                                                                   await RaisePropertyChanged(nameof(ImageBitmap));
                                                                                   // This pause takes no token, so cancellation is
                                                                                   // noticed at the loop check or at the next call that
                                                                                   // takes the token.
                                                                                   await Task.Delay(1000);
                                                                               }
                                                                           })
                                                                           .WithExceptionHandle(async ex =>
                                                                            {
                                                                                // Cancellation is the normal way polling ends, so it
                                                                                // shows no dialog and logs nothing.
                                                                                if (ex is TaskCanceledException)
                                                                                {
                                                                                    return;
                                                                                }

                                                                                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(false, TextProvider.GetText("RayScan.ScanningError.Title"), TextProvider.GetText("RayScan.ScanningInterruptedDialog.Message"), TextProvider.GetText("Common.Dialog.GotIt")));
                                                                                Logger.LogError(ex, "Couldn't update preview image");
                                                                            })
                                                                           .Build()))
                                     .ContinueWith(_ => ChangeStateAsync(state => state & ~RayScanViewStateType.TakingImages & ~RayScanViewStateType.WaitingForImage));
        }

        private void InitSubscriptions()
        {
            // Links the settings, the connection state machine, scanner details, SD card status
            // and scanner messages to this page. Each handle is kept in Subscriptions.
            Subscriptions.AddRange(new IDisposable[]
            {
                RayScannerStorage.ScanSettings
                                 .WhenValueChanged(x => x.Sensitivity)
                                 .Subscribe(_ => RaisePropertyChanged(nameof(SensitivityText))),
                RayScannerStateMachine
                                 .WhenValueChanged(x => x.CurrentState)
                                 .Subscribe(state =>
                                  {
                                      // Losing the connection, or starting to reconnect, closes
                                      // the page.
                                      if (state == RayScannerStateType.Disconnected || state == RayScannerStateType.Reconnecting)
                                      {
                                          _ = NavigationService.Close(this);
                                      }
                                  }),
                RayScannerStorage
                                 .WhenValueChanged(x => x.SdkScannerDetails)
                                 .Subscribe(x =>
                                  {
                                      _ = RaisePropertyChanged(nameof(BatteryStr));
                                      // Maps the scanner's busy flags to the main mode.
                                      // PreviewBusy wins over ScanBusy, and with neither the mode
                                      // stays as it is. WaitingCommandBusy adds
                                      // AbortingScanProcess on top of whichever mode results.
                                      _ = ChangeStateAsync(state =>
                                      {
                                          var newState = state;
                                          if (x?.State.HasFlag(SPCState.PreviewBusy) == true)
                                          {
                                              newState = GetMainStateForTransition(RayScanViewStateType.PerformingPreview);
                                          }
                                          else if (x?.State.HasFlag(SPCState.ScanBusy) == true)
                                          {
                                              newState = GetMainStateForTransition(RayScanViewStateType.PerformingScan);
                                          }

                                          if (x?.State.HasFlag(SPCState.WaitingCommandBusy) == true)
                                          {
                                              newState |= RayScanViewStateType.AbortingScanProcess;
                                          }

                                          return newState;
                                      });

                                      // While the scanner waits on a command, here shown as
                                      // aborting, the countdown stops.
                                      if (x?.State.HasFlag(SPCState.WaitingCommandBusy) == true)
                                      {
                                          StopTimer();
                                      }
                                  }),
                RayScannerStorage
                                 .WhenValueChanged(x => x.SdFreeSpace)
                                 .Subscribe(_ => RaisePropertyChanged(nameof(SdFreeSpaceStr))),
                RayScannerStorage
                                 .WhenValueChanged(x => x.IsSdAvailable)
                                 .Subscribe(isAvailable =>
                                  {
                                      // The page stays open only while the SD card is available.
                                      if (isAvailable)
                                      {
                                          return;
                                      }

                                      _ = NavigationService.Close(this);
                                  }),
                _messenger.Subscribe<RayScannerMessage>(async x =>
                {
                    // Any scanner message ends image polling before it is handled.
                    _observeScanImageProcessCts?.Cancel();
                    switch (x.MessageType)
                    {
                        case RayScannerMessageType.ScanFinished:
                            // A finished preview saves the scanner's converter string, which later
                            // converts zones to regions, and a Clone of the drawn image as the
                            // stored preview. It then turns on zone selection. If this fails, the
                            // stored or blank image is restored and a dialog offers to run the
                            // preview again.
                            if (IsPerformingPreview)
                            {
                                try
                                {
                                    IsPerformingPreview = false;
                                    var spcParams = await _spcModelService.GetParamsAsync(CancellationToken);
                                    RayScannerStorage.ConverterString = spcParams.ConverterString;
                                    RayScannerStorage.PreviewBitmap = _imageBitmap!.Clone();
                                    await ChangeStateAsync(state => state | RayScanViewStateType.HasPreview | RayScanViewStateType.ScanPreviewZoneSelection);
                                }
                                catch (Exception e)
                                {
                                    Logger.LogError(e, "Couldn't update converter string");
                                    await ResetImageBitmapAsync();
                                    await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(false, TextProvider.GetText("RayScan.PreviewCompletedUnsuccessfullyDialog.Title"), TextProvider.GetText("RayScan.PreviewCompletedUnsuccessfullyDialog.Message"), TextProvider.GetText("RayScan.PreviewCompletedUnsuccessfullyDialog.Button")) { ButtonAction = () => PreviewCommand.ExecuteAsync() });
                                }
                            }
                            else
                            {
                                // A finished full scan shows the success dialog, and the image is
                                // reset once the navigation task completes.
                                await NavigationService
                                    .Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(true, TextProvider.GetText("RayScan.ScanningCompletedSuccessfullyDialog.Title"), null, TextProvider.GetText("RayScan.ScanningCompletedSuccessfullyDialog.Button")))
                                    .ContinueWith(_ => ResetImageBitmapAsync());
                            }

                            break;
                        case RayScannerMessageType.ScanAborted:
                            // An aborted run goes back to the stored preview or a blank bitmap.
                            await ResetImageBitmapAsync();
                            break;
                    }

                    // After any message, the countdown stops and the page returns to BaseSettings
                    // with the abort flag cleared. HasPreview set above survives, because
                    // GetMainStateForTransition does not touch it.
                    StopTimer();
                    await ChangeStateAsync(_ => GetMainStateForTransition(RayScanViewStateType.BaseSettings) & ~RayScanViewStateType.AbortingScanProcess);
                })
            });
        }

        #endregion
    }
}
