/*
 * Error page for a failed social sign-in: it receives the social type and error code as its
 * navigation parameter and offers a command that opens the sign-up page in the system browser. The
 * URL is the configured MyBrinotroBaseUrl value with "signup" appended directly, with no separator
 * added.
 */
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace MelneLin.ViewModels.Auth
{
    public class SocialAuthErrorViewModel : PageViewModel<SocialAuthErrorViewModel.NavParameter>
    {
        public SocialAuthErrorViewModel(IConfiguration configuration, IXamarinEssentialsBrowser xamarinEssentialsBrowser,
            IMvxNavigationService navigationService, ILogger<SocialAuthErrorViewModel> logger) : base(navigationService, logger)
        {
            // Because nothing is inserted between the two parts, the configured base value has to
            // end with a slash for signup to become its own path segment.
            RegisterOnMyBrinotroCommand = new MvxAsyncCommand(() => xamarinEssentialsBrowser.OpenAsync(configuration.GetValue<string>("MyBrinotroBaseUrl") + "signup",
                Xamarin.Essentials.BrowserLaunchMode.SystemPreferred)
            );
        }

        public IMvxAsyncCommand RegisterOnMyBrinotroCommand { get; }

        /// <summary>
        /// Immutable pair of social type and error code, set once at construction.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(SocialAuthType socialType, int errorCode)
            {
                SocialType = socialType;
                ErrorCode = errorCode;
            }

            public SocialAuthType SocialType { get; }

            public int ErrorCode { get; }
        }
    }
}
