/*
 * Picks the first screen at startup from the saved sign-in state. On the first launch ever, the
 * user context is reset; on later launches it is restored from storage. An authenticated user goes
 * straight to the home view, and everyone else goes through the idiom navigation strategy. For an
 * authenticated user, a fire-and-forget job also fetches the user's info, maps it into a user
 * model, copies the current auth token onto it and stores it back. Because that job runs alongside
 * navigation, the home screen may first show the restored data.
 */
using System;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Home;
using AutoMapper;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;
using Business.Interfaces.MyBrinotro;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Polly;
using Polly.Timeout;

namespace MelneLin
{
    public class AppStart : MvxAppStart
    {
        private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;
        private readonly IMyBrinotroUsersService _myBrinotroUsersService;
        private readonly RequestFactory _requestFactory;
        private readonly IMapper _mapper;
        private readonly IUserContext _userContext;
        private readonly ILogger<AppStart> _logger;

        public AppStart(
            IMyBrinotroUsersService myBrinotroUsersService,
            RequestFactory requestFactory,
            IMapper mapper,
            // Application level dependencies
            IUserContext userContext,
            IMvxApplication application,
            IIdiomNavigationStrategy idiomNavigationStrategy,
            IMvxNavigationService navigationService,
            ILogger<AppStart> logger
        ) : base(application, navigationService)
        {
            _idiomNavigationStrategy = idiomNavigationStrategy;
            _myBrinotroUsersService = myBrinotroUsersService;
            _requestFactory = requestFactory;
            _mapper = mapper;
            _userContext = userContext;
            _logger = logger;
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            // On a first launch nothing is restored, so the IsAuthenticated check below reads a
            // freshly reset context.
            if (Xamarin.Essentials.VersionTracking.IsFirstLaunchEver)
            {
                _userContext.Reset();
            }
            else
            {
                await _userContext.RestoreAsync();
            }

            if (_userContext.IsAuthenticated)
            {
                // The task is discarded, so navigation does not wait for the refresh. Any failure,
                // including the timeout, is only logged by the catch below.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        // The pessimistic timeout stops waiting after 3 seconds even though
                        // GetInfoAsync gets CancellationToken.None. Polly then throws
                        // TimeoutRejectedException, which lands in the catch.
                        var policy = Polly.Policy.TimeoutAsync(TimeSpan.FromSeconds(3), TimeoutStrategy.Pessimistic);
                        var myBrinotroUser = await policy.ExecuteAsync(async () =>
                        {
                            var response = await _myBrinotroUsersService.GetInfoAsync(_requestFactory.CreateAuthorizedMyBrinotroRequest<AuthorizedRequest>(), System.Threading.CancellationToken.None);
                            return _mapper.Map<InfoResponse, MyBrinotroUser>(response);
                        });
                        // The token is copied from the current user onto the mapped model so the
                        // stored user keeps the token that authorised this request.
                        myBrinotroUser.AuthToken = _userContext.MaUser.AuthToken;
                        await _userContext.StoreAsync(myBrinotroUser);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Couldn't update user info");
                    }
                });

                await NavigationService.Navigate<HomeViewModel>();
            }
            else
            {
                // For users who are not signed in, the strategy decides the target for the Main
                // type.
                await _idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.Main);
            }
        }
    }
}
