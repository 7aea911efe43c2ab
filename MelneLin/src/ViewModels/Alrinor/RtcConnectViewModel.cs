/*
 * Runs the screen that connects the app to an RTC scanner over Wi-Fi and then hands off to the
 * project and scan screens. The navigation parameter supplies a serial number. ViewCreated loads
 * the saved Wi-Fi settings for that serial from the scanner repository and may start ConnectAsync
 * by itself. ConnectAsync checks permissions, joins the scanner network in Auto mode, starts the
 * facade under the registry's retry policies, saves the scanner, and can restore a scan that was
 * running. All connect steps share one cancellation source, which CancelConnect tears down.
 * Connection-lost and memory-detached events open dialogs, and closing those dialogs pops back to
 * this screen.
 */
using AutoMapper;
using DynamicData;
using DynamicData.Binding;
using FluentValidation;
using SolbeRio.Definitions.Exceptions;
using SolbeRio.Definitions.Responses;
using SolbeRio.Definitions.Types;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using Polly;
using Polly.Registry;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.EventArguments;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.MvxPresentationHints;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Common;
using MelneLin.ViewModels.Support;
using Storage.Definitions.Entities;
using Storage.Interfaces;
using Xamarin.Essentials;
using Task = System.Threading.Tasks.Task;

namespace MelneLin.ViewModels.Alrinor {
	/// <summary>
	/// Screen state lives in the State flags plus the form fields, and the validator reads the form
	/// fields from this instance to set IsValidForm.
	/// </summary>
	public class RtcConnectViewModel : PageViewModel<RtcConnectViewModel.NavParameter> {
		public class NavParameter {
			/// <summary>
			/// Builds the display serial by adding the fixed prefix to the digits, so "1234567" is
			/// shown as "RY.20.01234567".
			/// </summary>
			public NavParameter(string rawSerialNumber) {
				RawSerialNumber = rawSerialNumber;
				UiSerialNumber = MY_BRINOTRO_RTC_SERIAL_NUMBER_PREFIX + rawSerialNumber;
			}

			public NavParameter(Business.Definitions.Responses.MyBrinotro.ScannerItemResponse scannerItem) {
				ScannerItem = scannerItem;
				UiSerialNumber = scannerItem.SerialNumber;
				// Group 1 is the seven-digit capture, so "RY.20.01234567" yields "1234567". Any
				// other value, or a null serial, leaves RawSerialNumber empty, and ViewCreated
				// then skips loading saved settings.
				RawSerialNumber = Regex.Match(scannerItem.SerialNumber ?? string.Empty, "^RY.20.0(?<raw_serial_number>(\\d{7}))$").Groups[1].Value;
			}

			public string RawSerialNumber { get; }
			public string UiSerialNumber { get; }

			public Business.Definitions.Responses.MyBrinotro.ScannerItemResponse ScannerItem { get; }
		}

		public AlrinorFacadeSubscriber AlrinorFacadeSubscriber { get; }

		public IMvxAsyncCommand ScannerInteractionButtonCommand { get; }
		public IMvxAsyncCommand<SupportType> SupportTapCommand { get; }

		/// <summary>
		/// A flags value: ConnectAsync adds and removes Connecting on top of NotConnected or
		/// Connected, so callers test it with HasFlag rather than equality.
		/// </summary>
		public AlrinorRtcConnectState State {
			get => _state;
			private set => SetProperty(ref _state, value);
		}

		/// <summary>
		/// Each real change reruns the validator, because the rules for the SSID and password can
		/// depend on the mode.
		/// </summary>
		public RtcWifiConnectMode WifiConnectMode {
			get => _wifiConnectMode;
			set {
				if (!SetProperty(ref _wifiConnectMode, value)) return;
				ValidateForm();
			}
		}

		public const string WIFI_SSID_PREFIX = "BrinotroRay-";
		public const int WIFI_SSID_LENGTH = 16;
		/// <summary>
		/// Matches the prefix followed by zero to seven digits, so both partly typed names and
		/// complete names pass.
		/// </summary>
		public const string WIFI_SSID_MASK_REGEX = @"^BrinotroRay-\d{0,7}$";
		/// <summary>
		/// Used after connecting to read the serial digits from the joined network name.
		/// </summary>
		public const string WIFI_SSID_REGEX = @"^BrinotroRay-(?<raw_serial_number>(\d{7}))$";
		/// <summary>
		/// Prefixed to the seven SSID digits to form the serial shown on screen.
		/// </summary>
		public const string MY_BRINOTRO_RTC_SERIAL_NUMBER_PREFIX = "RY.20.0";

