/*
 * Drives the home screen by loading scanners, software entries and a support-help badge count at
 * the same time, and by sending each tap to the matching screen. RefreshAllData starts three
 * branches at once. Each loader sets its own flag in the State bit set through ChangeStateAsync
 * before it works and clears that flag afterwards. RefreshCommand can run only while IsRefreshing
 * is false and State equals None, that is, while no loader flag is set. The badge count starts
 * from unseen stored notifications and then follows messenger messages subscribed in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Cache;
using MelneLin.Definitions;
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Cloud;
using MelneLin.ViewModels.Ray;
using MelneLin.ViewModels.Scanners;
using MelneLin.ViewModels.Studio;
using MelneLin.ViewModels.Support;
using MelneLin.ViewModels.Alrinor;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Types.MyBrinotro;
using Business.Interfaces.MyBrinotro;
using DynamicData;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Storage.Interfaces;
using AutoMapper;
using ScannerType = Business.Definitions.Types.MyBrinotro.ScannerType;

namespace MelneLin.ViewModels.Home
{
    public class HomeViewModel : PageViewModel
    {
        private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;
        private readonly IMvxMessenger _messenger;
        private readonly IRayScannerRepository _rayScannerRepository;
        private readonly IPushNotificationRepository _pushNotificationRepository;
        private readonly IScannersService _scannersService;
        private readonly RequestFactory _requestFactory;
        private readonly IUserService _userService;
        private readonly IApplicationsService _applicationsService;
        private readonly IMapper _mapper;
        /// <summary>
        /// One-slot lock around each read-modify-write of _state; the three loaders run
        /// concurrently, one inside Task.Run, and without it two updates could read the same old
        /// value so one flag would be lost.
        /// </summary>
        private readonly SemaphoreSlim _stateChangeSemaphore;

        /// <summary>
        /// Number shown on the support help entry; it is recomputed from the repository on load and
        /// moved up or down by messenger messages in between.
        /// </summary>
        private int _supportHelpBadgeCount;
        private HomeStateType _state;
        private bool _isRefreshing;

        public HomeViewModel(IIdiomNavigationStrategy idiomNavigationStrategy, IMvxMessenger messenger, IRayScannerRepository rayScannerRepository,
            IPushNotificationRepository pushNotificationRepository, IScannersService scannersService, RequestFactory requestFactory,
            IUserService userService, IApplicationsService applicationsService, IMvxNavigationService navigationService,
            IMapper mapper, IPlatformDeviceInfo platformDeviceInfo, ILogger<HomeViewModel> logger)
            : base(navigationService, logger)
        {
            _idiomNavigationStrategy = idiomNavigationStrategy;
            _messenger = messenger;
            _rayScannerRepository = rayScannerRepository;
            _pushNotificationRepository = pushNotificationRepository;
            _scannersService = scannersService;
            _requestFactory = requestFactory;
            _userService = userService;
            _applicationsService = applicationsService;
            _mapper = mapper;

            // Ray and Ray II (the Alrinor RTC) get their own connect screens; every other
            // scanner type opens the generic info screen.
            ScannerTapCommand = new MvxAsyncCommand<ScannerItem>(item =>
                item.Item.ScannerType switch
                {
                    ScannerType.Ray => NavigationService.Navigate<RayConnectViewModel, RayConnectViewModel.NavParameter>(
                        new RayConnectViewModel.NavParameter(item.Item)
                    ),
                    ScannerType.Ray2 => NavigationService.Navigate<RtcConnectViewModel, RtcConnectViewModel.NavParameter>(
                        new RtcConnectViewModel.NavParameter(item.Item)
                    ),
                    _ => NavigationService.Navigate<ScannerInfoViewModel, ScannerInfoViewModel.NavParameter>(
                        new ScannerInfoViewModel.NavParameter(item.Item)
                    )
                }
            );

            SoftwareTapCommand = new MvxAsyncCommand<SoftwareItemViewModel>(SoftwareTapAction);
            // Help opens TicketViewModel directly only on a phone when no ZendeskUser is stored
            // yet; otherwise the idiom strategy opens the tickets screen. SupportType values other
            // than Help and Idea do nothing.
            SupportTapCommand = new MvxAsyncCommand<SupportType>(async type =>
            {
                switch (type)
                {
                    case SupportType.Help:
                        if (UserContext.ZendeskUser == null && platformDeviceInfo.IsPhone())
                        {
                            await navigationService.Navigate<TicketViewModel>();
                        }
                        else
                        {
                            await idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.SupportTickets);
                        }
                        break;

                    case SupportType.Idea:
                        await navigationService.Navigate<FeedbackViewModel>();
                        break;
                }
            });

            MenuTapCommand = new MvxAsyncCommand(() => _idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.Account));
            AddNewScannerConnectionCommand = new MvxAsyncCommand(() => NavigationService.Navigate<ScannersNewConnectionViewModel>());

            // The can-execute check reads IsRefreshing and State, so a refresh cannot start while
            // any loader flag is still set.
            RefreshCommand = new MvxAsyncCommand(RefreshAllData, () => !_isRefreshing && _state == HomeStateType.None);

            ScannersCollection = new MvxObservableCollection<ScannerItem>();
            SoftwareCollection = new MvxObservableCollection<SoftwareItemViewModel>();

            _stateChangeSemaphore = new SemaphoreSlim(1, 1);
            // Subscriptions are registered here, before ViewCreated starts the first load, so
            // badge messages count from the moment the view model exists.
            InitSubscriptions();
        }

        public IMvxAsyncCommand<ScannerItem> ScannerTapCommand { get; }
        public IMvxAsyncCommand<SoftwareItemViewModel> SoftwareTapCommand { get; }
        public IMvxAsyncCommand<SupportType> SupportTapCommand { get; }
        public IMvxAsyncCommand MenuTapCommand { get; }
        public IMvxAsyncCommand AddNewScannerConnectionCommand { get; }
        public IMvxAsyncCommand RefreshCommand { get; }

        public MvxObservableCollection<ScannerItem> ScannersCollection { get; }

        public int SupportHelpBadgeCount
        {
            get => _supportHelpBadgeCount;
            set => SetProperty(ref _supportHelpBadgeCount, value);
        }

        public HomeStateType State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public MvxObservableCollection<SoftwareItemViewModel> SoftwareCollection { get; }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // ViewCreated is synchronous, so the first load is started here and goes on running
            // after this method returns.
            RefreshAllData();
        }

        private async Task RefreshAllData()
        {
            // IsRefreshing stays true until all three branches below have completed.
            IsRefreshing = true;

            await Task.WhenAll(
                Task.Run(async () =>
                {
                    // With no ZendeskUser stored, the user is searched and stored first, and the
                    // badge is counted after that inside GetZendeskInfoAsync; otherwise the count
                    // is read straight from the repository.
                    if (UserContext.ZendeskUser == null)
                    {
                        await GetZendeskInfoAsync();
                    }
                    else
                    {
                        SupportHelpBadgeCount = GetPushNotificationsCount();
                    }
                }),
                GetScannersAsync(),
                GetApplicationsAsync());

            IsRefreshing = false;
        }

        private async Task GetScannersAsync()
        {
            // Sets only this loader's bit; for example, SoftwareLoading becomes SoftwareLoading |
            // ScannersLoading while both run.
            await ChangeStateAsync(state => state | HomeStateType.ScannersLoading);

            await PerformAsync(new ViewModelHandledAction.Builder().SetAction(async () =>
            {
                // The policy built for ScannersResponse wraps the service call and passes the view
                // model's CancellationToken through to it.
                var response = await FallbackToCachePolicyFactory.Create<ScannersResponse>().ExecuteAsync(
                    token => _scannersService.GetScannersAsync(_requestFactory.CreateAuthorizedMyBrinotroRequest<AuthorizedRequest>(), token),
                    CancellationToken
                );

                // Clear then AddRange replaces the whole list, and the explicit property change
                // makes bound views re-read the collection.
                ScannersCollection.Clear();
                ScannersCollection.AddRange(response.Scanners.Select(x => new ScannerItem(x)));
                await RaisePropertyChanged(nameof(ScannersCollection));
            }).Build());

            // Clears only this bit; for example, ScannersLoading | SoftwareLoading &
            // ~ScannersLoading leaves SoftwareLoading.
            await ChangeStateAsync(state => state & ~HomeStateType.ScannersLoading);
        }

        private async Task GetZendeskInfoAsync()
        {
            await ChangeStateAsync(state => state | HomeStateType.ZendeskInfoLoading);

            await PerformAsync(new ViewModelHandledAction.Builder().SetAction(async () =>
            {
                // The stored user has to exist before the count is taken, which is why the two
                // steps run in this order.
                await _userService.SearchAndStoreZendeskUser(CancellationToken);
                SupportHelpBadgeCount = GetPushNotificationsCount();
            }).Build());

            await ChangeStateAsync(state => state & ~HomeStateType.ZendeskInfoLoading);
        }

        /// <summary>
        /// A studio entry is recognized by its runtime type and carries its version list to the
        /// details screen. A Cloud entry needs no parameter. Null or any other entry logs a warning
        /// and completes.
        /// </summary>
        private Task SoftwareTapAction(SoftwareItemViewModel? item)
        {
            if (item is StudioItemViewModel studioItem)
            {
                return NavigationService.Navigate<StudioDetailsViewModel, StudioDetailsViewModel.NavParameter>(
                    new StudioDetailsViewModel.NavParameter(studioItem.Name, studioItem.Versions)
                );
            }

            if (item is { Type: SoftwareType.Cloud })
            {
                return NavigationService.Navigate<CloudViewModel>();
            }

            Logger.LogWarning("Unsupported software type clicked");
            return Task.CompletedTask;
        }

        private async Task GetApplicationsAsync()
        {
            // Emptying the list first means the view shows no stale entries while SoftwareLoading
            // is set.
            SoftwareCollection.Clear();
            await RaisePropertyChanged(nameof(SoftwareCollection));

            await ChangeStateAsync(state => state | HomeStateType.SoftwareLoading);

            await PerformAsync(new ViewModelHandledAction.Builder().SetAction(async () =>
            {
                var response = await FallbackToCachePolicyFactory.Create<ApplicationsResponse>().ExecuteAsync(
                    token => _applicationsService.GetApplicationsAsync(_requestFactory.CreateAuthorizedMyBrinotroRequest<AuthorizedRequest>(), token),
                    CancellationToken
                );

                // Only products whose name starts with "Brinotro Studio" are kept; a null response
                // or null Applications gives null, and nothing is added.
                var applications = response?.Applications?.Where(x => x.Product.Name.StartsWith("Brinotro Studio")).ToList();

                if (applications != null && applications.Any())
                {
                    // Groups are sorted by name with the default string comparer, so "Brinotro
                    // Studio 10" sorts before "Brinotro Studio 2".
                    SoftwareCollection.AddRange(GroupStudioByMajorVersions(applications).OrderBy(x => x.Name));
                }
            }).Build());

            // Added after the PerformAsync call, so the Cloud entry follows every studio group.
            SoftwareCollection.Add(new SoftwareItemViewModel(SoftwareType.Cloud, "Brinotro Cloud"));
            await RaisePropertyChanged(nameof(SoftwareCollection));
            await ChangeStateAsync(state => state & ~HomeStateType.SoftwareLoading);
        }

        /// <summary>
        /// Each unseen notification is mapped to the new-comment payload type, and only those whose
        /// Payload comes out non-null are counted.
        /// </summary>
        private int GetPushNotificationsCount() =>
            _pushNotificationRepository.GetUnseenNotifications()
                .Select(x => _mapper.Map<PushNotification<ZendeskTicketNewCommentPayload>>(x))
                .Count(x => x.Payload != null);

        /// <summary>
        /// Callers pass a transform instead of a value, so each bit is set or cleared against the
        /// latest state while the lock is held; the State setter then raises the change.
        /// </summary>
        private async Task ChangeStateAsync(Func<HomeStateType, HomeStateType> expr)
        {
            await _stateChangeSemaphore.WaitAsync();
            State = expr(_state);
            _stateChangeSemaphore.Release();
        }

        /// <summary>
        /// Groups by the prefix ending in the first run of digits, e.g. "Brinotro Studio 3 Pro" and
        /// "Brinotro Studio 3" both fall under "Brinotro Studio 3". Group order follows first
        /// appearance.
        /// </summary>
        private static IEnumerable<StudioItemViewModel> GroupStudioByMajorVersions(IEnumerable<ApplicationItemResponse> applications)
        {
            var studios = new List<string>();

            foreach (var name in applications.Select(x => x.Product.Name))
            {
                // Group 1 holds "Brinotro Studio" plus the first digits; "Brinotro Studio 2 Lite"
                // gives "Brinotro Studio 2", while a name with no digits after the prefix gives an
                // empty string and is skipped.
                var studio = Regex.Match(name, "^(Brinotro Studio \\d+) ?.*$").Groups[1].Value;
                // The list check drops repeats, so each prefix appears once, in the order it was
                // first seen.
                if (!string.IsNullOrEmpty(studio) && !studios.Contains(studio))
                {
                    studios.Add(studio);
                }
            }

            // Groups are yielded lazily, and applications is enumerated once more for each group.
            foreach (var majorStudioName in studios)
            {
                // Matching by StartsWith means the group "Brinotro Studio 1" also takes names such
                // as "Brinotro Studio 12".
                yield return new StudioItemViewModel(
                    majorStudioName,
                    applications.Where(x => x.Product.Name.StartsWith(majorStudioName)).ToList()
                );
            }
        }

        private void InitSubscriptions()
        {
            // The returned tokens are kept in Subscriptions; an MvvmCross messenger subscription
            // stays active only while its token is referenced.
            Subscriptions.AddRange(new[]
            {
                _messenger.Subscribe<PushNotificationMessage<ZendeskTicketNewCommentPayload>>(message =>
                {
                    // Messages of any other push type leave the badge unchanged.
                    if (message.Type != PushNotificationType.ZendeskTicketNewComment)
                    {
                        return;
                    }

                    SupportHelpBadgeCount++;
                }),
                _messenger.Subscribe<ZendeskTicketNotificationsRemovedMessage>(message =>
                {
                    DecreaseSupportHelpBadgeCount(message.NotificationsRemoved);
                }),
                _messenger.Subscribe<ZendeskTicketNotificationSeenMessage>(message =>
                {
                    DecreaseSupportHelpBadgeCount(message.NotificationsSeen);
                })
            });
        }

        private Task<ApplicationsResponse> GetApplications(CancellationToken token) =>
            _applicationsService.GetApplicationsAsync(
                _requestFactory.CreateAuthorizedMyBrinotroRequest<AuthorizedRequest>(),
                token
            );

        /// <summary>
        /// Lowers the badge by diff without going below zero; for example, a count of 2 with diff 5
        /// gives -3, which is stored as 0.
        /// </summary>
        private void DecreaseSupportHelpBadgeCount(int diff)
        {
            var diffResult = SupportHelpBadgeCount - diff;
            SupportHelpBadgeCount = diffResult >= 0 ? diffResult : 0;
        }
    }
}
