/*
 * Shows a social login error as a cancelable floating dialog on tablets, with the soft keyboard
 * kept hidden. The header and message are picked once from the navigation parameter's ErrorCode
 * and SocialType. The close icon is bound to NavigateBackCommand. The register button gets
 * translated text and is bound to RegisterOnMyBrinotroCommand.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Views.UiControls;
using MelneLin.Helpers;
using MelneLin.ViewModels.Auth;
using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Auth;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class SocialAuthErrorTabletFragment : FloatingDialogFragment<SocialAuthErrorViewModel>, ITabletView
{
    /// <summary>
    /// Passing SoftInput.StateAlwaysHidden to the base keeps the keyboard closed while this dialog
    /// is open.
    /// </summary>
    public SocialAuthErrorTabletFragment() : base(SoftInput.StateAlwaysHidden)
    {
    }

    protected override int LayoutResourceId => Resource.Layout.fragment_social_auth_error_tablet;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);
        var button = view.FindViewById<MaterialButton>(Resource.Id.close_icon);
        var registerButton = view.FindViewById<ExtendedButton>(Resource.Id.button_register);

        var set = CreateBindingSet();

        // As on the phone, the error code from the navigation parameter picks the texts, and the
        // social type name is formatted into them for every code except 1.
        var socialTypeString = ViewModel.NavigationParameter.SocialType.ToString();
        // Trace: ErrorCode 2 with SocialType Google gives the ProviderError header with "Google"
        // passed to string.Format as argument 0. Code 1 uses the NoMaAccount text with nothing
        // formatted into it. Any other code, such as 0 or 7, falls through to the Common text.
        view.FindViewById<TextView>(Resource.Id.header).Text = ViewModel.NavigationParameter.ErrorCode switch
        {
            1 => ViewModel.TextProvider.GetText("SocialAuthError.NoMaAccount.Header"),
            2 => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.ProviderError.Header"), socialTypeString),
            _ => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.Common.Header"), socialTypeString)
        };

        // The message follows the same three-way choice as the header, so the two always come from
        // the same error group.
        view.FindViewById<TextView>(Resource.Id.message).Text = ViewModel.NavigationParameter.ErrorCode switch
        {
            1 => ViewModel.TextProvider.GetText("SocialAuthError.NoMaAccount.Message"),
            2 => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.ProviderError.Message"), socialTypeString),
            _ => string.Format(ViewModel.TextProvider.GetText("SocialAuthError.Common.Message"), socialTypeString)
        };

        set.Bind(button)
            .For(x => x.BindClick())
            .To(vm => vm.NavigateBackCommand);

        // Unlike the header and message, the register label comes from a translation binding
        // rather than a one-time assignment.
        set.Bind(registerButton).For(x => x.Text).ToTranslation("SocialAuthError.RegisterOnMaButton");

        set.Bind(registerButton)
            .For(x => x.BindClick())
            .To(vm => vm.RegisterOnMyBrinotroCommand);
        
        set.Apply();

        return view;
    }
}