		public string ScannerInteractionButtonTitle {
			get => _scannerInteractionButtonTitle;
			set => SetProperty(ref _scannerInteractionButtonTitle, value);
		}

		public string SerialNumber {
			get => _serialNumber;
			set => SetProperty(ref _serialNumber, value);
		}

		/// <summary>
		/// Changes rerun the validator. ConnectAsync also writes a trimmed copy back through this
		/// setter so the form is checked again.
		/// </summary>
		public string WifiSsid {
			get => _wifiSsid;
			set {
				if (!SetProperty(ref _wifiSsid, value)) return;
				ValidateForm();
			}
		}

		public string WifiPassword {
			get => _wifiPassword;
			set {
				if (!SetProperty(ref _wifiPassword, value)) return;
				ValidateForm();
			}
		}

		/// <summary>
		/// ConnectAsync does nothing while this is false, including the automatic connect started
		/// from ViewCreated.
		/// </summary>
		public bool IsValidForm {
			get => _isValidForm;
			private set => SetProperty(ref _isValidForm, value);
		}

		private readonly IReadOnlyPolicyRegistry<string> _policyRegistry;

		private readonly IAlrinorRtcFacade _alrinorRtcFacade;

		private readonly IPermissionsService _permissionsService;
		private readonly ITimeSpanService _timeSpanService;

		private readonly IProjectsService _projectsService;
		private readonly IScanService _scanService;
		private readonly IScansService _scansService;

		private readonly INavigationServiceHelper _navigationServiceHelper;
		private readonly IMvxLifetime _mvxLifetime;

		private readonly IRtcActiveScanProvider _rtcActiveScanProvider;
		private readonly IViewModelLifecycleObserver _viewModelLifecycleObserver;

		private readonly IMvxViewModelLoader _viewModelLoader;

		private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;
		private readonly IPlatformNetworkService _platformNetworkService;
		private readonly IPlatformLocationService _platformLocationService;

		private readonly IAlrinorRtcScannerRepository _rtcScannerRepository;

		private readonly IMapper _mapper;
		private readonly IValidator<RtcConnectViewModel> _validator;
		private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;
		private readonly IPlatformDeviceInfo _platformDeviceInfo;

		private AlrinorRtcConnectState _state;
		private string _scannerInteractionButtonTitle;

		/// <summary>
		/// Null means no connect attempt is running. The exception handlers treat a null or
		/// canceled source as a cancellation that needs no dialog.
		/// </summary>
		private CancellationTokenSource _connectCancellationTokenSource;

		private RtcWifiConnectMode _wifiConnectMode;
		/// <summary>
		/// The SSID field starts as the bare prefix, which is also the fallback when a saved
		/// scanner has no SSID.
		/// </summary>
		private string _wifiSsid = WIFI_SSID_PREFIX;
		private string _wifiPassword;

		private bool _isValidForm;

		private string _serialNumber;

		/// <summary>
		/// Holds the no-memory dialog instance so its destroy event can be matched by reference.
		/// The subscription field also blocks a second dialog while the first is still open.
		/// </summary>
		private IMvxViewModel _noMemoryViewModel;
		private IDisposable _noMemoryViewModelOnDestroySubscription;

