/*
 * Shows a bottom sheet after a failed social sign-in, with a register button and a cancel button.
 * The header and message are chosen from the error code in the navigation parameter and computed
 * once when the view is created. The button labels and actions come from MvvmCross bindings, all
 * applied together at the end.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using ReactiveUI;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Binding.BindingContext;
using MelneLin.Android.Helpers;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Auth
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class SocialAuthErrorPhoneFragment : BottomSheetFragment<SocialAuthErrorViewModel>,
        IPhoneView
    {
        protected override int LayoutResourceId => Resource.Layout.fragment_social_auth_error;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            TextView headerTextView = view.FindViewById<TextView>(Resource.Id.social_auth_error_header);
            TextView subheaderTextView = view.FindViewById<TextView>(Resource.Id.social_auth_error_subheader);
            MaterialButton registerOnMaButton = view.FindViewById<MaterialButton>(Resource.Id.social_auth_error_register_button);
            MaterialButton cancelButton = view.FindViewById<MaterialButton>(Resource.Id.social_auth_error_cancel_button);

            // The social type's ToString result fills the placeholder in the provider and common
            // texts. The no-account texts do not use it.
            string socialTypeString = ViewModel.NavigationParameter.SocialType.ToString();
            // Error code 1 selects the no-account texts, 2 the provider texts, and any other code
            // the common texts. For example, code 5 gives the common header formatted with the
            // social type.
            headerTextView.Text = ViewModel.NavigationParameter.ErrorCode switch
            {
                1 => ViewModel.TextProvider.GetText("SocialAuthError.NoMaAccount.Header"),
                2 => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.ProviderError.Header"), socialTypeString),
                _ => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.Common.Header"), socialTypeString)
            };
            // Uses the same three-way choice as the header, so the header and message always come
            // from the same case.
            subheaderTextView.Text = ViewModel.NavigationParameter.ErrorCode switch
            {
                1 => ViewModel.TextProvider.GetText("SocialAuthError.NoMaAccount.Message"),
                2 => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.ProviderError.Message"), socialTypeString),
                _ => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.Common.Message"), socialTypeString)
            };

            MvxFluentBindingDescriptionSet<IMvxFragmentView<SocialAuthErrorViewModel>, SocialAuthErrorViewModel> bindingSet = CreateBindingSet();
            // Each button gets two independent bindings: one for its click command and one for its
            // label from a translation key.
            bindingSet.Bind(registerOnMaButton)
                .For(x => x.BindClick())
                .To(vm => vm.RegisterOnMyBrinotroCommand);

            bindingSet.Bind(registerOnMaButton)
                .For(x => x.Text)
                .ToTranslation("SocialAuthError.RegisterOnMaButton");

            // Cancel is bound to the same back-navigation command that the other dialogs use for
            // their back and close buttons.
            bindingSet.Bind(cancelButton)
                .For(x => x.BindClick())
                .To(vm => vm.NavigateBackCommand);

            bindingSet.Bind(cancelButton)
                .For(x => x.Text)
                .ToTranslation("Common.Cancel");

            bindingSet.Apply();

            return view;
        }
    }
}
