/*
 * Shows a password-reset form that can be opened from a verified web link. The two password fields
 * bind two-way to the view model, and the button runs the change-password command while showing a
 * loader whenever the page state is Loading. Reactive subscriptions hide the toast and clear a
 * field's error flag on focus or text changes, and pass view-model failure interactions to
 * OnViewInteractionFailure. When the launching intent carries a query, the reset token is read
 * from it and handed to the view model once bindings and subscriptions are set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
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
using Google.Android.Material.TextField;

namespace MelneLin.Android.Activities.Auth
{
	/// <summary>
	/// The listed configuration changes, rotation and keyboard among them, do not recreate the
	/// activity, so OnCreate and its subscriptions are not rebuilt for them, and AdjustResize
	/// shrinks the form when the keyboard opens.
	/// </summary>
	[Activity(ScreenOrientation = ScreenOrientation.FullUser, ConfigurationChanges = ConfigChanges.SmallestScreenSize | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard, Exported = true, WindowSoftInputMode = SoftInput.AdjustResize)]
	[IntentFilter(new[] { Intent.ActionView }, DataSchemes = new[] { "https", "http" }, DataHost = "account.example", DataPathPrefix = "/password/edit", Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, AutoVerify = true)]
	[MvxActivityPresentation]
	public class ResetPasswordActivity : FormActivity<ResetPasswordViewModel>
	{
		private ExtendedTextInputLayout _newPasswordLayout;
		private TextInputEditText _newPassword;
		private ExtendedTextInputLayout _confirmPasswordLayout;
		private TextInputEditText _confirmPassword;
		
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// SetContentView must run before every FindViewById below, or those lookups return
			// null.
			SetContentView(Resource.Layout.fragment_reset_password);

			Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);

			var description = FindViewById<TextView>(Resource.Id.description);
			_newPasswordLayout = FindViewById<ExtendedTextInputLayout>(Resource.Id.newPasswordLayout);
			_newPassword = FindViewById<TextInputEditText>(Resource.Id.tvNewPassword);
			_confirmPasswordLayout = FindViewById<ExtendedTextInputLayout>(Resource.Id.confirmPasswordLayout);
			_confirmPassword = FindViewById<TextInputEditText>(Resource.Id.tvConfirmPassword);
			
			var changePassword = FindViewById<ExtendedButton>(Resource.Id.btnChangePassword);

			description.Text = ViewModel.TextProvider.GetText("ResetPassword.Header");
			_newPasswordLayout.Hint = ViewModel.TextProvider.GetText("ResetPassword.NewPassword");
			_confirmPasswordLayout.Hint = ViewModel.TextProvider.GetText("ResetPassword.Confirm");
			changePassword.Text = ViewModel.TextProvider.GetText("ResetPassword.Button");

			changePassword.AddLoader();
			
			// The toast and keyboard are dismissed before the command starts, and ExecuteAsync is
			// not awaited, so the handler returns at once.
			changePassword.SetOnClickListener(new DefaultClickListener(_ =>
			{
				ToastManager.Hide();
				this.HideKeyboard();
				ViewModel.ChangePasswordCommand.ExecuteAsync();
			}));
			
			// The keys are built with nameof, so they follow any renaming of the view-model
			// properties.
			FormInputs = new Dictionary<string, View>()
			{
				{ nameof(ViewModel.NewPassword), _newPasswordLayout },
				{ nameof(ViewModel.ConfirmPassword), _confirmPasswordLayout },
			};
		
			var set = CreateBindingSet();
		
			set.Bind(_newPassword)
				.For(x => x.Text)
				.To(vm => vm.NewPassword);

			set.Bind(_confirmPassword)
				.For(x => x.Text)
				.To(vm => vm.ConfirmPassword);

			set.Bind(changePassword)
				.For(v => v.BindClick())
				.To(vm => vm.ChangePasswordCommand);
			
			// The state is converted for the button: Loading becomes ButtonState.Loading, and any
			// other page state becomes ButtonState.Default.
			set.Bind(changePassword)
				.For(x => x.State)
				.To(vm => vm.State)
				.WithConversion(
					new AnyExpressionConverter<PageStateType, ButtonState>(x => x == PageStateType.Loading ? ButtonState.Loading : ButtonState.Default)
				);

			// Apply activates every binding declared on the set above.
			set.Apply();

			// The button stays disabled while NewPassword or ConfirmPassword is null or empty.
			Subscriptions.AddRange(new[]
			{
				ViewModel.WhenChanged(x => x.NewPassword, x => x.ConfirmPassword,
					(_, newPassword, confirmPassword) => string.IsNullOrEmpty(newPassword) || string.IsNullOrEmpty(confirmPassword)).Subscribe(x =>
				{
					// The flag is true when either field is empty: for example, "abc" with ""
					// gives true, so Enabled is false.
					changePassword.Enabled = !x;
				}),
				Observable.FromEventPattern<EventHandler<View.FocusChangeEventArgs>, View.FocusChangeEventArgs>(h => _newPassword.FocusChange += h, h => _newPassword.FocusChange -= h).Subscribe(x => OnTextFieldEvent(x.Sender)),
				Observable.FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(h => _newPassword.TextChanged += h, h => _newPassword.TextChanged -= h).Subscribe(x => OnTextFieldEvent(x.Sender)),
				Observable.FromEventPattern<EventHandler<View.FocusChangeEventArgs>, View.FocusChangeEventArgs>(h => _confirmPassword.FocusChange += h, h => _confirmPassword.FocusChange -= h).Subscribe(x => OnTextFieldEvent(x.Sender)),
				Observable.FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(h => _confirmPassword.TextChanged += h, h => _confirmPassword.TextChanged -= h).Subscribe(x => OnTextFieldEvent(x.Sender)),

				Observable.FromEventPattern<EventHandler<MvvmCross.Base.MvxValueEventArgs<BaseInteractionResult>>, MvvmCross.Base.MvxValueEventArgs<BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h, h => ViewModel.ViewInteraction.RequestedFailure -= h).Subscribe(e => OnViewInteractionFailure(e.EventArgs)),
			});
			
			// With no intent data or an empty query, Prepare is skipped and the view model gets no
			// reset token.
			if (!string.IsNullOrEmpty(Intent?.Data?.Query))
			{
				ViewModel.Prepare(AppLinksHelper.GetResetPasswordTokenFromUriQuery(Intent.Data.Query));
			}
		}
		
		// The base handling runs first, and then only the first validation message is shown, in a
		// toast that stays until Hide is called; First throws if ValidationResults is empty.
		protected override void OnValidationInteractionFailure(object sender, MvvmCross.Base.MvxValueEventArgs<ValidationInteractionResult> e)
		{
			base.OnValidationInteractionFailure(sender, e);
			ToastManager.ShowEndless(
				e.Value.ValidationResults.First().ErrorMessage);
		}
		
		
		// The sender is compared by reference with the two edit texts; for any other sender, only
		// the toast is hidden.
		private void OnTextFieldEvent(object sender)
		{
			ToastManager.Hide();
			if (sender == _newPassword)
			{
				_newPasswordLayout.IsError = false;
				return;
			}

			if (sender == _confirmPassword)
			{
				_confirmPasswordLayout.IsError = false;
				return;
			}
		}
	}
}
