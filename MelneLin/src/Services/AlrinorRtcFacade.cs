/*
 * Wraps the scanner SDK's init, discovery, system and events services behind one start/clear
 * lifecycle and re-raises the SDK's events as its own. StartAsync initializes the SDK with an API
 * key from configuration, runs discovery, stores battery and memory status on the shared
 * subscriber, starts event observation, and then subscribes. ClearAsync, a lost connection or a
 * failed start tear all of this down. Each lifecycle change runs under a one-slot semaphore and
 * checks _isStarted. On iOS, the app going dormant disconnects, resuming restarts the SDK, and
 * ReconnectionTcs reports how that went.
 */
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Alrinor;
using SolbeRio;
using SolbeRio.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Core;
using Xamarin.Essentials;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using SolbeRio.Definitions.Events;
using System.Reactive.Disposables;

namespace MelneLin.Services
{
	public partial class AlrinorRtcFacade : IAlrinorRtcFacade
	{
		private readonly IDiscoveryService _discoveryService;
		private readonly IInitService _initService;
		private readonly ILogService _logService;
		private readonly ISystemService _systemService;
		private readonly IEventsService _eventsService;
		private readonly AlrinorFacadeSubscriber _subscriber;
		private readonly IConfiguration _configuration;
		private readonly IPlatformBackgroundTaskService _platformBackgroundTaskService;
		private readonly ITimeSpanService _timeSpanService;
		private readonly IMvxLifetime _mvxLifetime;
		private readonly ILogger<AlrinorRtcFacade> _logger;
		private readonly CompositeDisposable _compositeDisposable;
		private readonly IXamarinEssentialsDeviceInfo _xamarinEssentialsDeviceInfo;
		/// <summary>
		/// Serializes start, clear, disconnect, reconnect and connection-lost handling. It is not
		/// reentrant, so helpers that run while it is held must not wait on it again.
		/// </summary>
		private readonly SemaphoreSlim _busySemaphore = new(1, 1);
		/// <summary>
		/// Token source for the current reconnect attempt. It is replaced on each resume and
		/// cancelled on dormant or clear, which stops an attempt that is still running.
		/// </summary>
		private CancellationTokenSource _startEventsObservingCts;
		/// <summary>
		/// Set only after a full start succeeds, and reset by ClearInternalAsync. Every path reads
		/// it while holding the semaphore.
		/// </summary>
		private bool _isStarted;

		public AlrinorRtcFacade(
			IDiscoveryService discoveryService,
			IInitService initService,
			ILogService logService,
			ISystemService systemService,
			IEventsService eventsService,
			AlrinorFacadeSubscriber subscriber,
			IConfiguration configuration,
			IMvxLifetime mvxLifetime,
			IPlatformBackgroundTaskService platformBackgroundTaskService,
			IXamarinEssentialsDeviceInfo xamarinEssentialsDeviceInfo,
			ITimeSpanService timeSpanService,
			ILogger<AlrinorRtcFacade> logger)
		{
			_discoveryService = discoveryService;
			_initService = initService;
			_logService = logService;
			_systemService = systemService;
			_eventsService = eventsService;
			_subscriber = subscriber;
			_configuration = configuration;
			_platformBackgroundTaskService = platformBackgroundTaskService;
			_timeSpanService = timeSpanService;
			_mvxLifetime = mvxLifetime;
			_xamarinEssentialsDeviceInfo = xamarinEssentialsDeviceInfo;
			_logger = logger;
			// Holds the Rx subscriptions made in SubscribeForEvents. ClearEvents calls Clear,
			// which disposes them but leaves the container usable for the next start.
			_compositeDisposable = new CompositeDisposable();
		}

		public event EventHandler ConnectionLost;

		public event EventHandler<ProgressEventArgs> ScanProgressChanged;

		public event EventHandler ScanStarted;

		public event EventHandler<MeasurementStateChangedEventArgs> ScanStateChanged;

		public event EventHandler<ExceptionEventArgs> ExceptionOccured;

