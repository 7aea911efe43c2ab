/*
 * Shows the scans of one project and lets the user start a scan, open or rename or delete a scan,
 * and rename or delete the project itself. ReloadScansAsync loads the project's scans off the UI
 * thread, merges runs of scans that share a Vis group id into group items, and fills
 * ScansCollection newest first. Several activities are tracked together in one flags value
 * (loading, refreshing, estimating, starting, scanning), each set and cleared on its own bit.
 * Messenger subscriptions keep the list in step with renames, deletions and new scans made on
 * other screens. On iOS, scan progress and state are queried again when the app is activated from
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Android.ViewModels.Alrinor;
using MelneLin.ViewModels.Common;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using AutoMapper;
using DynamicData;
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
using DevicePlatform = Xamarin.Essentials.DevicePlatform;

namespace MelneLin.ViewModels.Alrinor
{
    /// <summary>
    /// Needs a NavParameter with a ProjectItem, since JobInternalUuid, the scan loading and the
    /// project actions all read NavigationParameter.ProjectItem.
    /// </summary>
    public class RtcScansViewModel : BaseRtcNewScanViewModel<RtcScansViewModel.NavParameter>
    {
        private readonly IMvxMessenger _messenger;
        private readonly IMapper _mapper;
        private readonly IProjectsService _projectsService;
        private readonly IScansService _scansService;
        private readonly IScanService _scanService;
        private readonly IHumanizerService _humanizerService;
        private readonly INavigationServiceHelper _navigationServiceHelper;
        private readonly IMvxLifetime _mvxLifetime;
        private readonly IAlrinorRtcFacade _alrinorRtcFacade;
        private readonly ExtendedInteraction<BaseInteractionResult> _scanCreatedInteraction;
        private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;
        private readonly IPlatformDeviceInfo _platformDeviceInfo;

        /// <summary>
        /// Bit flags: each activity sets its bit with |= and clears it with &amp;= ~, so one
        /// activity ending does not clear another that is still running.
        /// </summary>
        private RtcScansViewStateType _state;

        public RtcScansViewModel(
            IProjectsService projectsService,
            IScansService scansService,
            IScanService scanService,
            IAlrinorRtcFacade alrinorRtcFacade,
            AlrinorFacadeSubscriber alrinorFacadeSubscriber,
            IMvxNavigationService navigationService,
            IHumanizerService humanizerService,
            IRtcScanSettingsProvider rtcScanSettingsProvider,
            INavigationServiceHelper navigationServiceHelper,
            IMvxMessenger messenger,
            ISystemService systemService,
            IMvxLifetime mvxLifetime,
            IMapper mapper,
            ITimeSpanService timeSpanService,
            IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
            IPlatformDeviceInfo platformDeviceInfo,
            IRtcActiveScanProvider rtcActiveScanProvider,
            IPlatformEventTracker platformEventTracker,
            ILogger<RtcScansViewModel> logger)
            : base(alrinorRtcFacade, scanService, systemService, rtcScanSettingsProvider, timeSpanService, rtcActiveScanProvider, scansService, platformEventTracker, navigationService, logger)
        {
            _messenger = messenger;
            _mapper = mapper;
            _projectsService = projectsService;
            _scansService = scansService;
            _scanService = scanService;
            _humanizerService = humanizerService;
            _navigationServiceHelper = navigationServiceHelper;
            _alrinorRtcFacade = alrinorRtcFacade;
            _mvxLifetime = mvxLifetime;
            _xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;
            _platformDeviceInfo = platformDeviceInfo;
            AlrinorFacadeSubscriber = alrinorFacadeSubscriber;
            ScanCommand = new MvxAsyncCommand(ScanActionAsync);
            ScanTapCommand = new MvxAsyncCommand<BaseScanCollectionItem>(ScanTapActionAsync);
            // The can-execute check limits the long-tap menu to single scans; VisScansGroupItem
            // rows get no menu, and the action method checks the type again.
            ScanLongTapCommand = new MvxAsyncCommand<BaseScanCollectionItem>(ScanLongTapActionAsync, item => item is ScanItem);
            RenameScanCommand = new MvxAsyncCommand<ScanItem>(RenameScanActionAsync);
            DeleteScanCommand = new MvxAsyncCommand<ScanItem>(DeleteScanActionAsync);
            ProjectSettingsCommand = new MvxAsyncCommand(ProjectSettingsActionAsync);
            RefreshCommand = new MvxAsyncCommand(RefreshCommandActionAsync, () => !(_state.HasFlag(RtcScansViewStateType.LoadingScans) || _state.HasFlag(RtcScansViewStateType.RefreshingScans))); // Prevent from double loading scans
            ScansCollection = new MvxObservableCollection<BaseScanCollectionItem>();
            _scanCreatedInteraction = new ExtendedInteraction<BaseInteractionResult>();

            // The subscription tokens are kept in Subscriptions because an MvvmCross messenger
            // subscription ends once its token is garbage collected.
            Subscriptions.AddRange(new[]
            {
                messenger.Subscribe<RtcScanMessage>(message =>
                {
                    // Only top-level ScanItem rows are searched, so a scan that sits inside a
                    // VisScansGroupItem is not found and its message is ignored here.
                    var scanItem = ScansCollection.OfType<ScanItem>().FirstOrDefault(x => x.Id == message.ScanItem.Id);
                    if (scanItem is null)
                    {
                        return;
                    }

                    switch (message.MessageType)
                    {
                        case RtcScanMessageType.Renamed:
                            scanItem.Name = message.ScanItem.Name;

                            break;
                        case RtcScanMessageType.Deleted:
                            // RemoveScanAsync also publishes a project Updated message, so the
                            // project list can refresh its scan count or size.
                            RemoveScanAsync(scanItem);

                            break;
                    }
                }),
                messenger.Subscribe<RtcNewScanMessage>(OnNewScanMessageAction),
            });
            // The handler is attached only on iOS, and ViewDestroy detaches it under the same
            // platform check, so the two always pair up.
            if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
            {
                _mvxLifetime.LifetimeChanged += OnLifetimeChanged;
            }
        }

        public IExtendedInteraction<BaseInteractionResult> ScanCreatedInteraction => _scanCreatedInteraction;

        public AlrinorFacadeSubscriber AlrinorFacadeSubscriber { get; }

        public IMvxAsyncCommand ScanCommand { get; }

        public IMvxAsyncCommand<BaseScanCollectionItem> ScanTapCommand { get; }

        public IMvxAsyncCommand<BaseScanCollectionItem> ScanLongTapCommand { get; }

        public IMvxAsyncCommand<ScanItem> RenameScanCommand { get; }

        public IMvxAsyncCommand<ScanItem> DeleteScanCommand { get; }

        public IMvxAsyncCommand ProjectSettingsCommand { get; }

        public IMvxAsyncCommand RefreshCommand { get; }

        public MvxObservableCollection<BaseScanCollectionItem> ScansCollection { get; }

        public RtcScansViewStateType State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Gives the base class the project uuid that new scans are tied to.
        /// </summary>
        protected override byte[] JobInternalUuid => NavigationParameter.ProjectItem.InternalUuid;

        public override void OnHardwareBackPressed()
        {
            // The returned close task is discarded because this override returns void.
            _ = NavigationService.Close(this);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // Set before any loading starts, so RefreshCommand cannot run while the first load is
            // in progress.
            State |= RtcScansViewStateType.LoadingScans;

            // The continuation is attached without continuation options, so the scan list is
            // loaded whether or not the estimation step completed successfully.
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The estimate is worked out first, then the scanner's progress and state are
                    // read, which sets or clears the IsScanning bit.
                    Estimation = await RecalculateEstimationAsync();
                    await UpdateScanProgressAndStateAsync();
                })
                .Build())
                .ContinueWith(async (_) =>
                {
                    await ReloadScansAsync();
                    // Cleared only after ReloadScansAsync has finished, which enables
                    // RefreshCommand again.
                    State &= ~RtcScansViewStateType.LoadingScans;
                });
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
            {
                _mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
            }
        }

        protected override Task ScanStartedAsync(ScanRequest scanRequest)
        {
            // Opens the live scan screen with the new request and the estimate computed for this
            // project.
            return NavigationService.Navigate<RtcScanViewModel, RtcScanViewModel.NavParameter>(new RtcScanViewModel.NavParameter(scanRequest, Estimation));
        }

        protected override async Task<TimeSpan> RecalculateEstimationAsync()
        {
            // The CalculatingEstimate bit stays set only while CalculateEstimationAsync is
            // running.
            State |= RtcScansViewStateType.CalculatingEstimate;

            var result = await CalculateEstimationAsync();

            State &= ~RtcScansViewStateType.CalculatingEstimate;

            return result;
        }

        protected override void OnFacadeScanStarted()
        {
            State |= RtcScansViewStateType.IsScanning;
        }

        protected override void OnFacadeScanFinished()
        {
            State &= ~RtcScansViewStateType.IsScanning;
            // After a scan ends, the list is reloaded only if this project is still the active
            // one; see UpdateActiveProjectAsync.
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(UpdateActiveProjectAsync)
                .Build());
        }

        protected override void OnFacadeScanProgress()
        {
            // Progress events set IsScanning too, so the flag is on even if this view model did
            // not see the start event.
            State |= RtcScansViewStateType.IsScanning;
        }

        private async Task ScanActionAsync()
        {
            // Tablets always go to the manual new-scan screen and skip the busy check below.
            if (_platformDeviceInfo.IsPhone() is false)
            {
                // Force tablets to use manual scans
                await NavigationService.Navigate<RtcNewScanViewModel, RtcNewScanViewModel.NavParameter>(new RtcNewScanViewModel.NavParameter(NavigationParameter.ProjectItem.InternalUuid));

                return;
            }

            // While a scan is running, a busy dialog is shown and no new scan is started.
            if (State.HasFlag(RtcScansViewStateType.IsScanning))
            {
                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(
                    InfoDialogType.Error,
                    TextProvider.GetText("ScannerBusyBottomSheet.Header"),
                    TextProvider.GetText("RtcBusyBottomSheet.Message"),
                    TextProvider.GetText("RtcBusyBottomSheet.WaitButton")));
            }
            else
            {
                // StartScanning covers the whole of the base ScanAsync call and is cleared once it
                // returns.
                State |= RtcScansViewStateType.StartScanning;
                await ScanAsync();
                State &= ~RtcScansViewStateType.StartScanning;
            }
        }

        private async Task ScanTapActionAsync(BaseScanCollectionItem item)
        {
            // A single scan opens the scan screen; a group opens a screen listing the scans inside
            // the group.
            if (item is ScanItem scanItem)
            {
                await NavigationService.Navigate<RtcScanViewModel, RtcScanViewModel.NavParameter>(new RtcScanViewModel.NavParameter(scanItem, JobInternalUuid));
            }
            else if (item is VisScansGroupItem visScansGroupItem)
            {
                await NavigationService.Navigate<RtcVisScansViewModel, RtcVisScansViewModel.NavParameter>(new RtcVisScansViewModel.NavParameter(NavigationParameter.ProjectItem, visScansGroupItem));
            }
        }

        private async Task ScanLongTapActionAsync(BaseScanCollectionItem item)
        {
            if (item is not ScanItem scanItem)
            {
                return;
            }

            // The sheet returns the index of the chosen button: 0 is Rename, 1 is Delete. Any
            // other value, such as cancel, matches no case and does nothing.
            var chosenOption = await DialogService.ShowSheetAsync(
                new SheetConfig(
                    new[]
                    {
                        new SheetButton(TextProvider.GetText("RtcRename.Rename"), false),
                        new SheetButton(TextProvider.GetText("Common.Delete"), true),
                    },
                    TextProvider.GetText("Common.Cancel")));

            switch (chosenOption)
            {
                case 0:
                    await RenameScanActionAsync(scanItem);
                    break;

                case 1:
                    await DeleteScanActionAsync(scanItem);
                    break;
            }
        }

        private async Task UpdateActiveProjectAsync()
        {
            // The ids are byte arrays, so SequenceEqual compares their contents; == would only
            // compare references.
            var activeProjectInternalUuid = await Task.Run(() => _projectsService.GetActiveProjectId());
            if (activeProjectInternalUuid is not null &&
                activeProjectInternalUuid.SequenceEqual(NavigationParameter.ProjectItem.InternalUuid))
            {
                // The list is reloaded first, then an Updated message tells other screens about
                // this project.
                await RefreshCommand.ExecuteAsync();
                SendUpdateProjectMessage();
            }
        }

        private Task RenameScanActionAsync(ScanItem item)
        {
            return NavigationService.Navigate<RtcRenameViewModel, RtcRenameViewModel.NavParameter>(new RtcRenameViewModel.NavParameter(item));
        }

        private Task DeleteScanActionAsync(ScanItem item)
        {
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The scan is deleted in storage first; if that call throws, the await
                    // rethrows and the row stays in the list.
                    await Task.Run(() => _scansService.DeleteScan(item.InternalUuid));
                    await RemoveScanAsync(item);
                })
                .Build());
        }

        private async Task RemoveScanAsync(ScanItem item)
        {
            ScansCollection.Remove(item);
            // Raising PropertyChanged on the property as well as the collection change lets
            // bindings that watch the property itself refresh.
            await RaisePropertyChanged(nameof(ScansCollection));

            SendUpdateProjectMessage();
        }

        private async Task ProjectSettingsActionAsync()
        {
            var chosenOption = await DialogService.ShowSheetAsync(
                new SheetConfig(
                    new[]
                    {
                        new SheetButton(TextProvider.GetText("RtcRename.Rename"), false),
                        new SheetButton(TextProvider.GetText("Common.Delete"), true),
                    },
                    TextProvider.GetText("Common.Cancel")));

            // Rename and delete are both blocked while a scan is writing to this project; the
            // helper shows the warning dialog itself.
            if (chosenOption is (0 or 1) && await IsScanningToSelectedProjectAsync(NavigationParameter.ProjectItem))
            {
                return;
            }

            switch (chosenOption)
            {
                case 0:
                    await NavigationService.Navigate<RtcRenameViewModel, RtcRenameViewModel.NavParameter>(new RtcRenameViewModel.NavParameter(NavigationParameter.ProjectItem));
                    break;

                case 1:
                    await PerformAsync(new ViewModelHandledAction.Builder()
                        .SetAction(async () =>
                        {
                            // The project is deleted before the Deleted message goes out, so
                            // anyone handling the message finds it already gone.
                            await Task.Run(() => { _projectsService.DeleteProject(NavigationParameter.ProjectItem.InternalUuid); });
                            _messenger.Publish(new RtcProjectMessage(this, RtcProjectMessageType.Deleted, NavigationParameter.ProjectItem.InternalUuid));
                        })
                        .Build());

                    // The screen closes after the delete, because its project no longer exists.
                    await NavigationService.Close(this);

                    break;
            }
        }

        private async Task RefreshCommandActionAsync()
        {
            // The RefreshingScans bit, together with LoadingScans, disables RefreshCommand until
            // this reload finishes.
            State |= RtcScansViewStateType.RefreshingScans;
            await ReloadScansAsync();
            State &= ~RtcScansViewStateType.RefreshingScans;
        }

        private Task ReloadScansAsync()
        {
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // If GetScans returns null, scansArr is null, scansResponse stays empty and
                    // the collection is cleared.
                    var scansArr = (await Task.Run(() => _scansService.GetScans(NavigationParameter.ProjectItem.InternalUuid)))?.ToArray();
                    var scansResponse = new List<BaseScanCollectionItem>();

                    if (scansArr is { Length: > 0 })
                    {
                        // Two neighbouring scans are joined only when both have Vis data with
                        // equal GroupId; a scan with no Vis never joins its neighbours.
                        var scansGroups = scansArr.GroupWhile((prev, next) =>
                            prev.Vis is not null && next.Vis is not null && prev.Vis.GroupId == next.Vis.GroupId);

                        foreach (var group in scansGroups)
                        {
                            var scanItems = group.Select(x => _mapper.Map<ScanItem>(x)).ToArray();

                            // A group of one is added as a plain scan, so a lone Vis scan looks
                            // like any other scan.
                            if (scanItems.Length == 1)
                            {
                                scansResponse.AddRange(scanItems);
                            }
                            else
                            {
                                // The group uses the first thumbnail that is not null, the sum of
                                // the scan sizes, and the CreatedAt of the first scan in load
                                // order.
                                var visGroup = new VisScansGroupItem
                                {
                                    Scans = scanItems,
                                    Thumb = scanItems.FirstOrDefault(x => x.Thumb is not null)?.Thumb,
                                    Size = scanItems.Sum(x => x.Size),
                                    CreatedAt = scanItems.First().CreatedAt,
                                };

                                // The invariant culture keeps English month abbreviations on any
                                // device locale; the size is cast to ulong for the humanizer.
                                visGroup.DateAndSizeStr = $"{visGroup.CreatedAt.ToString("d MMM yyyy", CultureInfo.InvariantCulture)} • {_humanizerService.GetSizeString((ulong)visGroup.Size)}";
                                scansResponse.Add(visGroup);
                            }
                        }
                    }

                    // Sorted newest first. A group is keyed by its newest scan, not its own
                    // CreatedAt: a group with scans at hours 10 and 12 sorts by 12, so it goes
                    // above a single scan from hour 11. An empty or null Scans falls back to the
                    // group's CreatedAt.
                    ScansCollection.ReplaceWith(scansResponse.OrderByDescending(s =>
                    {
                        if (s is VisScansGroupItem visScansGroupItem)
                        {
                            return visScansGroupItem.Scans?.OrderByDescending(v => v.CreatedAt).FirstOrDefault()?.CreatedAt ?? s.CreatedAt;
                        }

                        return s.CreatedAt;
                    }));
                    await RaisePropertyChanged(nameof(ScansCollection));
                })
                .Build());
        }

        private void SendUpdateProjectMessage()
        {
            // Tells listeners that this project's content changed; the project's uuid identifies
            // it.
            _messenger.Publish(new RtcProjectMessage(this, RtcProjectMessageType.Updated, NavigationParameter.ProjectItem.InternalUuid));
        }

        /// <summary>
        /// An async void event handler; only activation from memory triggers the resync.
        /// </summary>
        private async void OnLifetimeChanged(object sender, MvxLifetimeEventArgs e)
        {
            if (e.LifetimeEvent is MvxLifetimeEvent.ActivatedFromMemory)
            {
                await PerformAsync(new ViewModelHandledAction.Builder()
                    .SetAction(async () =>
                    {
                        // Nothing happens when there is no reconnection in progress or it ends
                        // with false. Otherwise progress and state are read again, and if no scan
                        // is running the list is refreshed in case a scan ended while the app was
                        // in the background.
                        if (_alrinorRtcFacade.ReconnectionTcs is { } tcs && await tcs.Task)
                        {
                            await UpdateScanProgressAndStateAsync();
                            if (!State.HasFlag(RtcScansViewStateType.IsScanning))
                            {
                                await UpdateActiveProjectAsync();
                            }
                        }
                    })
                    .Build());
            }
        }

        private async Task UpdateScanProgressAndStateAsync()
        {
            // Progress is read before state, and both calls run off the UI thread through
            // Task.Run.
            var scanProgress = await Task.Run(() => _scanService.GetProgress());
            ScanProgress = scanProgress;

            var scannerState = await Task.Run(() => _scanService.GetState());
            if (AlrinorRtcHelpers.IsScanning(scannerState))
            {
                State |= RtcScansViewStateType.IsScanning;
            }
            else
            {
                State &= ~RtcScansViewStateType.IsScanning;
            }
        }

        private void OnNewScanMessageAction(RtcNewScanMessage message)
        {
            // Only the view model on top of the stack reacts, so a new scan does not open the scan
            // screen from a view hidden under another page.
            if (_navigationServiceHelper.GetTopViewModel() != this)
            {
                return;
            }

            NavigationService.Navigate<RtcScanViewModel, RtcScanViewModel.NavParameter>(new RtcScanViewModel.NavParameter(message.ScanRequest, message.Estimation));
        }

        private async Task<bool> IsScanningToSelectedProjectAsync(ProjectItem item)
        {
            // Set inside the handled action; it stays false if that action does not reach the
            // assignment.
            var isScanningToSelectedProject = false;
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var activeProjectInternalUuid = await Task.Run(() => _projectsService.GetActiveProjectId());
                    // Each test short-circuits, so the scanner state is read only when this
                    // project is the active one.
                    isScanningToSelectedProject = activeProjectInternalUuid is not null &&
                                                  activeProjectInternalUuid.SequenceEqual(item.InternalUuid) &&
                                                  AlrinorRtcHelpers.IsScanning(await Task.Run(() => _scanService.GetState()));
                })
                .Build());

            if (isScanningToSelectedProject)
            {
                // The warning is shown here before true is returned, so the caller only has to
                // stop.
                await NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(
                    InfoDialogType.Warning,
                    TextProvider.GetText("RtcProject.IsBusyDialog.Title"),
                    TextProvider.GetText("RtcProject.IsBusyDialog.Message"),
                    TextProvider.GetText("Common.Dialog.GotIt")));
            }

            return isScanningToSelectedProject;
        }

        /// <summary>
        /// The navigation argument for this screen: the project whose scans are shown.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(ProjectItem projectItem)
            {
                ProjectItem = projectItem;
            }

            public ProjectItem ProjectItem { get; }
        }
    }
}
