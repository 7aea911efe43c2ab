/*
 * Validates the recovery email. It must be non-empty and pass the AspNetCoreCompatible format
 * check, with localized messages looked up once at construction.
 */
using FluentValidation;
using FluentValidation.Validators;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using MvvmCross.Localization;

namespace MelneLin.Definitions.Validators
{
    public class PasswordRecoveryValidator : AbstractValidator<PasswordRecoveryViewModel>
    {
        public PasswordRecoveryValidator(IMvxTextProvider textProvider)
        {
            RuleFor(x => x.Email).Must(x => !string.IsNullOrEmpty(x)).WithMessage(textProvider.GetText("Validation.Email.CannotBeBlank")).EmailAddress(EmailValidationMode.AspNetCoreCompatible).WithMessage(textProvider.GetText("Validation.Email.WrongFormat"));
        }
    }
}