		public RtcConnectViewModel(
			AlrinorFacadeSubscriber alrinorFacadeSubscriber,
			IReadOnlyPolicyRegistry<string> policyRegistry,
			IAlrinorRtcFacade alrinorRtcFacade,
			IPermissionsService permissionsService,
			ITimeSpanService timeSpanService,
			IProjectsService projectsService,
			IScanService scanService,
			IScansService scansService,
			IMvxNavigationService navigationService,
			INavigationServiceHelper navigationServiceHelper,
			IMvxLifetime mvxLifetime,
			IViewModelLifecycleObserver viewModelLifecycleObserver,
			IRtcActiveScanProvider rtcActiveScanProvider,
			IMvxViewModelLoader viewModelLoader,
			IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
			IPlatformNetworkService platformNetworkService,
			IPlatformLocationService platformLocationService,
			IAlrinorRtcScannerRepository rtcScannerRepository,
			IIdiomNavigationStrategy idiomNavigationStrategy,
			IMapper mapper,
			IValidator<RtcConnectViewModel> validator,
			IPlatformDeviceInfo platformDeviceInfo,
			ILogger<RtcConnectViewModel> logger) : base(navigationService, logger) {
			AlrinorFacadeSubscriber = alrinorFacadeSubscriber;

			_platformDeviceInfo = platformDeviceInfo;

			_policyRegistry = policyRegistry;

			_rtcActiveScanProvider = rtcActiveScanProvider;
			_rtcScannerRepository = rtcScannerRepository;

			_timeSpanService = timeSpanService;

			_navigationServiceHelper = navigationServiceHelper;

			_alrinorRtcFacade = alrinorRtcFacade;

			_projectsService = projectsService;
			_scanService = scanService;
			_scansService = scansService;

			_permissionsService = permissionsService;

			_mvxLifetime = mvxLifetime;

			_viewModelLifecycleObserver = viewModelLifecycleObserver;

			_viewModelLoader = viewModelLoader;

			_platformNetworkService = platformNetworkService;
			_platformLocationService = platformLocationService;
			_xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;

			_mapper = mapper;

			_validator = validator;

			_idiomNavigationStrategy = idiomNavigationStrategy;

			ScannerInteractionButtonCommand = new MvxAsyncCommand(ScannerInteractionButtonAction);
			SupportTapCommand = new MvxAsyncCommand<SupportType>(SupportTapAction);

			// Set through the field so no property change is raised during construction.
			_state = AlrinorRtcConnectState.NotConnected;

			// When the facade reports a lost connection, the screen drops back to NotConnected,
			// shows an info dialog, and returns to this screen once the dialog goes away.
			Subscriptions.Add(
				Observable.FromEventPattern<EventHandler, EventArgs>(h => alrinorRtcFacade.ConnectionLost += h,
						h => alrinorRtcFacade.ConnectionLost -= h)
					.Subscribe(_ => {
						State = AlrinorRtcConnectState.NotConnected;
						SetScannerInteractionButtonTitle();

						// Declared first and assigned afterwards so the handler can dispose its
						// own subscription after it fires once.
						IDisposable viewModelOnDestroySubscription = null;

						viewModelOnDestroySubscription = Observable.FromEventPattern<EventHandler<ViewModelDestroyedEventArgs>, ViewModelDestroyedEventArgs>(h => viewModelLifecycleObserver.OnDestroy += h, h => viewModelLifecycleObserver.OnDestroy -= h)
							.Subscribe(x => {
								// Any InfoDialogViewModel being destroyed ends the wait, not only
								// the instance opened below.
								if (x.EventArgs.ViewModel is not InfoDialogViewModel) {
									return;
								}

								viewModelOnDestroySubscription?.Dispose();
								// Pops everything above this screen so the user lands back on the
								// connect form.
								NavigationService.ChangePresentation(new MvxPopPresentationHint(typeof(RtcConnectViewModel), true));
							});

						// Navigation happens after the destroy subscription exists, so the
						// dialog's closing is not missed.
						NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(false, TextProvider.GetText("RtcConnect.LostConnection.Title"),
							TextProvider.GetText("RtcConnect.LostConnection.Message"), TextProvider.GetText("RtcConnect.LostConnection.Button")));
					}));

