/*
 * Drives a login screen. Email and Password are bound from the view, and LoginCommand validates
 * the whole view model, signs in through the user service and then navigates to the home page. The
 * work runs inside PerformAsync, which gets the action plus a handler for an unauthorized business
 * response. That handler shows a localized error through ViewInteractionLocal. State becomes
 * Loading only after validation passes and is set back to Content after PerformAsync returns.
 * ForgotPasswordCommand opens the password recovery page with whatever email is currently typed.
 */
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Business.Definitions.Exceptions;
using Business.Definitions.Responses.MyBrinotro;
using FluentValidation;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Auth
{
    public class MyBrinotroLoginViewModel : PageViewModel
    {
        private readonly IUserService _userService;
        /// <summary>
        /// Validates this view model itself, so its rules read the Email and Password properties.
        /// </summary>
        private readonly IValidator<MyBrinotroLoginViewModel> _validator;
        private string _email;
        private string _password;

        public MyBrinotroLoginViewModel(IUserService userService, IValidator<MyBrinotroLoginViewModel> validator,
            IMvxNavigationService navigationService, ILogger<MyBrinotroLoginViewModel> logger)
            : base(navigationService, logger)
        {
            _userService = userService;
            _validator = validator;

            LoginCommand = new MvxAsyncCommand(LoginAction);

            // Passes the current _email, which PasswordRecoveryViewModel.Prepare copies into its
            // own email field; it is null if nothing was typed.
            ForgotPasswordCommand = new MvxAsyncCommand(() =>
                NavigationService.Navigate<PasswordRecoveryViewModel, PasswordRecoveryViewModel.NavParameter>(new PasswordRecoveryViewModel.NavParameter(_email)));
        }

        public IMvxAsyncCommand LoginCommand { get; }
        public IMvxAsyncCommand ForgotPasswordCommand { get; }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        private async Task LoginAction()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // Trigger user's shake UI action to fire validation message.
                    ValidationInteractionLocal.Raise(new ValidationInteractionResult(true));
                    // FluentValidation throws a ValidationException on failure, so neither the
                    // Loading state nor the login request is reached.
                    await _validator.ValidateAndThrowAsync(this, CancellationToken);
                    State = PageStateType.Loading;

                    await _userService.LoginAsync(Email, Password, CancellationToken);

                    // Reached only if LoginAsync did not throw.
                    await NavigationService.Navigate<Home.HomeViewModel>();
                })
                .WithExceptionHandle<BusinessException<UnauthorizedErrorResponse>>(_ =>
                {
                    ViewInteractionLocal.Raise(new BaseInteractionResult(false)
                    {
                        ErrorMessage = TextProvider.GetText("MaLogin.Unauthorized.Message")
                    });

                    return Task.CompletedTask;
                })
                .SetIsWithInteraction(true)
                .Build());

            // Runs once PerformAsync returns, so the loading state is cleared after a success and
            // after a handled failure alike.
            State = PageStateType.Content;
        }
    }
}
