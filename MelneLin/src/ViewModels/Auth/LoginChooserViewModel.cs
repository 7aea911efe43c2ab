/*
 * Offers two ways to log in: by e-mail, through a command that closes this page before opening the
 * e-mail login page, and by a social provider, through a command that takes the provider type.
 * Social login runs as a handled action passed to PerformAsync: the user service logs in, then
 * Home opens. Failures are routed by exception type. A SocialAuthError business exception opens a
 * dedicated error page with its error code. Other business exceptions and any remaining
 * exceptions, except task cancellation, show a generic error dialog naming the provider.
 */
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;
using Business.Definitions.Exceptions;
using Business.Definitions.Responses.MyBrinotro;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Auth
{
    public class LoginChooserViewModel : PageViewModel
    {
        private readonly IUserService _userService;

        public LoginChooserViewModel(IUserService userService,
            IMvxNavigationService navigationService, ILogger<LoginChooserViewModel> logger)
            : base(navigationService, logger)
        {
            _userService = userService;

            MyBrinotroLoginCommand = new MvxAsyncCommand(async () =>
            {
                // The chooser closes first, so it does not stay beneath the e-mail login page.
                await NavigationService.Close(this);
                await NavigationService.Navigate<MyBrinotroLoginViewModel>();
            });

            // The provider type chosen in the view arrives as the command parameter and is passed
            // unchanged to SocialAuthAction. That value then reaches both the login call and every
            // error message.
            SocialAuthCommand = new MvxAsyncCommand<SocialAuthType>(SocialAuthAction, isSynced: true);
        }

        public IMvxAsyncCommand MyBrinotroLoginCommand { get; }

        public IMvxAsyncCommand<SocialAuthType> SocialAuthCommand { get; }

        /// <summary>
        /// Returns PerformAsync's task, so the command completes only after login, navigation or
        /// error handling has finished. The SocialAuthError handler passes both the provider type
        /// and the server's error code to the error page.
        /// </summary>
        private Task SocialAuthAction(SocialAuthType socialType)
            => PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    await _userService.LoginViaSocialAsync(socialType, CancellationToken);
                    // Home is opened only after the social login call returns without throwing.
                    await NavigationService.Navigate<Home.HomeViewModel>();
                })
                .WithExceptionHandle<BusinessException<SocialAuthError>>(ex =>
                    NavigationService.Navigate<SocialAuthErrorViewModel, SocialAuthErrorViewModel.NavParameter>(
                        new SocialAuthErrorViewModel.NavParameter(socialType, ex.Error.ErrorCode)))
                .WithExceptionHandle<BusinessException>(_ =>
                    NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                        new InfoDialogViewModel.NavParameter(false,
                            string.Format(TextProvider.GetText("SocialAuthError.Common.Header"), socialType),
                            string.Format(TextProvider.GetText("SocialAuthError.Common.Message"), socialType),
                            TextProvider.GetText("Common.Cancel")
                        )))
                .WithExceptionHandle(ex =>
                {
                    // Cancellation shows nothing. Only TaskCanceledException is matched here, so a
                    // plain OperationCanceledException still gets the error dialog.
                    if (ex is TaskCanceledException)
                        return Task.CompletedTask;

                    // Shows the same generic dialog as the BusinessException handler, with the
                    // provider type formatted into the localized header and message. The false
                    // argument selects the Error dialog type through the obsolete NavParameter
                    // constructor.
                    return NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(
                        new InfoDialogViewModel.NavParameter(false,
                            string.Format(TextProvider.GetText("SocialAuthError.Common.Header"), socialType),
                            string.Format(TextProvider.GetText("SocialAuthError.Common.Message"), socialType),
                            TextProvider.GetText("Common.Cancel")));
                })
                .Build());
    }
}
