/*
 * Completes a password reset: the navigation parameter is the reset token, and
 * ChangePasswordCommand validates NewPassword and ConfirmPassword, sends them with the token
 * through the users service, then shows a success dialog. The dialog view model is loaded first so
 * its instance can be matched in the lifecycle observer's destroy events. When that instance is
 * destroyed, the app enters the main flow and then opens the login page. The page state moves to
 * Loading while the request runs and back to Content after the handled action returns.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.EventArguments;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;
using Business.Definitions.Requests.MyBrinotro;
using Business.Interfaces.MyBrinotro;
using FluentValidation;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Auth
{
    public class ResetPasswordViewModel : PageViewModel<string>
    {
        private readonly IMyBrinotroUsersService _myBrinotroUsersService;
        private readonly IValidator<ResetPasswordViewModel> _validator;
        private readonly RequestFactory _requestFactory;
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IViewModelLifecycleObserver _viewModelLifecycleObserver;
        private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;

        private string _newPassword;
        private string _confirmPassword;

        public ResetPasswordViewModel(IMyBrinotroUsersService myBrinotroUsersService, IValidator<ResetPasswordViewModel> validator, RequestFactory requestFactory, IMvxNavigationService navigationService, IMvxViewModelLoader viewModelLoader,
            IViewModelLifecycleObserver viewModelLifecycleObserver, IIdiomNavigationStrategy idiomNavigationStrategy, ILogger<ResetPasswordViewModel> logger) : base(navigationService, logger)
        {
            _myBrinotroUsersService = myBrinotroUsersService;
            _validator = validator;
            _requestFactory = requestFactory;
            _viewModelLoader = viewModelLoader;
            _viewModelLifecycleObserver = viewModelLifecycleObserver;
            _idiomNavigationStrategy = idiomNavigationStrategy;

            ChangePasswordCommand = new MvxAsyncCommand(ChangePasswordAction);
        }

        public IMvxAsyncCommand ChangePasswordCommand { get; }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set => SetProperty(ref _confirmPassword, value);
        }

        private async Task ChangePasswordAction()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // This is raised before ValidateAndThrowAsync, so it happens on every attempt,
                    // including one that then fails validation.
                    ValidationInteractionLocal.Raise(new ValidationInteractionResult(true));

                    // FluentValidation throws a ValidationException when any rule fails, so an
                    // invalid form stops here: State never becomes Loading and no request is sent.
                    await _validator.ValidateAndThrowAsync(this, CancellationToken);

                    State = PageStateType.Loading;

                    // The factory supplies the default request; only the User data is filled in
                    // here, with the token taken from the navigation parameter.
                    var request = _requestFactory.CreateDefaultMyBrinotroRequest<ResetPasswordRequest>();

                    request.User = new ResetPasswordData()
                    {
                        Password = NewPassword,
                        PasswordConfirmation = ConfirmPassword,
                        ResetPasswordToken = NavigationParameter
                    };

                    await _myBrinotroUsersService.ResetPasswordAsync(request, CancellationToken);

                    // The dialog view model is loaded instead of navigated to by type, so this
                    // exact instance can be compared in the destroy handler below and then shown.
                    var infoViewModel = _viewModelLoader.LoadViewModel(new MvxViewModelRequest<InfoDialogViewModel>(),
                        new InfoDialogViewModel.NavParameter(InfoDialogType.Success, TextProvider.GetText("ResetPassword.Success.LogIn.Title"),
                            TextProvider.GetText("ResetPassword.Success.LogIn.Message"), TextProvider.GetText("Common.LogIn")), null);

                    // Declared before assignment so the handler can capture it and dispose its own
                    // subscription.
                    IDisposable viewModelOnDestroySubscription = null;

                    viewModelOnDestroySubscription = Observable
                        .FromEventPattern<EventHandler<ViewModelDestroyedEventArgs>, ViewModelDestroyedEventArgs>(
                            handler => _viewModelLifecycleObserver.OnDestroy += handler,
                            handler => _viewModelLifecycleObserver.OnDestroy -= handler)
                        .Subscribe(x =>
                        {
                            // Destroy events for any other view model are ignored; only the
                            // success dialog's own instance counts, compared by reference.
                            if (x.EventArgs.ViewModel != infoViewModel)
                                return;

                            // Disposing removes the handler from OnDestroy, so the follow-up
                            // navigation runs at most once.
                            viewModelOnDestroySubscription?.Dispose();

                            // This navigation is not awaited: the main flow is entered first, and
                            // the login page opens only after that task ends, whether it succeeded
                            // or faulted.
                            _ = _idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.Main)
                                .ContinueWith(_ => NavigationService.Navigate<MyBrinotroLoginViewModel>());
                        });

                    // Shows the preloaded dialog; the subscription above is already in place, so
                    // the dialog's destruction is observed.
                    await NavigationService.Navigate(infoViewModel);
                })
                .SetIsWithInteraction(true)
                .Build());

            // Restores Content once PerformAsync returns; on the validation failure path State was
            // never changed from its earlier value.
            State = PageStateType.Content;
        }
    }
}
