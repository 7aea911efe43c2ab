/*
 * Backs the account screen with commands to open About, log out after confirmation, refresh the
 * stored user info, open a tapped reseller on a map and search all resellers. Logout, refresh and
 * search each run their work through PerformAsync using a ViewModelHandledAction. IsRefreshing and
 * IsLoadingResellers are set around the refresh and search so bound views can show progress. Each
 * time the view appears, the location permission is checked, and requested if needed, to decide
 * whether the map shows the user's location. The reseller search goes through the "CacheTwoHours"
 * registry policy before navigating to the search map.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.About;
using MelneLin.ViewModels.Resellers;
using Business.Definitions.Responses.MyBrinotro;
using Business.Interfaces.Brinotro3D;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;
using Xamarin.Essentials;
using Business.Interfaces.MyBrinotro;
using AutoMapper;
using MelneLin.Definitions;

namespace MelneLin.ViewModels.Account
{
    public class AccountViewModel : PageViewModel
    {
        private readonly IResellersService _resellersService;
        private readonly IReadOnlyPolicyRegistry<string> _policyRegistry;
        private readonly IPermissionsService _permissionsService;
        private readonly IMyBrinotroUsersService _myBrinotroUsersService;
        /// <summary>
        /// Builds the authorized request used by the user-info refresh.
        /// </summary>
        private readonly RequestFactory _requestFactory;
        private readonly IMapper _mapper;

        private bool _isRefreshing;
        private bool _isMyLocationEnabled;
        private bool _isLoadingResellers;

        public AccountViewModel(IResellersService resellersService,
                                IReadOnlyPolicyRegistry<string> policyRegistry,
                                IPermissionsService permissionsService,
                                IMyBrinotroUsersService myBrinotroUsersService,
                                RequestFactory requestFactory,
                                IMapper mapper,
                                IUserService userService,
                                IDialogService dialogService,
                                IMvxNavigationService navigationService,
                                IIdiomNavigationStrategy idiomNavigationStrategy,
                                ILogger<AccountViewModel> logger)
            : base(navigationService, logger)
        {
            _resellersService = resellersService;
            _policyRegistry = policyRegistry;
            _permissionsService = permissionsService;
            _myBrinotroUsersService = myBrinotroUsersService;
            _requestFactory = requestFactory;
            _mapper = mapper;

            InfoCommand = new MvxAsyncCommand(() => NavigationService.Navigate<AboutViewModel>());
            // Logout asks for confirmation first; nothing changes unless the user picks the
            // positive button.
            LogoutCommand = new MvxAsyncCommand(
                () => PerformAsync(new ViewModelHandledAction.Builder()
                                                             .SetAction(async () =>
                                                             {
                                                                 var dialogConfig = new DialogConfig(TextProvider.GetText("Account.LogoutDialog.Title"), TextProvider.GetText("Account.LogoutDialog.Message"), TextProvider.GetText("Account.LogoutDialog.PositiveButton"), TextProvider.GetText("Common.Cancel"));
                                                                 var userAnswer = await dialogService.ShowDialogAsync(dialogConfig);
                                                                 // A false answer, such as Cancel, returns before
                                                                 // logging out, so the session and the current screen
                                                                 // stay as they are.
                                                                 if (!userAnswer)
                                                                 {
                                                                     return;
                                                                 }

                                                                 // The user is logged out before navigation, so the
                                                                 // main flow opens without a signed-in user.
                                                                 userService.Logout();
                                                                 await idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.Main);
                                                             })
                                                             .Build()));

            // The can-execute check reads _isRefreshing, so it reports false while IsRefreshing is
            // true.
            RefreshCommand = new MvxAsyncCommand(RefreshUserInfoAsync, () => !_isRefreshing);
            ResellerTapCommand = new MvxAsyncCommand<MyBrinotroResellerItem>(item =>
            {
                // The tapped reseller item is wrapped in the map's navigation parameter.
                return NavigationService.Navigate<MaResellerMapViewModel, MaResellerMapViewModel.NavParameter>(new MaResellerMapViewModel.NavParameter(item));
            });
            FindResellerCommand = new MvxAsyncCommand(FindResellerAction);
        }

        public IMvxAsyncCommand InfoCommand { get; }
        public IMvxAsyncCommand LogoutCommand { get; }
        public IMvxAsyncCommand RefreshCommand { get; }
        public IMvxAsyncCommand<MyBrinotroResellerItem> ResellerTapCommand { get; }
        public IMvxAsyncCommand FindResellerCommand { get; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsLoadingResellers
        {
            get => _isLoadingResellers;
            set => SetProperty(ref _isLoadingResellers, value);
        }

        public bool IsMyLocationEnabled
        {
            get => _isMyLocationEnabled;
            set => SetProperty(ref _isMyLocationEnabled, value);
        }

        /// <summary>
        /// The override is async void because the base method returns void. The permission is
        /// checked, and requested if needed, on every appearance.
        /// </summary>
        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            var status = await _permissionsService.CheckAndRequestPermissionIfNeededAsync<Permissions.LocationWhenInUse>();
            // Only Granted enables the location layer; every other status leaves it disabled.
            IsMyLocationEnabled = status == PermissionStatus.Granted;
        }

        private async Task RefreshUserInfoAsync()
        {
            // IsRefreshing is set before the work starts and cleared only after PerformAsync
            // returns.
            IsRefreshing = true;

            await PerformAsync(new ViewModelHandledAction.Builder()
                                                         .SetAction(async () =>
                                                         {
                                                             // An authorized request from the factory fetches
                                                             // fresh info, which is mapped onto a MyBrinotroUser.
                                                             var userInfoResponse = await _myBrinotroUsersService.GetInfoAsync(_requestFactory.CreateAuthorizedMyBrinotroRequest<Business.Definitions.Requests.MyBrinotro.AuthorizedRequest>(), CancellationToken);
                                                             var myBrinotroUser = _mapper.Map<InfoResponse, MyBrinotroUser>(userInfoResponse);
                                                             // The mapped user takes the auth token of the
                                                             // current user, so storing it does not replace the
                                                             // session token with whatever the mapping produced.
                                                             myBrinotroUser.AuthToken = UserContext.MaUser.AuthToken;
                                                             // The refreshed user is saved back into UserContext.
                                                             await UserContext.StoreAsync(myBrinotroUser);
                                                         })
                                                         .SetIsWithInteraction(true)
                                                         .Build());

            IsRefreshing = false;
        }

        private async Task FindResellerAction()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                                                         .SetAction(async () =>
                                                         {
                                                             // The loading flag is set inside the action and
                                                             // reset after PerformAsync returns.
                                                             IsLoadingResellers = true;

                                                             // PolicyType.CacheTwoHours.ToString() yields the
                                                             // enum member name "CacheTwoHours", the same key
                                                             // AboutViewModel passes as a literal.
                                                             var cachePolicy = _policyRegistry.Get<IAsyncPolicy>(PolicyType.CacheTwoHours.ToString());

                                                             // The operation key "ResellersServiceGetResellers"
                                                             // identifies this call in the policy Context,
                                                             // separately from the license call.
                                                             var items = await cachePolicy.ExecuteAsync((_, token) => _resellersService.GetResellersAsync(token), new Context("ResellersServiceGetResellers"), CancellationToken);

                                                             // Navigation is awaited inside the action, so
                                                             // IsLoadingResellers stays true until the search map
                                                             // has been navigated to.
                                                             await NavigationService.Navigate<SearchResellerMapViewModel, SearchResellerMapViewModel.NavParameter>(new SearchResellerMapViewModel.NavParameter(items));
                                                         })
                                                         .SetIsWithInteraction(true)
                                                         .Build());

            IsLoadingResellers = false;
        }
    }
}
