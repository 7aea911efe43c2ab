/*
 * FluentValidation rules for the login form, requiring a non-empty, well-formed email and a
 * non-empty password.
 */
using FluentValidation;
using FluentValidation.Validators;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using MvvmCross.Localization;

namespace MelneLin.Definitions.Validators
{
    public class MyBrinotroLoginValidator : AbstractValidator<MyBrinotroLoginViewModel>
    {
        public MyBrinotroLoginValidator(IMvxTextProvider textProvider)
        {
            // AspNetCoreCompatible mode accepts any text with a single @ that has characters on
            // both sides. Messages are fetched once, here, so a later language change needs a new
            // validator instance.
            RuleFor(x => x.Email).Must(x => !string.IsNullOrEmpty(x)).WithMessage(textProvider.GetText("Validation.Email.CannotBeBlank")).EmailAddress(EmailValidationMode.AspNetCoreCompatible).WithMessage(textProvider.GetText("Validation.Email.WrongFormat"));
            RuleFor(x => x.Password).Must(x => !string.IsNullOrEmpty(x)).WithMessage(textProvider.GetText("Validation.Password.CannotBeBlank"));
        }
    }
}