			// Only iOS listens for app lifetime changes. ViewDestroy unsubscribes under the same
			// platform check.
			if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS) {
				_mvxLifetime.LifetimeChanged += OnLifetimeChanged;
			}
		}

		public override void ViewCreated() {
			base.ViewCreated();

			// Shown even when the raw serial could not be parsed.
			SerialNumber = NavigationParameter?.UiSerialNumber;

			// With no raw serial there is nothing to look up, so the form keeps its defaults.
			if (string.IsNullOrEmpty(NavigationParameter?.RawSerialNumber)) return;

			Task.Run(() => PerformAsync(new ViewModelHandledAction.Builder()
				.SetAction(() => {
					// The repository may return several rows or null, and only the first match is
					// used.
					var scanner = _rtcScannerRepository.GetBySerialNumber(NavigationParameter.RawSerialNumber)?.FirstOrDefault();
					if (scanner == null) {
						return Task.CompletedTask;
					}

					// Setting the mode first lets the validator see the right mode when the SSID
					// and password arrive.
					WifiConnectMode = scanner.IsAutoConnect ? RtcWifiConnectMode.Auto : RtcWifiConnectMode.Manual;
					var ssid = scanner.WifiSsid ?? WIFI_SSID_PREFIX;
					var password = scanner.WifiPassword;

					WifiSsid = ssid;
					WifiPassword = password;
					// The setters validate only when a value changes, so this explicit call covers
					// saved values that equal the current ones.
					ValidateForm();

					if (_wifiConnectMode != RtcWifiConnectMode.Auto) {
						return Task.CompletedTask;
					}

					// In Auto mode the connect starts on the main thread without being awaited.
					// ConnectAsync handles its own errors through PerformAsync.
					return InvokeOnMainThreadAsync(() => {
						// ReSharper disable once UnusedVariable
						var _ = ConnectAsync();
					});
				})
				.Build()));
		}

		public override void Prepare() {
			base.Prepare();

			// Sets the button text for the initial NotConnected state before the view binds.
			SetScannerInteractionButtonTitle();

			// Shows a no-memory dialog when memory goes from attached to detached while connected
			// and another screen is on top. DistinctUntilChanged reacts only to transitions, and a
			// null status never matches false.
			Subscriptions.AddRange(new[] {
				AlrinorFacadeSubscriber.WhenValueChanged(x => x.MemoryStatus)
					.Select(x => x?.IsAttached)
					.DistinctUntilChanged()
					.Where(x =>
						x == false &&
						State.HasFlag(AlrinorRtcConnectState.Connected) &&
						_navigationServiceHelper.GetTopViewModel() is not RtcConnectViewModel &&
						_noMemoryViewModelOnDestroySubscription == null
					)
					.Subscribe(_ => {
						// The dialog is loaded rather than navigated by type so this exact
						// instance can be compared on destroy and closed on teardown.
						_noMemoryViewModel = _viewModelLoader.LoadViewModel(new MvxViewModelRequest<InfoDialogViewModel>(), new InfoDialogViewModel.NavParameter(InfoDialogType.Error,
							TextProvider.GetText("RtcNoMemory.Dialog.Title"), TextProvider.GetText("RtcNoMemory.Dialog.Message"),
							TextProvider.GetText("Common.Dialog.GotIt")), null);

						// When this dialog is destroyed, the subscription and the instance are
						// cleared, which allows a later dialog, and the stack is popped back to
						// this screen.
						_noMemoryViewModelOnDestroySubscription = Observable.FromEventPattern<EventHandler<ViewModelDestroyedEventArgs>, ViewModelDestroyedEventArgs>(h => _viewModelLifecycleObserver.OnDestroy += h, h => _viewModelLifecycleObserver.OnDestroy -= h)
							.Subscribe(x => {
								if (x.EventArgs.ViewModel != _noMemoryViewModel) {
									return;
								}

								_noMemoryViewModelOnDestroySubscription?.Dispose();
								_noMemoryViewModelOnDestroySubscription = null;

								_noMemoryViewModel = null;
								NavigationService.ChangePresentation(new MvxPopPresentationHint(typeof(RtcConnectViewModel), true));
							});

						// Navigation comes last so the destroy subscription is already listening.
						NavigationService.Navigate(_noMemoryViewModel);
					}),

				Disposable.Create(() => {
					// When Subscriptions is disposed, any pending dialog subscription is dropped
					// and a dialog that is still open is closed.
					_noMemoryViewModelOnDestroySubscription?.Dispose();
					_noMemoryViewModelOnDestroySubscription = null;

					if (_noMemoryViewModel == null) {
						return;
					}

					NavigationService.Close(_noMemoryViewModel);
					_noMemoryViewModel = null;
				})
			});
		}

		public override void ViewDestroy(bool viewFinishing = true) {
			base.ViewDestroy(viewFinishing);

			if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS) {
				_mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
			}

			Task.Run(() => PerformAsync(new ViewModelHandledAction.Builder()
				.SetAction(async () => {
					// Cancels any attempt still running before the facade is cleared.
					CancelConnect();

					await _alrinorRtcFacade.ClearAsync();

					// Leaves the scanner network only if this screen joined it in Auto mode and
					// the phone is still on that SSID, so a network the user picked is kept.
					if (State.HasFlag(AlrinorRtcConnectState.Connected) && _wifiConnectMode == RtcWifiConnectMode.Auto) {
						var current = await _platformNetworkService.GetCurrentWifiSsidAsync(CancellationToken.None);

						if (current == _wifiSsid) {
							_platformNetworkService.DisconnectFromCurrentWifi();
						}
					}
				})
				.Build()));
		}

		/// <summary>
		/// NotConnected stays set while Connecting is added, so a tap during an attempt starts
		/// another ConnectAsync, which cancels the previous one. Once Connected, the button opens
		/// the projects screen.
		/// </summary>
		private Task ScannerInteractionButtonAction() {
			return State.HasFlag(AlrinorRtcConnectState.NotConnected) switch {
				true => ConnectAsync(),
				false => NavigationService.Navigate<RtcProjectsViewModel>()
			};
		}

		private async Task SupportTapAction(SupportType type) {
			switch (type) {
				case SupportType.Help: {
					// Phones without a support user go straight to the ticket form, and everything
					// else uses the idiom strategy's ticket list. Other SupportType values do
					// nothing.
					if (UserContext.ZendeskUser == null && _platformDeviceInfo.IsPhone()) {
						await NavigationService.Navigate<TicketViewModel, TicketViewModel.NavParameter>(new TicketViewModel.NavParameter());
					}
					else {
						await _idiomNavigationStrategy.NavigateAsync(
							IdiomNavigationStrategyType.SupportTickets,
							new BaseSupportTicketsViewModel.NavParameter());
					}

					break;
				}

				case SupportType.Idea: {
					await NavigationService.Navigate<FeedbackViewModel>();
					break;
				}
			}
		}

		/// <summary>
		/// Can be called repeatedly. The null afterwards is what the exception handlers read as
		/// already canceled.
		/// </summary>
		private void CancelConnect() {
			_connectCancellationTokenSource?.Cancel();
			_connectCancellationTokenSource?.Dispose();
			_connectCancellationTokenSource = null;
		}

		/// <summary>
		/// The title follows the NotConnected flag, the same test the button action uses.
		/// </summary>
		private void SetScannerInteractionButtonTitle() {
			ScannerInteractionButtonTitle = _state.HasFlag(AlrinorRtcConnectState.NotConnected)
				? TextProvider.GetText("Common.ConnectToScanner")
				: TextProvider.GetText("RtcConnect.BottomSheet.Scan");
		}

		/// <summary>
		/// Validates this view model itself, so the validator sees the mode, SSID and password as
		/// they are now.
		/// </summary>
		private void ValidateForm() {
			IsValidForm = _validator.Validate(this).IsValid;
		}

		/// <summary>
		/// On iOS, the app being deactivated cancels any connect in progress, and the handlers then
		/// finish without an error dialog.
		/// </summary>
		private void OnLifetimeChanged(object sender, MvxLifetimeEventArgs e) {
			if (e.LifetimeEvent == MvxLifetimeEvent.Deactivated) {
				CancelConnect();
			}
		}

		private async Task ConnectAsync() {
			// Also guards the automatic call from ViewCreated when the saved settings fail
			// validation.
			if (!IsValidForm) return;

			// Connecting is removed after PerformAsync returns, whether the action succeeded or a
			// handler ran.
			State |= AlrinorRtcConnectState.Connecting;

			await PerformAsync(new ViewModelHandledAction.Builder()
				.SetAction(async () => {
					// A new source replaces any earlier one, so a repeated tap cancels the older
					// attempt.
					CancelConnect();

					_connectCancellationTokenSource = new CancellationTokenSource();

					// Local network permission is required in both modes. A refusal becomes a
					// readable error dialog.
					if (!await _permissionsService.CheckAndRequestLocalNetworkPermissionIfNeededAsync()) {
						throw new HumanReadableException(TextProvider.GetText("Permissions.LocalNetworkDevices.NotGranted"));
					}

					string currentWifi = null;

					// The view model's own token is used if CancelConnect has cleared the source
					// meanwhile. On success it records the joined SSID for serial parsing.
					async Task<bool> ConnectToScannerNetworkAsync() {
						if (!await _platformNetworkService.ConnectToWifiAsync(
							_wifiSsid,
							_wifiPassword,
							_connectCancellationTokenSource?.Token ?? CancellationToken,
							15000)) {
							return false;
						}

						currentWifi = _wifiSsid;
						return true;
					}

					switch (_wifiConnectMode) {
						case RtcWifiConnectMode.Auto: {
							// Can return false without throwing when Android location is off. The
							// attempt then ends quietly, State stays without Connected, and the
							// settings prompt has already been shown.
							if (!await CheckAndRequestPermissions(shouldThrow: true)) {
								return;
							}

							// Wi-Fi must be on before the scanner network can be joined.
							if (!_platformNetworkService.IsWifiEnabled()) {
								throw new HumanReadableException(TextProvider.GetText("ScannerWiFiConnect.AlrinorRtc.WifiTurnedOffDialog.Message"));
							}

							// Trimmed through the property so validation reruns on the value
							// actually used.
							WifiSsid = _wifiSsid?.Trim();

							// If the phone is already on the scanner network, no join is
							// attempted.
							currentWifi = await _platformNetworkService.GetCurrentWifiSsidAsync(_connectCancellationTokenSource?.Token ?? CancellationToken);

							// A failed join becomes a NetworkException, which gets the generic
							// unsuccessful dialog rather than a specific message.
							if (_wifiSsid != currentWifi && !await ConnectToScannerNetworkAsync()) {
								throw new NetworkException(NetworkExceptionType.WifiConnectionIssues);
							}

							// ReconnectToAlrinorWifi wraps ReinitAlrinorSdk, so each SDK start is
							// retried inside the Wi-Fi reconnect policy. Manual mode uses only
							// ReinitAlrinorSdk, because it never switches networks.
							var combinedPolicy = Policy.WrapAsync(
								_policyRegistry.Get<IAsyncPolicy>("ReconnectToAlrinorWifi"),
								_policyRegistry.Get<IAsyncPolicy>("ReinitAlrinorSdk"));

							// Each retry calls StartRtcAsync again, so each try gets a new
							// timeout.
							await combinedPolicy.ExecuteAsync(_ => StartRtcAsync(), _connectCancellationTokenSource.Token);
							break;
						}

						case RtcWifiConnectMode.Manual: {
							// Permissions are optional here. If they are refused, currentWifi
							// stays null, the serial cannot be read, and SerialNumber is cleared
							// below.
							if (await CheckAndRequestPermissions(shouldThrow: false)) {
								currentWifi = await _platformNetworkService.GetCurrentWifiSsidAsync(_connectCancellationTokenSource?.Token ?? CancellationToken);
							}

							// Only the SDK start is retried, using the same token as Auto mode.
							await _policyRegistry.Get<IAsyncPolicy>("ReinitAlrinorSdk").ExecuteAsync(_ => StartRtcAsync(), _connectCancellationTokenSource.Token);
							break;
						}
					}

					// The serial number is taken only from a network name of the form prefix plus
					// exactly seven digits, for example "BrinotroRay-1234567" gives "1234567". Any
					// other name, or no known name, leaves the serial empty, so nothing is saved
					// and SerialNumber is cleared.
					var serialNumber = currentWifi != null ? Regex.Match(currentWifi, WIFI_SSID_REGEX).Groups[1].Value : null;

					// For example, currentWifi "BrinotroRay-1234567" saves a scanner "1234567" and
					// shows "RY.20.01234567".
					if (!string.IsNullOrWhiteSpace(serialNumber)) {
						AddNewScannerToRepository(serialNumber, currentWifi);
						SerialNumber = MY_BRINOTRO_RTC_SERIAL_NUMBER_PREFIX + serialNumber;
					}
					else {
						SerialNumber = null;
					}

					// Runs before State becomes Connected, so a running scan can be reopened as
					// part of the same attempt.
					await CheckActiveScanReconnection();

					// Plain assignment replaces NotConnected, and the later removal of Connecting
					// leaves just Connected.
					State = AlrinorRtcConnectState.Connected;
					SetScannerInteractionButtonTitle();
				})
				.WithExceptionHandle<NetworkException>(HandleNetworkException)
				.WithExceptionHandle<HumanReadableException>(ex => {
					return HandleConnectException(ex);
				})
				.WithExceptionHandle(ex => {
					return HandleConnectException(ex);
				})
				.Build());

			State &= ~AlrinorRtcConnectState.Connecting;
		}

		/// <summary>
		/// Canceled attempts end silently. Any other network failure gets the generic unsuccessful
		/// dialog, and both paths release the token source.
		/// </summary>
		private Task HandleNetworkException(NetworkException ex) {
			if (_connectCancellationTokenSource == null || _connectCancellationTokenSource.Token.IsCancellationRequested) {
				CancelConnect();
				return Task.CompletedTask;
			}

			CancelConnect();

			return NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
				new InfoDialogViewModel.NavParameter(
					InfoDialogType.Error,
					TextProvider.GetText("RtcConnect.BottomSheetInfo.Unsuccessful.Title"),
					TextProvider.GetText("ScannerConnect.Unsuccessful.Message"),
					TextProvider.GetText("Common.Dialog.GotIt")));
		}

		/// <summary>
		/// Checks network state, then location, then on Android whether GPS is on. With
		/// shouldThrow, a refused permission becomes a readable error. Without it, the method
		/// returns false.
		/// </summary>
		private async Task<bool> CheckAndRequestPermissions(bool shouldThrow) {
			if (await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.NetworkState>() != PermissionStatus.Granted) {
				return shouldThrow
					? throw new HumanReadableException(TextProvider.GetText("Permissions.NetworkState.NotGranted"))
					: false;
			}

			if (await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.LocationWhenInUse>() !=
				PermissionStatus.Granted) {
				return shouldThrow ? throw new HumanReadableException(TextProvider.GetText("Permissions.Location.NotGranted")) : false;
			}

			// When GPS is off, the settings prompt runs and the method returns false whatever the
			// user chooses, so the caller must connect again afterwards.
			if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.Android && !_platformLocationService.IsGpsEnabled()) {
				await _platformLocationService.OpenGpsSettingsAsync(async () => {
					return await DialogService.ShowDialogAsync(new DialogConfig(
						TextProvider.GetText("ScannerWiFiConnect.LocationTurnedOff.Dialog.Title"),
						TextProvider.GetText("ScannerWiFiConnect.LocationTurnedOff.Dialog.Message"),
						TextProvider.GetText("Common.OpenSettingsButton"),
						TextProvider.GetText("Common.Cancel")));
				});

				return false;
			}

			return true;
		}

		/// <summary>
		/// Uses the current attempt's token and a ten-second limit from the time span service.
		/// </summary>
		private Task StartRtcAsync() {
			return _alrinorRtcFacade.StartAsync(_connectCancellationTokenSource.Token).TimeoutAfter(_timeSpanService.FromSeconds(10));
		}

		private void AddNewScannerToRepository(string serialNumber, string currentWifi) {
			// Auto mode stores the typed SSID and password. Manual mode stores the network
			// actually joined and no password.
			var autoConnect = WifiConnectMode == RtcWifiConnectMode.Auto;

			var ssid = autoConnect ? _wifiSsid : currentWifi;
			var password = autoConnect ? _wifiPassword : null;

			var scanner = _rtcScannerRepository.GetBySerialNumber(serialNumber)?.FirstOrDefault();

			if (scanner != null) {
				// Null values keep what was stored, so a Manual connect never erases a saved
				// password. For example, an existing row with password "x" keeps "x".
				scanner.WifiSsid = ssid ?? scanner.WifiSsid;
				scanner.WifiPassword = password ?? scanner.WifiPassword;

				scanner.IsAutoConnect = autoConnect;
				// UpdatedAt and LastConnectedAt share one timestamp.
				scanner.UpdatedAt = scanner.LastConnectedAt = DateTimeOffset.Now;

				scanner.SerialNumber = serialNumber;

				_rtcScannerRepository.Update(scanner);
			}
			else {
				scanner = new AlrinorRtcScannerEntity {
					WifiSsid = ssid,
					WifiPassword = password,

					IsAutoConnect = autoConnect,

					SerialNumber = serialNumber
				};
				// A new row gets CreatedAt and LastConnectedAt. UpdatedAt is not set here.
				scanner.CreatedAt = scanner.LastConnectedAt = DateTimeOffset.Now;

				_rtcScannerRepository.InsertAndActualize(scanner);
			}
		}

		/// <summary>
		/// Reopens a scan that was running before the connection dropped, but only if the scanner
		/// is scanning in the same project and with the same scan ID as the stored active scan.
		/// </summary>
		private async Task CheckActiveScanReconnection() {
			ProjectItemResponse activeProject = default;
			byte[] activeScanId = default;

			var rtcActiveScan = _rtcActiveScanProvider.ActiveScan;

			// With nothing stored there is nothing to restore and nothing to clear.
			if (rtcActiveScan == null) return;

			try {
				// The service calls run on the thread pool, and a missing active project counts as
				// not scanning.
				var isScanning = await Task.Run(() => _scanService.GetState().IsScanning());
				if (isScanning) {
					activeProject = await Task.Run(() => _projectsService.GetActiveProject());
					isScanning = activeProject != null;
				}

				// Project IDs are compared byte by byte.
				var isSameProject = isScanning && activeProject.InternalUuid.SequenceEqual(rtcActiveScan.ProjectId);

				if (isSameProject) {
					activeScanId = await Task.Run(() => _scansService.GetActiveScanId());
				}

				// On a full match, the projects, scans and scan screens are pushed together, so
				// the user returns to the running scan with its name and estimation.
				if (isSameProject && activeScanId != null && activeScanId.SequenceEqual(rtcActiveScan.ScanId)) {
					// If the view model has been canceled, the push is skipped but the stored scan
					// is kept.
					if (!CancellationToken.IsCancellationRequested) {
						await NavigationService.ChangePresentation(new MvxPushMultiplePresentationHint(new IMvxViewModel[] {
							_viewModelLoader.LoadViewModel(
								new MvxViewModelInstanceRequest(typeof(RtcProjectsViewModel)), null),

							_viewModelLoader.LoadViewModel(
								new MvxViewModelInstanceRequest(typeof(RtcScansViewModel)),
								new RtcScansViewModel.NavParameter(_mapper.Map<ProjectItem>(activeProject)), null),

							_viewModelLoader.LoadViewModel(
								new MvxViewModelInstanceRequest(typeof(RtcScanViewModel)),
								new RtcScanViewModel.NavParameter(
									new ReconnectScanRequest {
										ScanName = rtcActiveScan.ScanName,
										ActiveProject = activeProject,
									},
									rtcActiveScan.Estimation), null)
						}, false));
					}

					return;
				}

				// Also keeps the stored scan when the view model was canceled before the mismatch
				// was handled.
				if (CancellationToken.IsCancellationRequested) {
					return;
				}

				// Any mismatch means the stored scan is stale, so it is dropped.
				_rtcActiveScanProvider.ActiveScan = null;
			}
			catch (Exception ex) {
				// A failure also drops the stored scan, so a later connect does not try the same
				// restore again.
				_rtcActiveScanProvider.ActiveScan = null;
				Logger.LogError(ex, "Error occurs while check active scanning process on new scanner connection");
			}
		}

		/// <summary>
		/// OperationCanceledException, which also covers TaskCanceledException, or a missing or
		/// canceled source ends the attempt without a dialog.
		/// </summary>
		private Task HandleConnectException(Exception exception) {
			if (_connectCancellationTokenSource == null ||
				_connectCancellationTokenSource.Token.IsCancellationRequested ||
				exception is OperationCanceledException
			) {
				CancelConnect();
				return Task.CompletedTask;
			}

			CancelConnect();

			// Readable exceptions show their own text, and SDK exceptions map by type.
			// TimeoutException, which includes timeouts of the SDK start, gets its own message,
			// and everything else shows the unknown-error text.
			var text = exception switch {
				HumanReadableException humanReadableException => humanReadableException.HumanReadableMessage,
				SolbeRioException solbeRioException => solbeRioException.Type switch {
					SolbeRioExceptionType.InitException =>
						TextProvider.GetText("SolbeRio.Exception.Init"),

					SolbeRioExceptionType.DeviceNotFoundException =>
						TextProvider.GetText("SolbeRio.Exception.DeviceNotFound"),

					_ => TextProvider.GetText("RtcConnect.BottomSheetInfo.Unsuccessful.Message")
				},
				TimeoutException =>
					TextProvider.GetText("RtcConnect.TimeoutException"),

				_ =>
					TextProvider.GetText("ViewModel.Exception.UnknownError")
			};

			return NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
				new InfoDialogViewModel.NavParameter(
					InfoDialogType.Error,
					TextProvider.GetText("RtcConnect.BottomSheetInfo.Unsuccessful.Title"),
					text,
					TextProvider.GetText("Common.Dialog.GotIt")));
		}
	}
}
