/*
 * Runs the login, password-recovery and reset-password validators on view models built with only
 * the validated properties set. It also checks the RTC connect form's IsValidForm for different
 * Wi-Fi settings. KeyTextProvider returns each message key as its text, so the tests compare error
 * keys, and in most cases only the first reported error decides the result.
 */
using System.Linq;
using MelneLin.Definitions.Types;
using MelneLin.Definitions.Validators;
using MelneLin.ViewModels.Alrinor;
using MelneLin.ViewModels.Auth;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    public class ValidatorsTests
    {
        /// <summary>
        /// Shared by all tests because it holds no state.
        /// </summary>
        private static readonly KeyTextProvider Texts = new KeyTextProvider();

        [Theory]
        [InlineData("user@example.com", "secret", null)]
        [InlineData("", "secret", "Validation.Email.CannotBeBlank")]
        [InlineData("user@", "secret", "Validation.Email.WrongFormat")]
        [InlineData("user@example.com", "", "Validation.Password.CannotBeBlank")]
        public void Login(string email, string password, string error)
        {
            var viewModel = new MyBrinotroLoginViewModel(null, null, null, NullLogger<MyBrinotroLoginViewModel>.Instance)
            {
                Email = email,
                Password = password
            };

            var result = new MyBrinotroLoginValidator(Texts).Validate(viewModel);

            // FirstOrDefault gives null when there are no errors, which is what the valid row
            // expects; each failing row breaks a single field so that the first error is the one
            // named.
            Assert.Equal(error, result.Errors.FirstOrDefault()?.ErrorMessage);
        }

        [Theory]
        [InlineData("user@example.com", true)]
        [InlineData("user@", false)]
        public void PasswordRecovery(string email, bool isValid)
        {
            var viewModel = new PasswordRecoveryViewModel(null, null, null, null, NullLogger<PasswordRecoveryViewModel>.Instance)
            {
                Email = email
            };

            Assert.Equal(isValid, new PasswordRecoveryValidator(Texts).Validate(viewModel).IsValid);
        }

        [Theory]
        [InlineData("Secret12", "Secret12", null)]
        [InlineData("Secret12", "secret12", "Validation.NewPasswordAndConfirmPassword.NotEqual")]
        [InlineData("Secret12", "", "Validation.ConfirmPassword.CannotBeBlank")]
        public void ResetPassword(string newPassword, string confirmPassword, string error)
        {
            var viewModel = new ResetPasswordViewModel(null, null, null, null, null, null, null, NullLogger<ResetPasswordViewModel>.Instance)
            {
                NewPassword = newPassword,
                ConfirmPassword = confirmPassword
            };

            var result = new ResetPasswordValidator(Texts).Validate(viewModel);

            Assert.Equal(error, result.Errors.FirstOrDefault()?.ErrorMessage);
        }

        /// <summary>
        /// The connect form is checked as it is filled in (IsValidForm); only the automatic mode,
        /// where the phone joins the scanner's Wi-Fi, needs an SSID and password.
        /// </summary>
        [Theory]
        [InlineData(RtcWifiConnectMode.Auto, "BrinotroRay-1234567", "12345678", true)]
        [InlineData(RtcWifiConnectMode.Auto, "BrinotroRay-123456", "12345678", false)]
        [InlineData(RtcWifiConnectMode.Auto, "BrinotroRay-12345678", "12345678", false)]
        [InlineData(RtcWifiConnectMode.Auto, "BrinotroRay-1234567", "1234567", false)]
        [InlineData(RtcWifiConnectMode.Manual, "", "", true)]
        public void RtcConnect(RtcWifiConnectMode mode, string ssid, string password, bool isValid)
        {
            // The validator is passed into the view model, which reports IsValidForm from it; most
            // of the other services stay null.
            var viewModel = new RtcConnectViewModel(null, null, new IdleFacade(), null, null, null, null, null, null, null,
                null, null, null, null, new AndroidDevice(), null, null, null, null, null, new RtcConnectValidator(Texts),
                null, NullLogger<RtcConnectViewModel>.Instance)
            {
                WifiSsid = ssid,
                WifiPassword = password,
                WifiConnectMode = mode
            };

            // In Auto mode, a seven-digit suffix passes while six or eight digits fail, and an
            // eight-character password passes while seven characters fail; Manual mode passes with
            // both fields empty.
            Assert.Equal(isValid, viewModel.IsValidForm);
        }
    }
}
