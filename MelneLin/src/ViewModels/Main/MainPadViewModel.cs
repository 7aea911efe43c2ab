/*
 * A main-screen view model that exposes two commands: one opens a login screen, the other signs in
 * through a social provider and then navigates home. Social sign-in runs through the base class's
 * PerformAsync using an action built with a handler chain. A social-auth business exception opens
 * an error screen with its error code. Other business exceptions, and any other exception except
 * task cancellation, open a general error dialog.
 */
using MelneLin.Definitions;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Auth;
using MelneLin.ViewModels.Common;
using MelneLin.ViewModels.Home;

using Microsoft.Extensions.Logging;

using MvvmCross.Commands;
using MvvmCross.Navigation;

using System.Threading.Tasks;

using MelneLin.Services.Interfaces;
using MelneLin.Helpers;
using Business.Definitions.Exceptions;
using Business.Definitions.Responses.MyBrinotro;

namespace MelneLin.ViewModels.Main
{
    public class MainPadViewModel : BaseMainViewModel
    {
        private readonly IUserService _userService;
        
        public MainPadViewModel(IUserService userService, IMvxNavigationService navigationService, ILogger<MainPadViewModel> logger) : base(navigationService, logger)
        {
            _userService = userService;
            
            MyBrinotroLoginCommand = new MvxAsyncCommand(() => NavigationService.Navigate<MyBrinotroLoginViewModel>());
            SocialAuthCommand = new MvxAsyncCommand<SocialAuthType>(SocialAuthActionAsync);
        }


        public IMvxAsyncCommand MyBrinotroLoginCommand { get; }
        public IMvxAsyncCommand<SocialAuthType> SocialAuthCommand { get; }
        

        private Task SocialAuthActionAsync(SocialAuthType socialType)
        {
            // Handlers are registered from the specific social-auth exception to the general
            // catch-all. The last handler returns a completed task for TaskCanceledException, so a
            // cancelled login shows no dialog.
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The base class's CancellationToken is passed in, and navigation to home
                    // happens only if login returns without throwing.
                    await _userService.LoginViaSocialAsync(socialType, CancellationToken);
                    await NavigationService.Navigate<HomeViewModel>();
                })
                .WithExceptionHandle<BusinessException<SocialAuthError>>(ex => NavigationService.Navigate<SocialAuthErrorViewModel, SocialAuthErrorViewModel.NavParameter>(new SocialAuthErrorViewModel.NavParameter(socialType, ex.Error.ErrorCode)))
                .WithExceptionHandle<BusinessException>(_ => NavigationSocialAuthGeneralErrorDialogAsync(socialType))
                .WithExceptionHandle(ex => ex is not TaskCanceledException 
                    ? NavigationSocialAuthGeneralErrorDialogAsync(socialType) 
                    : Task.CompletedTask)
                .Build());
        }

        /// <summary>
        /// The provider value is passed to string.Format with the localized header and message, and
        /// the localized cancel text goes last.
        /// </summary>
        private Task NavigationSocialAuthGeneralErrorDialogAsync(SocialAuthType socialType)
        {
            return NavigationService.Navigate<InfoDialogViewModel, InfoDialogViewModel.NavParameter>(new InfoDialogViewModel.NavParameter(
                InfoDialogType.Error, 
                string.Format(TextProvider.GetText("SocialAuthError.Common.Header"), socialType),
                string.Format(TextProvider.GetText("SocialAuthError.Common.Message"), socialType),
                TextProvider.GetText("Common.Cancel")));
        }
    }
}
