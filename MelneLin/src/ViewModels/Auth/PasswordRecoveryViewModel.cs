/*
 * Lets the user request a password reset email. The address arrives in the navigation parameter
 * from the login screen and is copied in during Prepare, before the user can edit it.
 * ResetPasswordCommand validates the view model and builds a default request through
 * RequestFactory with the email attached. It then asks the users service to send the mail, and a
 * false result becomes a HumanReadableException with localized text. The local State moves to
 * SendingEmail and then EmailSent, and is set to Entering when the attempt does not finish.
 */
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Exceptions;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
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
    public class PasswordRecoveryViewModel : PageViewModel<PasswordRecoveryViewModel.NavParameter>
    {
        private readonly IMyBrinotroUsersService _myBrinotroUsersService;
        private readonly IValidator<PasswordRecoveryViewModel> _validator;
        private readonly RequestFactory _requestFactory;

        private string _email;
        private PasswordRecoveryState _state;

        public PasswordRecoveryViewModel(IMyBrinotroUsersService myBrinotroUsersService,
            IValidator<PasswordRecoveryViewModel> validator, RequestFactory requestFactory,
            IMvxNavigationService navigationService, ILogger<PasswordRecoveryViewModel> logger)
            : base(navigationService, logger)
        {
            _myBrinotroUsersService = myBrinotroUsersService;
            _validator = validator;
            _requestFactory = requestFactory;

            ResetPasswordCommand = new MvxAsyncCommand(ResetPasswordAction);
        }

        public IMvxAsyncCommand ResetPasswordCommand { get; }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public PasswordRecoveryState State
        {
            get => _state;
            set => SetProperty(ref _state, value);
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);

            // Writes the backing field directly, so no property change is raised here.
            _email = parameter.Email;
        }

        private async Task ResetPasswordAction()
        {
            await PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // Trigger user's shake UI action to fire validation message.
                    ValidationInteractionLocal.Raise(new ValidationInteractionResult(true));
                    await _validator.ValidateAndThrowAsync(this, CancellationToken);
                    // Set only after validation passes; a validation failure leaves State as it
                    // was.
                    State = PasswordRecoveryState.SendingEmail;

                    // The factory supplies the default request fields; only the user data is
                    // filled in here.
                    var request = _requestFactory.CreateDefaultMyBrinotroRequest<SendResetPasswordRequest>();
                    request.User = new SendResetPasswordData { Email = Email };
                    var isSuccessful = await _myBrinotroUsersService.SendResetPasswordAsync(request, CancellationToken);
                    // A false result is turned into an exception, so the EmailSent step below is
                    // skipped and the localized message travels with the exception.
                    if (!isSuccessful)
                    {
                        throw new HumanReadableException(TextProvider.GetText("PasswordRecovery.CouldntSendMail"));
                    }

                    State = PasswordRecoveryState.EmailSent;
                })
                .SetIsWithInteraction(true)
                .Build());

            // Keeps EmailSent after a successful send. Otherwise the form returns to Entering so
            // the user can retry; for example, when the service returned false, State was still
            // SendingEmail and becomes Entering.
            State = _state == PasswordRecoveryState.EmailSent ? PasswordRecoveryState.EmailSent : PasswordRecoveryState.Entering;
        }

        public class NavParameter
        {
            public NavParameter(string email)
            {
                Email = email;
            }

            public string Email { get; }
        }
    }
}
