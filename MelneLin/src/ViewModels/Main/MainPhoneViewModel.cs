/*
 * Phone version of the main screen. It inherits the connection and about commands and adds a login
 * command that navigates to the login chooser page.
 */
using MelneLin.ViewModels.Auth;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;

namespace MelneLin.ViewModels.Main
{
    public class MainPhoneViewModel : BaseMainViewModel
    {
        public MainPhoneViewModel(IMvxNavigationService navigationService, ILogger<MainPhoneViewModel> logger)
            : base(navigationService, logger)
        {
            LoginCommand = new MvxAsyncCommand(() => NavigationService.Navigate<LoginChooserViewModel>());
        }

        public IMvxAsyncCommand LoginCommand { get; }
    }
}
