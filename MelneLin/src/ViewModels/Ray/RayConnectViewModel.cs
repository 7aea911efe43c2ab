/*
 * Drives the screen that joins a scanner's Wi-Fi network, reads its details and then offers
 * scanning, settings, support and a playlist of learning videos. Screen state is held as a set of
 * flags in State; the state machine's subscription sets the connection flags, while
 * ConnectToRayAsync and LoadLearningCenterVideosAsync set and clear their own progress and error
 * flags around their work. Prepare runs before ViewCreated, which restores the remembered SSID and
 * loads the videos. ViewAppearedFirstTime starts an automatic connect only when no navigation
 * parameter was given. ConnectToRayAsync stores what it reads from the scanner in
 * RayScannerStorage. That storage's change events refresh the battery and free-space texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Definitions;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Responses.YouTube;
using Business.Interfaces.YouTube;
using DynamicData;
using DynamicData.Binding;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Polly.Registry;
using SelteDex.Definitions.Responses;
using SelteDex.Interfaces;
using Xamarin.Essentials;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.States.Contexts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MelneLin.States.Interfaces;
using Storage.Interfaces;

namespace MelneLin.ViewModels.Ray
{
    /// <summary>
    /// Takes an optional NavParameter; without one, the scanner's serial number is unknown until
    /// the connect reads it from the device.
    /// </summary>
    public class RayConnectViewModel : PageViewModel<RayConnectViewModel.NavParameter>
    {
        private readonly IReadOnlyPolicyRegistry<string> _policyRegistry;
        private readonly IPlaylistItemsService _playlistItemsService;
        private readonly IHumanizerService _humanizerService;
        private readonly ISpcModelService _spcModelService;
        private readonly ISpcMediaService _spcMediaService;
        private readonly IRayScannerRepository _rayScannerRepository;
        private readonly IPlatformNetworkService _platformNetworkService;
        private readonly IPlatformLocationService _platformLocationService;
        private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;
        private readonly IPermissionsService _permissionsService;
        private readonly IDialogService _dialogService;
        private readonly IConfiguration _configuration;
        private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;
        /// <summary>
        /// Maps the index the user picks in the action sheet from TapMenuAction to its handler; the
        /// keys follow the order in which that method adds its buttons.
        /// </summary>
        private readonly IReadOnlyDictionary<int, Func<Task>> _tapMenuDelegates;
        private readonly IPlatformDeviceInfo _platformDeviceInfo;

        /// <summary>
        /// SSID of the scanner's network, restored from the repository in ViewCreated or learned
        /// during a connect; an empty value means "not yet known" to ConnectToRayAsync.
        /// </summary>
        private string _raySsid;
        private string _scannerInteractionButtonTitle;
        private RayConnectStateType _state;

        public MvxObservableCollection<LearningCenterItem> LearningCenterItems { get; }
        /// <summary>
        /// Fills LearningCenterItems from a configured video playlist, keeping the
        /// LoadingLearningCenter flag set for the duration so the view can show progress.
        /// </summary>
        private async Task LoadLearningCenterVideosAsync()
        {
            State |= RayConnectStateType.LoadingLearningCenter;
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The named policy comes from the registry; the Polly.Context key passed below
                    // is the operation key a cache policy would use for its entry.
                    var responsePolicy = _policyRegistry.Get<Polly.IAsyncPolicy>(PolicyType.CacheTwoHours.ToString());
                    var playlistItems = await responsePolicy.ExecuteAsync((_, token) =>
                        _playlistItemsService.GetItemsAsync(_configuration.GetValue<string>("YouTubeRayVideosPlaylistId"), token),
                        new Polly.Context("PlaylistItemsServiceGetItems"), CancellationToken);
                    // Items whose privacy status is anything but "public" are dropped. AddRange
                    // appends, so a second call would add the same videos again.
                    LearningCenterItems.AddRange(playlistItems.Items.Where(x => x.Status.PrivacyStatus == "public").Select(x => new LearningCenterItem(x)));

                    await RaisePropertyChanged(() => LearningCenterItems);
                })
                .WithExceptionHandle(_ =>
                {
                    // Only the error flag is set here; the loading flag is still cleared after
                    // PerformAsync returns.
                    State |= RayConnectStateType.ErrorLoadingLearningCenter;

                    return Task.CompletedTask;
                })
                .Build());
            State &= ~RayConnectStateType.LoadingLearningCenter;
        }

        /// <summary>
        /// All dependencies come from the container; the state machine and storage are exposed
        /// publicly so the view can bind to them directly.
        /// </summary>
        public RayConnectViewModel(
            IReadOnlyPolicyRegistry<string> policyRegistry,
            IPlaylistItemsService playlistItemsService,
            IHumanizerService humanizerService,
            IRayScannerStateMachine rayScannerStateMachine,
            IRayScannerStorage rayScannerStorage,
            ISpcModelService spcModelService,
            ISpcMediaService spcMediaService,
            IRayScannerRepository rayScannerRepository,
            IPlatformNetworkService platformNetworkService,
            IPlatformLocationService platformLocationService,
            IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
            IPermissionsService permissionsService,
            IDialogService dialogService,
            IIdiomNavigationStrategy idiomNavigationStrategy,
            IConfiguration configuration,
            IMvxNavigationService navigationService,
            IPlatformDeviceInfo platformDeviceInfo,
            ILogger<RayConnectViewModel> logger)
            : base(navigationService, logger)
        {
            RayScannerStateMachine = rayScannerStateMachine;
            RayScannerStorage = rayScannerStorage;
            _platformDeviceInfo = platformDeviceInfo;
            _policyRegistry = policyRegistry;
            _playlistItemsService = playlistItemsService;
            _humanizerService = humanizerService;
            _spcModelService = spcModelService;
            _spcMediaService = spcMediaService;
            _rayScannerRepository = rayScannerRepository;
            _platformNetworkService = platformNetworkService;
            _platformLocationService = platformLocationService;
            _xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;
            _permissionsService = permissionsService;
            _dialogService = dialogService;
            _configuration = configuration;
            _idiomNavigationStrategy = idiomNavigationStrategy;

            // Copies the stored Wi-Fi password so the user can join the scanner's network by hand.
            CopyPasswordCommand = new MvxAsyncCommand(() => Clipboard.SetTextAsync(RayScannerStorage.WifiPassword));
            MenuTapCommand = new MvxAsyncCommand(TapMenuAction);
            ScannerInteractionButtonCommand = new MvxAsyncCommand(ScannerInteractionButtonAction);
            SupportTapCommand = new MvxAsyncCommand<SupportType>(SupportTapAction);
            OpenCertificateCommand = new MvxAsyncCommand(OpenCertificateAction);

            RayInfoCollection = new MvxObservableCollection<Common.SimpleInfoItem>();

            LearningCenterItems = new MvxObservableCollection<LearningCenterItem>();

            // Three subscriptions: machine state drives the connection flags, scanner details
            // refresh the battery text and close an open sheet, and free-space changes refresh its
            // text.
            Subscriptions.AddRange(new IDisposable[]
            {
                RayScannerStateMachine.WhenValueChanged(x => x.CurrentState)
                    .Subscribe(x =>
                    {
                        // Only Disconnected, Reconnecting and Connected change the screen state.
                        // Any other machine state keeps the current flags, including Connecting,
                        // which is held while a connect is in progress. The learning-centre flags
                        // don't depend on the connection, so they are kept either way.
                        var learningCenterState = State & (RayConnectStateType.LoadingLearningCenter | RayConnectStateType.ErrorLoadingLearningCenter);
                        // Example: State is NotConnected|LoadingLearningCenter and the machine
                        // reports Connected, so State becomes Connected|LoadingLearningCenter and
                        // any WifiInfoShowing flag is dropped.
                        State = x switch
                        {
                            RayScannerStateType.Disconnected or RayScannerStateType.Reconnecting => learningCenterState | RayConnectStateType.NotConnected,
                            RayScannerStateType.Connected => learningCenterState | RayConnectStateType.Connected,
                            _ => State
                        };
                    }),
                RayScannerStorage
                    .WhenValueChanged(x => x.SdkScannerDetails)
                    .Subscribe(response =>
                    {
                        // BatteryStr is computed from storage, so it has to be re-announced
                        // whenever the details object is replaced.
                        RaisePropertyChanged(nameof(BatteryStr));

                        if (response.IsBusy() || response.IsError())
                        {
                            // A busy or failed scanner closes whatever sheet is open, such as the
                            // menu from TapMenuAction.
                            _dialogService.CloseCurrentSheetAsync();
                        }
                    }),
                RayScannerStorage
                    .WhenValueChanged(x => x.SdFreeSpace)
                    .Subscribe(_ => RaisePropertyChanged(nameof(SdFreeSpaceStr))),
            });

            // Entry 0 has two meanings because TapMenuAction puts different buttons first:
            // "Preview" when connected, "Manual connection" otherwise.
            _tapMenuDelegates = new Dictionary<int, Func<Task>>
            {
                { 0, () =>
                    {
                        if (State.HasFlag(RayConnectStateType.Connected))
                        {
                            return NavigationService.Navigate<RayPreviewResultsViewModel>();
                        }

                        // When not connected, the first entry toggles the panel showing the Wi-Fi
                        // details so the user can join manually.
                        if (State.HasFlag(RayConnectStateType.WifiInfoShowing))
                        {
                            State &= ~RayConnectStateType.WifiInfoShowing;
                        }
                        else
                        {
                            State |= RayConnectStateType.WifiInfoShowing;
                        }

                        return Task.CompletedTask;
                    } },

                { 1, () => NavigationService.Navigate<RayCalibrationSettingsViewModel>() },
                { 2, () => NavigationService.Navigate<RaySoftwareSettingsViewModel>() },
                { 3, () => NavigationService.Navigate<RayTimeZoneSettingsViewModel>() },
            };
        }

        public IMvxAsyncCommand CopyPasswordCommand { get; }
        public IMvxAsyncCommand MenuTapCommand { get; }
        public IMvxAsyncCommand ScannerInteractionButtonCommand { get; }
        public IMvxAsyncCommand<SupportType> SupportTapCommand { get; }
        public IMvxAsyncCommand OpenCertificateCommand { get; }

        public IRayScannerStateMachine RayScannerStateMachine { get; }
        public IRayScannerStorage RayScannerStorage { get; }

        /// <summary>
        /// A flags value: several states, such as NotConnected with Connecting or with the
        /// learning-centre flags, can be set at once.
        /// </summary>
        public RayConnectStateType State
        {
            get => _state;
            set
            {
                // SetProperty returns false when the value is unchanged, so the follow-up work
                // below runs only on a real change.
                if (!SetProperty(ref _state, value))
                {
                    return;
                }

                SetScannerInteractionButtonTitle();

                // Entering a connecting or disconnected state closes any open sheet, because the
                // connected-only menu entries would no longer apply.
                if (_state.HasFlag(RayConnectStateType.Connecting) ||
                    _state.HasFlag(RayConnectStateType.NotConnected))
                {
                    _dialogService.CloseCurrentSheetAsync();
                }
            }
        }
        public MvxObservableCollection<Common.SimpleInfoItem> RayInfoCollection { get; }
        public RayScannerDetails ScannerDetails { get; private set; }
        public string ScannerInteractionButtonTitle
        {
            get => _scannerInteractionButtonTitle;
            set => SetProperty(ref _scannerInteractionButtonTitle, value);
        }
        /// <summary>
        /// Both strings are computed on every read; the storage subscriptions in the constructor
        /// raise their change notifications.
        /// </summary>
        public string SdFreeSpaceStr => RayScannerStorage.GetFreeMemoryString(TextProvider);
        public string BatteryStr => RayScannerStorage.SdkScannerDetails?.BatteryInfo?.GetPowerString(TextProvider);

        /// <summary>
        /// Used when the screen opens without a scanner item: every ScannerDetails field stays null
        /// and ViewAppearedFirstTime then connects automatically.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            PrepareCommon();
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);

            PrepareCommon();

            // With a scanner item, the info list is filled up front; ConnectToRayAsync replaces it
            // only when the serial number had to be read from the device.
            var info = _humanizerService.GatherScannerInfo(parameter.ScannerItem);
            RayInfoCollection.AddRange(info);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // Looks up the saved record for this serial number so a later connect can target the
            // known SSID directly instead of matching name patterns.
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(() =>
                {
                    var scannerEntity = _rayScannerRepository.GetBySerialNumber(ScannerDetails.SerialNumber)?.FirstOrDefault();

                    if (scannerEntity == null)
                    {
                        return Task.CompletedTask;
                    }

                    _raySsid = scannerEntity.WifiSsid;

                    return Task.CompletedTask;
                })
                .Build());

            // Started without awaiting; the learning-centre flags report its progress and failure.
            LoadLearningCenterVideosAsync();
        }

        public override void ViewAppearedFirstTime()
        {
            base.ViewAppearedFirstTime();

            // A screen opened for a known scanner waits for the user to press the connect button
            // instead of connecting on its own.
            if (NavigationParameter != null)
            {
                return;
            }

            ConnectToRayAsync();
        }

        /// <summary>
        /// Leaving the screen resets the state machine to disconnected and, if connected, leaves
        /// the scanner's Wi-Fi in the background.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            // The disconnect transition is skipped while the machine is still in its default
            // state.
            if (RayScannerStateMachine.CurrentState != default)
            {
                RayScannerStateMachine.TransitToAsync(new RayScannerDisconnectedStateContext(), CancellationToken.None);
            }

            if (!State.HasFlag(RayConnectStateType.Connected))
            {
                return;
            }

            _ = Task.Run(() => PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var currentWifiSsid = await _platformNetworkService.GetCurrentWifiSsidAsync(CancellationToken.None);

                    // The phone is taken off Wi-Fi only if it is still on the scanner's network,
                    // so a network the user has since switched to is left alone.
                    if (currentWifiSsid != _raySsid)
                    {
                        return;
                    }

                    _platformNetworkService.DisconnectFromCurrentWifi();
                })
                .Build()));
        }

        /// <summary>
        /// Shared by both Prepare overloads; it builds ScannerDetails from the navigation
        /// parameter, or all nulls when there is none.
        /// </summary>
        private void PrepareCommon()
        {
            ScannerDetails = new RayScannerDetails
            {
                SerialNumber = NavigationParameter?.ScannerItem.SerialNumber,
                PurchasedAt = NavigationParameter?.ScannerItem.PurchasedAt,
                ActivatedAt = NavigationParameter?.ScannerItem.ActivatedAt,
                GuaranteeTill = NavigationParameter?.ScannerItem.GuaranteeTill,
                LastRentedAt = NavigationParameter?.ScannerItem.LastRentedAt
            };

            // Writes the field directly, so the State setter is skipped: no change notification
            // and no sheet closing. The button title therefore has to be set by hand on the next
            // line.
            _state = RayConnectStateType.NotConnected;
            SetScannerInteractionButtonTitle();
        }

        /// <summary>
        /// One button with three outcomes: connect when not connected, otherwise check the SD card
        /// and a busy scanner before opening the scan screen.
        /// </summary>
        private async Task ScannerInteractionButtonAction()
        {
            if (State.HasFlag(RayConnectStateType.NotConnected))
            {
                await ConnectToRayAsync();

                return;
            }

            // The SD check comes before the busy check, so a scanner with no usable card never
            // reaches the busy screen.
            if (RayScannerStorage.IsSdAvailable == false)
            {
                await NavigationService.Navigate<Common.InfoDialogViewModel, Common.InfoDialogViewModel.NavParameter>(
                    new(
                        false,
                        TextProvider.GetText("RayError.NoSdDialog.Title"),
                        TextProvider.GetText("RayError.NoSdDialog.Message"),
                        TextProvider.GetText("Common.Dialog.GotIt")));

                return;
            }

            if (RayScannerStorage.SdkScannerDetails?.IsBusy() == true)
            {
                var scannerBusyWorkResult = await NavigationService.Navigate<RayScannerBusyViewModel, RayScannerBusyViewModel.ReturnParameter>();

                // Scanning goes on only when the busy screen returns a result with IsConnect true;
                // a null result also stops here.
                if (scannerBusyWorkResult?.IsConnect != true)
                {
                    return;
                }
            }

            await NavigationService.Navigate<RayScanViewModel>();
        }

        /// <summary>
        /// Connects in order: permissions, location and Wi-Fi checks, joining the network, the
        /// local-network permission, reading the scanner, saving it and moving the state machine to
        /// connected. Each early return or exception skips all later steps, and Connecting is
        /// cleared at the end in every case.
        /// </summary>
        private async Task ConnectToRayAsync()
        {
            State |= RayConnectStateType.Connecting;
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The || short-circuits, so location permission is asked for only after
                    // network-state permission was granted.
                    if (await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.NetworkState>() != PermissionStatus.Granted
                        || await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                    {
                        ViewInteractionLocal.Raise(new BaseInteractionResult(false)
                        {
                            ErrorMessage = TextProvider.GetText("Permissions.Location.NotGranted")
                        });

                        return;
                    }

                    // Only Android requires location services to be on; the user is sent to
                    // settings, with the dialog passed in as a callback, and this connect attempt
                    // ends either way.
                    if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.Android && !_platformLocationService.IsGpsEnabled())
                    {
                        await _platformLocationService.OpenGpsSettingsAsync(
                            async () => await _dialogService.ShowDialogAsync(new(
                                TextProvider.GetText("ScannerWiFiConnect.LocationTurnedOff.Dialog.Title"),
                                TextProvider.GetText("ScannerWiFiConnect.LocationTurnedOff.Dialog.Message"),
                                TextProvider.GetText("Common.OpenSettingsButton"),
                                TextProvider.GetText("Common.Cancel"))));

                        return;
                    }

                    if (!_platformNetworkService.IsWifiEnabled())
                    {
                        await _dialogService.ShowDialogAsync(new(
                            TextProvider.GetText("ScannerWiFiConnect.WifiTurnedOffDialog.Title"),
                            TextProvider.GetText("ScannerWiFiConnect.Ray.WifiTurnedOffDialog.Message"),
                            TextProvider.GetText("Common.Dialog.PositiveButton")));

                        return;
                    }

                    var currentSsid = await _platformNetworkService.GetCurrentWifiSsidAsync(CancellationToken);

                    // SSID prefixes treated as a scanner network when no SSID is remembered.
                    var patterns = new List<string> { "SCANNER", "RY", "RY1" };

                    if (!string.IsNullOrEmpty(ScannerDetails.SerialNumber))
                    {
                        // Example: serial "ab.12" adds the patterns "AB12" and "ab12", so either
                        // case of the SSID prefix matches.
                        var serialNumberWithoutDots = ScannerDetails.SerialNumber.Replace(".", string.Empty);
                        patterns.Add(serialNumberWithoutDots.ToUpperInvariant());
                        patterns.Add(serialNumberWithoutDots.ToLowerInvariant());
                    }

                    // The extra pattern is added in every environment other than Production.
                    if (_configuration.GetValue<EnvironmentType>("Environment") != EnvironmentType.Production)
                    {
                        patterns.Add("AndroidWifi");
                    }

                    // An unknown target is adopted from the current network when its name starts
                    // with any pattern; a null current SSID matches nothing.
                    if (string.IsNullOrEmpty(_raySsid) && patterns.Any(pattern => currentSsid?.StartsWith(pattern) ?? false))
                    {
                        _raySsid = currentSsid;
                    }

                    // A known SSID that differs from the current one is joined by name with the
                    // stored password. When the two are equal, no join is needed.
                    if (!string.IsNullOrEmpty(_raySsid) && currentSsid != _raySsid)
                    {
                        var isConnected = await _platformNetworkService.ConnectToWifiAsync(_raySsid,
                            RayScannerStorage.WifiPassword,
                            CancellationToken);

                        if (!isConnected)
                        {
                            // Thrown before the try block below, so it reaches the
                            // NetworkException handler rather than being wrapped as a scanner
                            // request error.
                            throw new NetworkException(NetworkExceptionType.WifiConnectionIssues);
                        }
                    }

                    // Still no target: the network service is given the whole pattern list, and
                    // the SSID it actually joined is read back afterwards.
                    if (string.IsNullOrEmpty(_raySsid))
                    {
                        var isConnected = await _platformNetworkService.ConnectToWifiAsync(patterns,
                            RayScannerStorage.WifiPassword,
                            CancellationToken);

                        if (!isConnected)
                        {
                            throw new NetworkException(NetworkExceptionType.WifiConnectionIssues);
                        }

                        if (string.IsNullOrEmpty(_raySsid))
                        {
                            _raySsid = await _platformNetworkService.GetCurrentWifiSsidAsync(CancellationToken);
                        }
                    }

                    if (!await _permissionsService.CheckAndRequestLocalNetworkPermissionIfNeededAsync())
                    {
                        // Also thrown outside the try, so its text is shown as is by the
                        // HumanReadableException handler.
                        throw new HumanReadableException(TextProvider.GetText("Permissions.LocalNetworkDevices.NotGranted"));
                    }

                    // Every failure while talking to the scanner is wrapped, so the user sees a
                    // single "request to scanner" error.
                    try
                    {
                        if (string.IsNullOrEmpty(ScannerDetails.SerialNumber))
                        {
                            // With no serial number from navigation, it is read from the device
                            // and the info list is rebuilt from it.
                            ScannerDetails.SerialNumber = (await _spcModelService.GetScannerId(CancellationToken)).ToString();

                            // A fresh response object is used when the screen opened without a
                            // scanner item.
                            var scannerItem = NavigationParameter?.ScannerItem ?? new ScannerItemResponse();
                            scannerItem.SerialNumber = ScannerDetails.SerialNumber;
                            var info = _humanizerService.GatherScannerInfo(scannerItem);

                            RayInfoCollection.ReplaceWith(info);
                            await RaisePropertyChanged(() => RayInfoCollection);
                        }

                        // Serial number and details go to storage before the SD checks; setting
                        // SdkScannerDetails fires the battery-text subscription.
                        RayScannerStorage.SerialNumber = ScannerDetails.SerialNumber;
                        RayScannerStorage.SdkScannerDetails = await _spcModelService.GetStateDetailsAsync(0, string.Empty, CancellationToken);
                        // The && short-circuits: readiness is asked for only when media is
                        // present. Free space is read only when both hold, otherwise SdFreeSpace
                        // keeps its previous value.
                        RayScannerStorage.IsSdAvailable = await _spcMediaService.IsMediaPresentAsync(CancellationToken) &&
                                                          await _spcMediaService.IsMediaReadyAsync(CancellationToken);

                        if (RayScannerStorage.IsSdAvailable)
                        {
                            RayScannerStorage.SdFreeSpace = await _spcMediaService.GetFreeSpaceAsync(CancellationToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Business.Definitions.Exceptions.BusinessException(Business.Definitions.Types.BusinessExceptionType.RequestToScannerError, ex);
                    }

                    // Saving links the serial number to the SSID so ViewCreated can restore
                    // _raySsid on a later visit.
                    SaveRayScanner();

                    // Moving to connected makes the constructor's subscription set the Connected
                    // flag on State.
                    await RayScannerStateMachine.TransitToAsync(
                        new RayScannerConnectedStateContext(_raySsid, ScannerDetails.SerialNumber),
                        CancellationToken);
                })
                .WithExceptionHandle<NetworkException>(ex =>
                {
                    // Any Wi-Fi failure opens the Wi-Fi details panel so the user can join by
                    // hand, alongside the dialog.
                    State |= RayConnectStateType.WifiInfoShowing;

                    // iOS always gets the "SSID not found" wording, as do the not-found and
                    // scan-timeout errors on other platforms; every other network error gets the
                    // generic message.
                    if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS
                            || ex.Type is NetworkExceptionType.WifiSsidNotFound or NetworkExceptionType.WifiScanTimeout)
                    {
                        return NavigationService.Navigate<Common.InfoDialogViewModel, Common.InfoDialogViewModel.NavParameter>(
                            new(
                                false,
                                TextProvider.GetText("RayConnect.BottomSheetInfo.Unsuccessful.Title"),
                                TextProvider.GetText("RayConnect.BottomSheetInfo.WifiSsidNotFound.Title"),
                                TextProvider.GetText("ScannerWiFiConnect.BottomSheetInfo.ManualConnection.Button")));
                    }

                    return NavigationService.Navigate<Common.InfoDialogViewModel, Common.InfoDialogViewModel.NavParameter>(
                        new(
                            false,
                            TextProvider.GetText("RayConnect.BottomSheetInfo.Unsuccessful.Title"),
                            TextProvider.GetText("RayConnect.BottomSheetInfo.Unsuccessful.Message"),
                            TextProvider.GetText("ScannerWiFiConnect.BottomSheetInfo.ManualConnection.Button")));
                })
                .WithExceptionHandle<Business.Definitions.Exceptions.BusinessException>(_ =>
                {
                    return NavigationService.Navigate<Common.InfoDialogViewModel, Common.InfoDialogViewModel.NavParameter>(
                        new(
                            false,
                            TextProvider.GetText("RayConnect.BottomSheetInfo.RequestToScannerError.Title"),
                            TextProvider.GetText("RayConnect.BottomSheetInfo.RequestToScannerError.Message"),
                            TextProvider.GetText("Common.Dialog.GotIt")));
                })
                .WithExceptionHandle<HumanReadableException>(ex =>
                {
                    return NavigationService.Navigate<Common.InfoDialogViewModel, Common.InfoDialogViewModel.NavParameter>(
                        new(
                            InfoDialogType.Error,
                            TextProvider.GetText("RayConnect.BottomSheetInfo.Unsuccessful.Title"),
                            ex.HumanReadableMessage,
                            TextProvider.GetText("Common.Dialog.GotIt")));
                })
                .WithExceptionHandle(ex =>
                {
                    // Cancellation ends the attempt without a dialog; every other unexpected error
                    // shows the generic unknown-error text.
                    if (ex is TaskCanceledException)
                    {
                        return Task.CompletedTask;
                    }

                    return NavigationService.Navigate<Common.InfoDialogViewModel, Common.InfoDialogViewModel.NavParameter>(
                        new(
                            false,
                            TextProvider.GetText("RayConnect.BottomSheetInfo.Unsuccessful.Title"),
                            TextProvider.GetText("ViewModel.Exception.UnknownError"),
                            TextProvider.GetText("Common.Dialog.GotIt")));
                })
                .Build());
            // Runs after PerformAsync returns, whether or not the action succeeded.
            State &= ~RayConnectStateType.Connecting;
        }

        /// <summary>
        /// Builds the action sheet from the current state and runs the handler mapped to the chosen
        /// index; an index with no entry in _tapMenuDelegates does nothing.
        /// </summary>
        private async Task TapMenuAction()
        {
            IList<string> buttons = new List<string>();
            if (State.HasFlag(RayConnectStateType.Connected))
            {
                // While connected and the scanner reports busy, no menu is shown at all.
                if (RayScannerStorage.SdkScannerDetails.IsBusy())
                {
                    return;
                }

                // The order here must match indices 0 to 3 of _tapMenuDelegates.
                buttons.AddRange(new[]
                {
                    TextProvider.GetText("RayConnect.Menu.Preview"),
                    TextProvider.GetText("RayConnect.Menu.Calibration"),
                    TextProvider.GetText("RayConnect.Menu.Software"),
                    TextProvider.GetText("RayConnect.Menu.TimeZone")
                });
            }
            else
            {
                // A single button, index 0, whose handler toggles the Wi-Fi info panel while not
                // connected.
                buttons.Add(TextProvider.GetText("ScannerWiFiConnect.Menu.ManualConnection"));
            }

            var selectedButtonIndex = await _dialogService.ShowSheetAsync(
                new SheetConfig(buttons, TextProvider.GetText("Common.Cancel")));

            if (_tapMenuDelegates.TryGetValue(selectedButtonIndex, out var @delegate))
            {
                await @delegate();
            }
        }

        /// <summary>
        /// Help opens either a new-ticket screen or the ticket list; Idea opens feedback; any other
        /// value does nothing.
        /// </summary>
        private async Task SupportTapAction(SupportType type)
        {
            switch (type)
            {
                case SupportType.Help:
                    // The direct ticket screen is used only when the checked user on UserContext
                    // is null and the device is a phone; otherwise the idiom strategy picks how to
                    // show the ticket list.
                    if (UserContext.ZendeskUser == null && _platformDeviceInfo.IsPhone())
                    {
                        var navParameter = new Support.TicketViewModel.NavParameter();
                        // The scanner's company email, when present, is added as a CC on the
                        // ticket.
                        if (!string.IsNullOrEmpty(NavigationParameter?.ScannerItem.CompanyEmail))
                        {
                            navParameter.EmailCcs.Add(NavigationParameter.ScannerItem.CompanyEmail);
                        }
                        await NavigationService.Navigate<Support.TicketViewModel, Support.TicketViewModel.NavParameter>(navParameter);
                        break;
                    }
                    else
                    {
                        var navParameter = new Support.BaseSupportTicketsViewModel.NavParameter();
                        if (!string.IsNullOrEmpty(NavigationParameter?.ScannerItem.CompanyEmail))
                        {
                            navParameter.EmailCcs.Add(NavigationParameter.ScannerItem.CompanyEmail);
                        }
                        await _idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.SupportTickets, navParameter);
                        break;
                    }

                case SupportType.Idea:
                    await NavigationService.Navigate<Support.FeedbackViewModel>();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the scanner item's certificate link in the browser; a failure shows the
        /// certificate-specific message through the interaction.
        /// </summary>
        private Task OpenCertificateAction() => PerformAsync(new ViewModelHandledAction.Builder()
            .SetAction(() => Browser.OpenAsync(NavigationParameter.ScannerItem.CertificateLink))
            .SetIsWithInteraction(true)
            .SetCommonErrorMessage(TextProvider.GetText("ScannerInfo.CertificateOpenError"))
            .Build());

        /// <summary>
        /// The title is "Connect" whenever NotConnected is set, including while Connecting is set
        /// alongside it, and "Scan" otherwise.
        /// </summary>
        private void SetScannerInteractionButtonTitle() => ScannerInteractionButtonTitle = State.HasFlag(RayConnectStateType.NotConnected)
                ? TextProvider.GetText("RayConnect.BottomSheet.Connect")
                : TextProvider.GetText("RayConnect.BottomSheet.Scan");

        /// <summary>
        /// Upserts the record for the current serial number: inserts a new one, or updates the
        /// first match with the latest SSID.
        /// </summary>
        private void SaveRayScanner()
        {
            var scanner = _rayScannerRepository.GetBySerialNumber(ScannerDetails.SerialNumber)?.FirstOrDefault();

            if (scanner == null)
            {
                _rayScannerRepository.Insert(new()
                {
                    SerialNumber = ScannerDetails.SerialNumber,
                    WifiSsid = _raySsid,
                });

                return;
            }

            scanner.SerialNumber = ScannerDetails.SerialNumber;
            scanner.WifiSsid = _raySsid;

            _rayScannerRepository.Update(scanner);
        }

        #region Nested type

        /// <summary>
        /// Carries the scanner item chosen on the previous screen; its fields fill ScannerDetails
        /// and the info list.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(ScannerItemResponse scannerItem)
            {
                ScannerItem = scannerItem;
            }

            public ScannerItemResponse ScannerItem { get; }
        }

        #endregion
    }
}
