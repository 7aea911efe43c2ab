/*
 * Validates the Wi-Fi credentials entered for connecting. Both rules read WifiConnectMode from the
 * instance being validated, so that mode must be set before validation runs.
 */
using FluentValidation;
using System.Text.RegularExpressions;
using MelneLin.Helpers;
using MelneLin.ViewModels.Alrinor;
using MvvmCross.Localization;
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.Validators
{
    /// <summary>
    /// Rules apply only when the phone joins the scanner's own Wi-Fi (Auto mode); in other
    /// modes both fields pass.
    /// </summary>
    public class RtcConnectValidator : AbstractValidator<RtcConnectViewModel>
    {
        public RtcConnectValidator(IMvxTextProvider textProvider)
        {
            RuleFor(x => x.WifiSsid).Custom((wifiSsid, context) => {
                var parent = context.InstanceToValidate;
                // A null instance also differs from Auto, so it returns without failures.
                if (parent?.WifiConnectMode != RtcWifiConnectMode.Auto)
                {
                    return;
                }
                // Whitespace-only names count as empty. Returning here keeps a blank value from
                // also getting the pattern message.
                if (string.IsNullOrWhiteSpace(wifiSsid)) {
                    // This message and the pattern message are literal text, unlike the localized
                    // password-blank message.
                    context.AddFailure("Wifi name cannot be empty");
                    return;
                }
                // Requires the prefix followed by exactly seven digits, e.g. "BrinotroRay-1234567";
                // six or eight digits fail.
                if (!Regex.IsMatch(wifiSsid, "^BrinotroRay-(?<raw_serial_number>(\\d{7}))$", RegexOptions.Compiled))
                {
                    context.AddFailure("Not correct wifi ssid pattern");
                }
            });
            RuleFor(x => x.WifiPassword).Custom((wifiPassword, context) => {
                var parent = context.InstanceToValidate;
                if (parent?.WifiConnectMode != RtcWifiConnectMode.Auto)
                {
                    return;
                }
                // Stops after the blank message, so a whitespace value is not also reported as too
                // short.
                if (string.IsNullOrWhiteSpace(wifiPassword)) {
                    context.AddFailure(textProvider.GetText("Validation.Password.CannotBeBlank"));
                    return;
                }
                // Length counts UTF-16 code units including spaces: seven characters fail and
                // exactly eight pass.
                if (wifiPassword.Length < 8)
                {
                    context.AddFailure("Password should be at least 8 chars");
                }
            });
        }
    }
}