		public event EventHandler<NotificationEventArgs> NotificationReceived;

		/// <summary>
		/// DisconnectAsync creates it and ReconnectAsync completes it: true when the restart
		/// succeeds, false when the facade is no longer started or the restart fails, and cancelled
		/// when the attempt is cancelled or replaced. It is null until the first disconnect and
		/// again after an iOS ClearEvents.
		/// </summary>
		public TaskCompletionSource<bool> ReconnectionTcs { get; private set; }

		public async Task StartAsync(CancellationToken token)
		{
			// The wait is outside the try, so a cancellation during the wait throws before the
			// finally and never releases a slot it never took.
			await _busySemaphore.WaitAsync(token);

			try
			{
				// A repeated start returns without doing anything.
				if (_isStarted)
				{
					return;
				}

				// Drops leftover subscriptions so each SDK event is forwarded only once.
				ClearEvents();
				token.ThrowIfCancellationRequested();
				// The token is checked only between steps. A step that is already running on the
				// thread pool finishes even if cancellation is requested.
				await Task.Run(() => _initService.InitAsync(_configuration.GetValue<string>("AlrinorRtcApiKey")));

				token.ThrowIfCancellationRequested();
				await StartInternalAsync(token);

				token.ThrowIfCancellationRequested();
				SubscribeForEvents();

				token.ThrowIfCancellationRequested();

				// Removing before adding keeps exactly one handler attached.
				if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
				{
					_mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
					_mvxLifetime.LifetimeChanged += OnLifetimeChanged;
				}

				_isStarted = true;
			}
			catch
			{
				// Any failure, cancellation included, undoes the partial setup. Errors from
				// clearing are only logged, so the original exception is the one rethrown.
				await TryClearInternalAsync();
				throw;
			}
			finally
			{
				_busySemaphore.Release();
			}
		}

		public async Task ClearAsync()
		{
			// Runs before the lock is taken, so forwarding stops and any pending reconnect is
			// cancelled at once, even while another operation holds the semaphore.
			ClearEvents();

			try
			{
				await _busySemaphore.WaitAsync();

				if (!_isStarted)
				{
					return;
				}

				await ClearInternalAsync();
			}
			finally
			{
				_busySemaphore.Release();
			}
		}

		/// <summary>
		/// Clears events and discovery in parallel, then the SDK instance, logging and init. The
		/// finally resets _isStarted and the iOS handler even when a step throws, which
		/// TryClearInternalAsync depends on.
		/// </summary>
		private async Task ClearInternalAsync()
		{
			try
			{
				ClearEvents();

				await Task.WhenAll(
					Task.Run(() => _eventsService.ClearAsync()),
					Task.Run(() => _discoveryService.Clear())
				);

				await Task.Run(() => AlrinorRtc.Instance.Clear());

				_logService.DisableLogging();

				await Task.Run(() => _initService.Clear());

				_subscriber.BatteryStatus = null;
				_subscriber.MemoryStatus = null;
			}
			finally
			{
				if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
				{
					_mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
				}

				_isStarted = false;
			}
		}

