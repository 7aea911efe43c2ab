/*
 * Loads the app's license text after the view is created and exposes it as the bindable
 * AboutAppText. The fetch runs on a background task and goes through the async policy registered
 * under "CacheTwoHours", with a Context operation key naming the call.
 */
using System.Threading.Tasks;
using MelneLin.Services.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using Polly;
using Polly.Registry;
using Task = System.Threading.Tasks.Task;

namespace MelneLin.ViewModels.About
{
    public class AboutViewModel : PageViewModel
    {
        private readonly IAppLicensesService _appLicensesService;
        private readonly IReadOnlyPolicyRegistry<string> _policyRegistry;
        private string _aboutAppText;

        public AboutViewModel(IAppLicensesService appLicensesService, IReadOnlyPolicyRegistry<string> policyRegistry, IMvxNavigationService navigationService, ILogger<AboutViewModel> logger)
            : base(navigationService, logger)
        {
            _appLicensesService = appLicensesService;
            _policyRegistry = policyRegistry;
        }

        public string AboutAppText
        {
            get => _aboutAppText;
            // The setter is private and raises change notification through SetProperty, so only
            // the load in ViewCreated fills this value.
            private set => SetProperty(ref _aboutAppText, value);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();

            // ViewCreated returns without waiting for the load, and AboutAppText is assigned later
            // from the background task.
            Task.Run(async () =>
            {
                var cachePolicy = _policyRegistry.Get<IAsyncPolicy>("CacheTwoHours");
                // The view model's CancellationToken goes to the policy, which passes its own
                // token on to GetLicensesAsync.
                AboutAppText = await cachePolicy.ExecuteAsync((_, token) => _appLicensesService.GetLicensesAsync(token), new Context("AppLicensesService.GetLicensesAsync"), CancellationToken);
            });
        }
    }
}
