/*
 * Shows an email-and-password login form and sends the user's taps and key presses to the view
 * model's commands. OnCreate looks up the views and sets their texts from the view model's text
 * provider. It binds the fields and the login button's loading state to the view model and
 * registers both input layouts in FormInputs under the view model's property names. It also
 * subscribes to field and view-model events, keeping each subscription in Subscriptions. The login
 * button stays disabled while either field is empty. Failures reported by the view model appear as
 * endless toasts, and focusing or typing in a field hides the toast and clears that field's error
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using AutoMapper;
using DynamicData;
using DynamicData.Binding;
using Google.Android.Material.AppBar;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;

namespace MelneLin.Android.Activities.Auth
{
    /// <summary>
    /// The activity acts as its own click listener. AdjustResize resizes the window when the soft
    /// keyboard opens, and the listed configuration changes are handled without recreating the
    /// activity.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenLayout | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.SmallestScreenSize, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MyBrinotroLoginActivity : FormActivity<MyBrinotroLoginViewModel>, View.IOnClickListener
    {
        #region Fields/Properties

        /// <summary>
        /// These views are found in OnCreate, and the focus and text handlers compare event senders
        /// to _email and _password by reference.
        /// </summary>
        private MaterialToolbar _toolbar;
        private ExtendedTextInputLayout _emailLayout;
        private ExtendedTextInputLayout _passwordLayout;
        private TextInputEditText _email;
        private TextInputEditText _password;
        private ExtendedButton _loginButton;

        #endregion

        #region Listeners

        /// <summary>
        /// Serves both the toolbar navigation icon and the login button, telling them apart by view
        /// id; clicks on any other id do nothing.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                // A view with no id is taken as the toolbar's back tap, since the toolbar is the
                // only other view given this listener.
                case View.NoId:
                    ViewModel.NavigateBackCommand.ExecuteAsync();
                    break;
                case Resource.Id.loginButton:
                    // Hides any earlier error toast and the soft keyboard before the login command
                    // starts.
                    ToastManager.Hide();
                    this.HideKeyboard();
                    ViewModel.LoginCommand.ExecuteAsync();
                    break;
            }
        }

        /// <summary>
        /// Releasing Enter anywhere in the activity acts as a login tap, and every other key goes
        /// to the base handler.
        /// </summary>
        public override bool OnKeyUp(global::Android.Views.Keycode keyCode, KeyEvent e)
        {
            if (keyCode != global::Android.Views.Keycode.Enter)
                return base.OnKeyUp(keyCode, e);

            // Passing _loginButton makes OnClick match Resource.Id.loginButton, so it runs the
            // same toast, keyboard and command steps as a real tap.
            OnClick(_loginButton);
            // Returning true marks the Enter key as consumed.
            return true;
        }

        #endregion

        #region MvvmCross Lifecycle

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.MyBrinotroLoginActivity);

            _toolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbar);
            var forgotPasswordButton = FindViewById<MaterialButton>(Resource.Id.forgotPasswordButton);
            var logInHeaderTextView = FindViewById<global::Android.Widget.TextView>(Resource.Id.logInHeaderTextView);
            _emailLayout = FindViewById<ExtendedTextInputLayout>(Resource.Id.emailLayout);
            _email = FindViewById<TextInputEditText>(Resource.Id.email);
            _passwordLayout = FindViewById<ExtendedTextInputLayout>(Resource.Id.passwordLayout);
            _password = FindViewById<TextInputEditText>(Resource.Id.password);
            _loginButton = FindViewById<ExtendedButton>(Resource.Id.loginButton);

            // Sends the navigation tap to this activity, where OnClick handles it in the View.NoId
            // case.
            _toolbar.SetNavigationOnClickListener(this);
            forgotPasswordButton.Text = ViewModel.TextProvider.GetText("MaLogin.ForgotPasswordButton");
            logInHeaderTextView.Text = ViewModel.TextProvider.GetText("MaLogin.Header");
            _emailLayout.Hint = ViewModel.TextProvider.GetText("Fields.Placeholders.Email");
            _passwordLayout.Hint = ViewModel.TextProvider.GetText("Fields.Placeholders.Password");
            _loginButton.Text = ViewModel.TextProvider.GetText("Common.LogIn");

            _loginButton.AddLoader();
            _loginButton.SetOnClickListener(this);

            // The keys use nameof, so they follow any rename of the Email and Password properties.
            FormInputs = new Dictionary<string, View>
            {
                { nameof(ViewModel.Email), _emailLayout },
                { nameof(ViewModel.Password), _passwordLayout }
            };

            var bindingSet = CreateBindingSet();
            bindingSet.Bind(_email).For(x => x.Text).To(vm => vm.Email);
            bindingSet.Bind(_password).For(x => x.Text).To(vm => vm.Password);
            // Only PageStateType.Loading shows the button's loading state, and every other page
            // state maps to ButtonState.Default.
            bindingSet.Bind(_loginButton).For(x => x.State).To(vm => vm.State).WithConversion(new AnyExpressionConverter<PageStateType, ButtonState>(x => x == PageStateType.Loading ? ButtonState.Loading : ButtonState.Default));
            bindingSet.Bind(forgotPasswordButton).For(x => x.BindClick()).To(vm => vm.ForgotPasswordCommand);
            bindingSet.Apply();

            // The first stream yields true when either field is null or empty, and the button is
            // enabled only on false. For example, email "a@b" with an empty password yields true,
            // so the button is disabled. The other streams send focus and text events from both
            // fields to shared handlers, along with view-model failures.
            Subscriptions.AddRange(
                new IDisposable[]
                {
                    ViewModel
                        .WhenChanged(
                            x => x.Email,
                            x => x.Password,
                            (_, email, password) => string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)
                        )
                        .Subscribe(x => _loginButton.Enabled = !x),
                    Observable
                        .FromEventPattern<EventHandler<View.FocusChangeEventArgs>, View.FocusChangeEventArgs>(h => _email.FocusChange += h, h => _email.FocusChange -= h)
                        .Subscribe(x => OnTextFieldFocused((TextInputEditText)x.Sender)),
                    Observable
                        .FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(h => _email.TextChanged += h, h => _email.TextChanged -= h)
                        .Subscribe(x => OnTextFieldTextChanged((TextInputEditText)x.Sender)),
                    Observable
                        .FromEventPattern<EventHandler<View.FocusChangeEventArgs>, View.FocusChangeEventArgs>(h => _password.FocusChange += h, h => _password.FocusChange -= h)
                        .Subscribe(x => OnTextFieldFocused((TextInputEditText)x.Sender)),
                    Observable
                        .FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(h => _password.TextChanged += h, h => _password.TextChanged -= h)
                        .Subscribe(x => OnTextFieldTextChanged((TextInputEditText)x.Sender)),
                    Observable
                        .FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h, h => ViewModel.ViewInteraction.RequestedFailure -= h)
                        .Subscribe(e => OnViewInteractionFailure(e.EventArgs))
                }
            );
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs the base handling first, then toasts only the first validation message; First
        /// throws if ValidationResults is empty.
        /// </summary>
        protected override void OnValidationInteractionFailure(object sender, MvxValueEventArgs<ValidationInteractionResult> e)
        {
            base.OnValidationInteractionFailure(sender, e);
            ToastManager.ShowEndless(e.Value.ValidationResults.First().ErrorMessage);
        }

        /// <summary>
        /// Does not call the base implementation and only shows the reported error message as an
        /// endless toast.
        /// </summary>
        protected override void OnViewInteractionFailure(MvxValueEventArgs<BaseInteractionResult> e)
        {
            ToastManager.ShowEndless(e.Value.ErrorMessage);
        }

        /// <summary>
        /// Runs on both gaining and losing focus, because the subscription does not check HasFocus.
        /// It hides the toast and clears the error only on the field that raised the event.
        /// </summary>
        private void OnTextFieldFocused(TextInputEditText sender)
        {
            ToastManager.Hide();

            if (sender == _email)
            {
                _emailLayout.IsError = false;
                return;
            }

            if (sender == _password)
                _passwordLayout.IsError = false;
        }

        /// <summary>
        /// Works like OnTextFieldFocused but runs on every text change, including text written into
        /// the field by the Email and Password bindings.
        /// </summary>
        private void OnTextFieldTextChanged(TextInputEditText sender)
        {
            ToastManager.Hide();

            if (sender == _email)
            {
                _emailLayout.IsError = false;
                return;
            }

            if (sender == _password)
                _passwordLayout.IsError = false;
        }

        #endregion
    }
}