		private void SubscribeForEvents()
		{
			// The async subscriber is fire-and-forget. It waits for the semaphore so it cannot
			// overlap other operations, and OnConnectionLostAsync then ignores events that arrive
			// after teardown because _isStarted is false.
			Observable.FromEventPattern(h => _eventsService.ConnectionLost += h, h => _eventsService.ConnectionLost -= h)
				.Subscribe(async _ =>
				{
					try
					{
						await _busySemaphore.WaitAsync();
						await OnConnectionLostAsync();
					}
					finally
					{
						_busySemaphore.Release();
					}
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<PowerUpdatedEventArgs>(h => _eventsService.PowerUpdated += h, h => _eventsService.PowerUpdated -= h)
				.Subscribe(x =>
				{
					// Changes the BatteryStatus object in place, so the change notification has to
					// be raised by hand. This requires StartInternalAsync to have set
					// BatteryStatus first.
					_subscriber.BatteryStatus.LowSidePercent = x.EventArgs.LowSidePercent;
					_subscriber.BatteryStatus.HighSidePercent = x.EventArgs.HighSidePercent;
					_subscriber.RaisePropertyChanged(nameof(AlrinorFacadeSubscriber.BatteryStatus));
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<PenDriveUpdatedEventArgs>(h => _eventsService.PenDriveUpdated += h, h => _eventsService.PenDriveUpdated -= h)
				.Subscribe(x =>
				{
					// Unlike battery, the memory status object is replaced outright.
					_subscriber.MemoryStatus = x.EventArgs.MemoryResponse;
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<NotificationEventArgs>(h => _eventsService.NotificationReceived += h, h => _eventsService.NotificationReceived -= h)
				.Subscribe(x =>
				{
					_logger.LogDebug($"Scan notification: {x.EventArgs.Severity}|{x.EventArgs.Category}|{x.EventArgs.Code}");
					NotificationReceived?.Invoke(this, x.EventArgs);
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<ProgressEventArgs>(h => _eventsService.ProgressChanged += h, h => _eventsService.ProgressChanged -= h)
				.Subscribe(x =>
				{
					ScanProgressChanged?.Invoke(this, x.EventArgs);
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<MeasurementRequestedEventArgs>(h => _eventsService.MeasurementRequested += h, h => _eventsService.MeasurementRequested -= h)
				.Subscribe(_ =>
				{
					ScanStarted?.Invoke(this, EventArgs.Empty);
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<MeasurementStateChangedEventArgs>(h => _eventsService.MeasurementStateChanged += h, h => _eventsService.MeasurementStateChanged -= h)
				.Subscribe(x =>
				{
					ScanStateChanged?.Invoke(this, x.EventArgs);
				})
				.DisposeWith(_compositeDisposable);

			Observable.FromEventPattern<ExceptionEventArgs>(h => _eventsService.ExceptionOccured += h, h => _eventsService.ExceptionOccured -= h)
				.Subscribe(x =>
				{
					_logger.LogDebug($"Exception occured: {x.EventArgs.Exception}");
					ExceptionOccured?.Invoke(this, x.EventArgs);
				})
				.DisposeWith(_compositeDisposable);
		}

		/// <summary>
		/// Callers already hold the semaphore. ConnectionLost is raised before teardown begins.
		/// </summary>
		private async Task OnConnectionLostAsync()
		{
			if (!_isStarted)
			{
				return;
			}

			ConnectionLost?.Invoke(this, EventArgs.Empty);
			await TryClearInternalAsync();
		}

		/// <summary>
		/// Runs when the app goes dormant. It stops events, discovery and the SDK instance but
		/// keeps init, logging, subscriptions and _isStarted, so a resume only has to rerun
		/// StartInternalAsync. The new TCS exists before the lock is awaited, so a resume that
		/// arrives meanwhile finds it. A failure here is handled as a lost connection.
		/// </summary>
		private async Task DisconnectAsync()
		{
			try
			{
				CancelStartEventsObserving();
				CancelReconnection();

				ReconnectionTcs = new TaskCompletionSource<bool>();

				await _busySemaphore.WaitAsync();

				if (!_isStarted)
				{
					return;
				}

				await Task.WhenAll(
					Task.Run(() => _eventsService.ClearAsync()),
					Task.Run(() => _discoveryService.Clear())
					);

				await Task.Run(() => AlrinorRtc.Instance.Clear());
			}
			catch (Exception e)
			{
				await OnConnectionLostAsync();
				_logger.LogError(e, "Couldn't disconnect from scanner");
			}
			finally
			{
				_busySemaphore.Release();
			}
		}

		/// <summary>
		/// Swallows and logs errors so that the catch paths calling it keep their own exception or
		/// flow.
		/// </summary>
		private async Task TryClearInternalAsync()
		{
			try
			{
				await ClearInternalAsync();
			}
			catch (Exception e)
			{
				_logger.LogError(e, "Couldn't finish clear");
			}
		}

		/// <summary>
		/// Statuses are read before event observation starts because the PowerUpdated handler
		/// changes the BatteryStatus set here.
		/// </summary>
		private async Task StartInternalAsync(CancellationToken token)
		{
			await Task.Run(() => _discoveryService.Discover());
			token.ThrowIfCancellationRequested();

			_subscriber.BatteryStatus = await Task.Run(() => _systemService.GetBatteryStatus());
			token.ThrowIfCancellationRequested();

			_subscriber.MemoryStatus = await Task.Run(() => _systemService.GetMemoryStatus());
			token.ThrowIfCancellationRequested();

			await Task.Run(() => _eventsService.StartEventsObserveAsync());
		}

		/// <summary>
		/// An async void event handler. Resumed reconnects, Dormant disconnects through the
		/// platform background task service, and any other lifetime event is ignored.
		/// </summary>
		private async void OnLifetimeChanged(object sender, MvxLifetimeEventArgs e)
		{
			switch (e.LifetimeEvent)
			{
				case MvxLifetimeEvent.Resumed:
					await ReconnectAsync();
					break;
				case MvxLifetimeEvent.Dormant:
					await _platformBackgroundTaskService.RunAsync(DisconnectAsync);
					break;
			}
		}

		/// <summary>
		/// Runs when the app comes back from dormant: starts again what DisconnectAsync stopped
		/// (discovery, statuses, event observation) and completes ReconnectionTcs with the result.
		/// Nothing happens when no disconnect came before. Going dormant again cancels the start; a
		/// failed start is handled as a lost connection.
		/// </summary>
		private async Task ReconnectAsync()
		{
			// A local copy, so the TCS that gets completed is the one present on entry even if the
			// property is replaced in the meantime.
			var reconnectionTcs = ReconnectionTcs;
			if (reconnectionTcs is null)
			{
				return;
			}

			// Cancels any earlier attempt before starting a new one.
			CancelStartEventsObserving();
			_startEventsObservingCts = new CancellationTokenSource();
			var token = _startEventsObservingCts.Token;

			await _busySemaphore.WaitAsync();

			try
			{
				// The facade may have been cleared while dormant, for example after a lost
				// connection, so the attempt reports false.
				if (!_isStarted)
				{
					reconnectionTcs.TrySetResult(false);
					return;
				}

				await StartInternalAsync(token);
				reconnectionTcs.TrySetResult(true);
			}
			catch (OperationCanceledException)
			{
				// Going dormant again cancels the attempt. This is reported as cancellation, not
				// as a lost connection.
				reconnectionTcs.TrySetCanceled();
			}
			catch (Exception e)
			{
				_logger.LogError(e, "Couldn't reconnect to scanner");
				reconnectionTcs.TrySetResult(false);
				// Called while the semaphore is held, as OnConnectionLostAsync expects.
				await OnConnectionLostAsync();
			}
			finally
			{
				_busySemaphore.Release();
			}
		}

		/// <summary>
		/// Setting the field to null makes repeated calls do nothing.
		/// </summary>
		private void CancelStartEventsObserving()
		{
			_startEventsObservingCts?.Cancel();
			_startEventsObservingCts?.Dispose();
			_startEventsObservingCts = null;
		}

		private void CancelReconnection()
		{
			ReconnectionTcs?.TrySetCanceled();
			ReconnectionTcs = null;
		}

		/// <summary>
		/// On every platform the Rx subscriptions are disposed. On iOS the lifetime handler is also
		/// detached, and reconnect work and awaiters are cancelled.
		/// </summary>
		private void ClearEvents()
		{
			if (_xamarinEssentialsDeviceInfo.Platform == DevicePlatform.iOS)
			{
				_mvxLifetime.LifetimeChanged -= OnLifetimeChanged;
				CancelStartEventsObserving();
				CancelReconnection();
			}

			_compositeDisposable.Clear();
		}
	}
}
