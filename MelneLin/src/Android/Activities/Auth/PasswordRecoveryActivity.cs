/*
 * Runs the password recovery screen: the user enters an email and taps a button that hides any
 * toast and the keyboard, then runs the view model's reset command. The view model's State drives
 * the screen through bindings. The info text switches from a prompt to a sent message that styles
 * the email. The field and button show only while State is None or SendingEmail, and the button
 * shows its loader during SendingEmail. Focus or text changes on the field clear the toast and the
 * error mark, and validation failures show the first error as an endless toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using DynamicData;
using DynamicData.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;

namespace MelneLin.Android.Activities.Auth
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.FullUser, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.SmallestScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class PasswordRecoveryActivity : FormActivity<PasswordRecoveryViewModel>
    {
        /// <summary>
        /// Kept as a field because OnTextFieldEvent clears its error flag after OnCreate has
        /// finished.
        /// </summary>
        private ExtendedTextInputLayout _emailLayout;
        private EditText _email;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout must be set before the FindViewById calls below, or they find nothing.
            SetContentView(Resource.Layout.activity_password_recovery);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);

            TextView header = FindViewById<TextView>(Resource.Id.header);
            TextView info = FindViewById<TextView>(Resource.Id.info);
            _emailLayout = FindViewById<ExtendedTextInputLayout>(Resource.Id.email_layout);
            _email = FindViewById<EditText>(Resource.Id.email);
            ExtendedButton sendInstructions = FindViewById<ExtendedButton>(Resource.Id.send_instructions);
            
            header.Text = ViewModel.TextProvider.GetText("PasswordRecovery.Header");
            _emailLayout.Hint = ViewModel.TextProvider.GetText("Fields.Placeholders.Email");
            sendInstructions.Text = ViewModel.TextProvider.GetText("PasswordRecovery.SendInstructions");
            
            sendInstructions.AddLoader();
            // The command is started without waiting for it; progress reaches the screen only
            // through the State bindings below.
            sendInstructions.SetOnClickListener(new DefaultClickListener(_ =>
            {
                ToastManager.Hide();
                this.HideKeyboard();
                ViewModel.ResetPasswordCommand.ExecuteAsync();
            }));

            // Keyed by nameof(ViewModel.Email), so the key equals the view model property name and
            // no string can drift from it.
            FormInputs = new Dictionary<string, View>
            {
                { nameof(ViewModel.Email), _emailLayout }
            };

            MvxFluentBindingDescriptionSet<IMvxAndroidView<PasswordRecoveryViewModel>, PasswordRecoveryViewModel> set = this.CreateBindingSet();
            // The converter rebuilds the info text on every State change, so the sent message uses
            // the Email value current at that moment.
            set.Bind(info).For(x => x.TextFormatted).To(vm => vm.State).WithConversion(new AnyExpressionConverter<PasswordRecoveryState, Java.Lang.ICharSequence>(x =>
            {
                switch (x)
                {
                    case PasswordRecoveryState.EmailSent:
                    {
                        string email = ViewModel.Email.ToLowerInvariant();
                        string afterEmailSentText = ViewModel.TextProvider.GetText("PasswordRecovery.Info.AfterEmailSent");
                        SpannableString afterEmailSent = new SpannableString(string.Format(afterEmailSentText, email));
                        // The span starts at the first "{" in the template, so it covers the email
                        // only when that brace opens the placeholder. For a template "Sent to
                        // {0}." emailStart is 8, and a 16-character email is styled over 8 to 24.
                        int emailStart = afterEmailSentText.IndexOf("{", StringComparison.InvariantCulture);
                        // Only the typeface style number of the font resource is used, applied
                        // through a StyleSpan.
                        afterEmailSent.SetSpan(new StyleSpan(ResourcesCompat.GetFont(this, Resource.Font.inter_medium).Style), emailStart, emailStart + email.Length, SpanTypes.ExclusiveExclusive);
                        return afterEmailSent;
                    }
                    // SendingEmail also falls through here, so the prompt stays up while the
                    // request runs.
                    case PasswordRecoveryState.None:
                    default:
                        return new SpannableString(ViewModel.TextProvider.GetText("PasswordRecovery.Info.BeforeEmailSent"));
                }
            }));
            set.Bind(_email).For(x => x.Text).To(vm => vm.Email);
            // Once State reaches EmailSent, the field is hidden and only the info text remains.
            set.Bind(_emailLayout).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<PasswordRecoveryState, bool>(x => x is PasswordRecoveryState.None or PasswordRecoveryState.SendingEmail));
            // Loading only while sending; every other state restores the default look.
            set.Bind(sendInstructions).For(x => x.State).To(vm => vm.State).WithConversion(new AnyExpressionConverter<PasswordRecoveryState, ButtonState>(x => x == PasswordRecoveryState.SendingEmail ? ButtonState.Loading : ButtonState.Default));
            set.Bind(sendInstructions).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(new AnyExpressionConverter<PasswordRecoveryState, bool>(x => x is PasswordRecoveryState.None or PasswordRecoveryState.SendingEmail));
            set.Apply();

            Subscriptions.AddRange(new[]
            {
                ViewModel.WhenValueChanged(x => x.Email).Subscribe(x => sendInstructions.Enabled = !string.IsNullOrEmpty(x)),
                Observable.FromEventPattern<EventHandler<View.FocusChangeEventArgs>, View.FocusChangeEventArgs>(h => _email.FocusChange += h, h => _email.FocusChange -= h).Subscribe(_ => OnTextFieldEvent()),
                Observable.FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(h => _email.TextChanged += h, h => _email.TextChanged -= h).Subscribe(_ => OnTextFieldEvent()),
                Observable.FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h, h => ViewModel.ViewInteraction.RequestedFailure -= h).Subscribe(e => OnViewInteractionFailure(e.EventArgs))
            });
        }

        protected override void OnValidationInteractionFailure(object sender, MvvmCross.Base.MvxValueEventArgs<ValidationInteractionResult> e)
        {
            base.OnValidationInteractionFailure(sender, e);
            // Only the first validation message is shown. It stays until a click or a field event
            // hides it.
            ToastManager.ShowEndless(e.Value.ValidationResults.First().ErrorMessage);
        }

        /// <summary>
        /// Called on every focus change and every text change of the email field, so typing removes
        /// a stale error at once.
        /// </summary>
        private void OnTextFieldEvent()
        {
            ToastManager.Hide();
            _emailLayout.IsError = false;
        }
    }
}
