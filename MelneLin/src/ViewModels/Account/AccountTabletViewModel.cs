/*
 * Builds the tablet account page: Prepare fills InfoItems with the user's details, one row per
 * reseller or else a single find-reseller row, and an about row, and the tap command dispatches on
 * each row's runtime type. Reseller and about rows close this page and open the matching page. The
 * find-reseller row fetches the reseller list through a policy from the registry, shows IsLoading
 * meanwhile, and then opens the search map with the result. The logout command asks for
 * confirmation, logs out through the user service and hands navigation to the idiom strategy's
 * main flow.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.About;
using MelneLin.ViewModels.Resellers;
using Business.Interfaces.Brinotro3D;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Polly;
using Polly.Registry;

namespace MelneLin.ViewModels.Account
{
    public class AccountTabletViewModel : PageViewModel
    {
        private readonly IUserService _userService;
        private readonly IResellersService _resellersService;
        private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;
        private readonly IReadOnlyPolicyRegistry<string> _policyRegistry;

        public AccountTabletViewModel(IUserService userService, IResellersService resellersService, IIdiomNavigationStrategy idiomNavigationStrategy,
            IReadOnlyPolicyRegistry<string> policyRegistry, IMvxNavigationService navigationService, ILogger<AccountTabletViewModel> logger) : base(navigationService, logger)
        {
            _userService = userService;
            _resellersService = resellersService;
            _idiomNavigationStrategy = idiomNavigationStrategy;
            _policyRegistry = policyRegistry;

            // Taps are refused only for a loadable row whose IsLoading is true, so a find-reseller
            // row is rejected while its request runs; a null item passes the check and then
            // matches no case in the tap handler.
            InfoItemTapCommand = new MvxAsyncCommand<AccountInfoItem>(InfoItemTapAction, x => x is not AccountInfoLoadableItem { IsLoading: true });
            LogoutCommand = new MvxAsyncCommand(LogoutActionAsync);

            InfoItems = new MvxObservableCollection<AccountInfoItem>();
        }

        public IMvxAsyncCommand<AccountInfoItem> InfoItemTapCommand { get; }

        public IMvxAsyncCommand LogoutCommand { get; }

        public MvxObservableCollection<AccountInfoItem> InfoItems { get; }

        /// <summary>
        /// Rows are added in a fixed order: name, email, phone and website (the last two only when
        /// non-empty), then the reseller rows or the find-reseller row, then about.
        /// </summary>
        public override void Prepare()
        {
            base.Prepare();

            InfoItems.Add(new AccountInfoItem { Title = TextProvider.GetText("Account.Info.Name"), Description = UserContext.MaUser.Name });

            InfoItems.Add(new AccountInfoItem { Title = TextProvider.GetText("Account.Info.Email"), Description = UserContext.MaUser.Email });

            if (!string.IsNullOrEmpty(UserContext.MaUser.Phone))
                InfoItems.Add(new AccountInfoItem { Title = TextProvider.GetText("Account.Info.Phone"), Description = UserContext.MaUser.Phone });

            if (!string.IsNullOrEmpty(UserContext.MaUser.WebSite))
                InfoItems.Add(new AccountInfoItem { Title = TextProvider.GetText("Account.Info.Website"), Description = UserContext.MaUser.WebSite });

            var resellerHeader = TextProvider.GetText("Account.Reseller.Header");

            // The null-conditional compared with true treats both a missing and an empty reseller
            // list as no resellers, which leads to the single find-reseller row.
            if (UserContext.MaUser.Resellers?.Any() == true)
            {
                var resellersCount = UserContext.MaUser.Resellers.Count();

                // Each reseller gets a numbered title: with two resellers the rows read as the
                // header text followed by 1 and then 2, and each row keeps its reseller model for
                // the tap.
                for (var i = 0; i < resellersCount; i++)
                {
                    var resellerItem = UserContext.MaUser.Resellers.ElementAt(i);

                    InfoItems.Add(new AccountInfoResellerItem(resellerItem)
                    {
                        Title = $"{resellerHeader} {i + 1}", Description = resellerItem.Name
                    });
                }
            }
            else
            {
                InfoItems.Add(new AccountInfoFindResellerItem { Title = resellerHeader, Description = TextProvider.GetText("Account.NoReseller.FindButton") });
            }

            // The about row is given a title only and has no description.
            InfoItems.Add(new AccountInfoAboutItem { Title = TextProvider.GetText("About.Header") });
        }

        /// <summary>
        /// Dispatches on the row's runtime type; plain detail rows such as name or email match no
        /// case, so tapping them does nothing.
        /// </summary>
        private async Task InfoItemTapAction(AccountInfoItem item)
        {
            switch (item)
            {
                case AccountInfoResellerItem resellerItem:
                    // This page is closed before navigating, so the account page is no longer open
                    // when the reseller map appears.
                    await NavigationService.Close(this);
                    await NavigationService.Navigate<MaResellerMapViewModel, MaResellerMapViewModel.NavParameter>(new MaResellerMapViewModel.NavParameter(resellerItem.ResellerItem));
                    break;
                // IsLoading is set inside the handled action and cleared once PerformAsync
                // returns, so the row's loading state spans both the fetch and the navigation.
                case AccountInfoFindResellerItem resellerItem:
                {
                    await PerformAsync(new ViewModelHandledAction.Builder()
                        .SetAction(async () =>
                        {
                            resellerItem.IsLoading = true;

                            // The fetch runs through the async policy registered under this key,
                            // with the Context naming the operation and the page's
                            // CancellationToken passed through to the service.
                            var response = await _policyRegistry.Get<IAsyncPolicy>("CacheTwoHours")
                                .ExecuteAsync((_, token) => _resellersService.GetResellersAsync(token), new Context("ResellersServiceGetResellers"), CancellationToken);
                            
                            await NavigationService.Close(this);
                            await NavigationService.Navigate<SearchResellerMapViewModel, SearchResellerMapViewModel.NavParameter>(new SearchResellerMapViewModel.NavParameter(response));
                        })
                        .SetIsWithInteraction(true)
                        .Build());

                    resellerItem.IsLoading = false;
                    break;
                }
                case AccountInfoAboutItem:
                    // As with reseller rows, this page closes first and the about page opens after
                    // it.
                    await NavigationService.Close(this);
                    await NavigationService.Navigate<AboutViewModel>();
                    break;
            }
        }

        /// <summary>
        /// Wraps the logout flow in a handled action; the dialog's result decides whether anything
        /// else happens.
        /// </summary>
        private Task LogoutActionAsync()
        {
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    var isResultSuccessful = await DialogService.ShowDialogAsync(new DialogConfig(
                        TextProvider.GetText("Account.LogoutDialog.Title"),
                        TextProvider.GetText("Account.LogoutDialog.Message"),
                        TextProvider.GetText("Account.LogoutDialog.PositiveButton"),
                        TextProvider.GetText("Common.Cancel")));

                    // A false result, meaning the dialog was not confirmed, leaves the user logged
                    // in and the page unchanged.
                    if (!isResultSuccessful)
                        return;

                    _userService.Logout();
                    // Logout completes first, and only then does the idiom strategy navigate to
                    // its main flow.
                    await _idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.Main);
                })
                .Build());
        }
    }
}
