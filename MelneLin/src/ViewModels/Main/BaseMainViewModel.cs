/*
 * Base for the main-screen view models. The constructor builds two async commands, one opening the
 * new scanner connection page and one opening the about page. Both use the inherited navigation
 * service and are created once, exposed as get-only properties.
 */
using MelneLin.ViewModels.About;
using MelneLin.ViewModels.Scanners;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;

namespace MelneLin.ViewModels.Main
{
    public abstract class BaseMainViewModel : PageViewModel
    {
        protected BaseMainViewModel(IMvxNavigationService navigationService, ILogger<BaseMainViewModel> logger)
            : base(navigationService, logger)
        {
            ConnectToScannerCommand = new MvxAsyncCommand(() => NavigationService.Navigate<ScannersNewConnectionViewModel>());
            AboutAppInfoCommand = new MvxAsyncCommand(() => NavigationService.Navigate<AboutViewModel>());
        }

        public IMvxAsyncCommand ConnectToScannerCommand { get; }
        public IMvxAsyncCommand AboutAppInfoCommand { get; }
    }
}
