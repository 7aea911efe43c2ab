/*
 * Rules for the reset form: both passwords are required, and the confirmation must equal the new
 * password.
 */
using FluentValidation;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using MvvmCross.Localization;

namespace MelneLin.Definitions.Validators
{
    public class ResetPasswordValidator : AbstractValidator<ResetPasswordViewModel>
    {
        public ResetPasswordValidator(IMvxTextProvider textProvider)
        {
            RuleFor(x => x.NewPassword).Must(x => !string.IsNullOrEmpty(x)).WithMessage(textProvider.GetText("Validation.Password.CannotBeBlank"));
            // Equal compares against NewPassword on the same instance using ordinal string
            // equality, so a blank confirmation can report both the blank message and the mismatch
            // message.
            RuleFor(x => x.ConfirmPassword).Must(x => !string.IsNullOrEmpty(x)).WithMessage(textProvider.GetText("Validation.ConfirmPassword.CannotBeBlank")).Equal(x => x.NewPassword).WithMessage(textProvider.GetText("Validation.NewPasswordAndConfirmPassword.NotEqual"));
        }
    }
}
