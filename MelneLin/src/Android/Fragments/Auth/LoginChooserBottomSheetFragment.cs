/*
 * Builds the login chooser bottom sheet, shown as a cancelable dialog. The base class inflates the
 * layout first, then the five views are looked up in it. Two labels get fixed text from the text
 * provider, and the four buttons are bound to commands. The first button goes to
 * MyBrinotroLoginCommand, while the other three share SocialAuthCommand and differ only in the
 * SocialAuthType passed as parameter.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneLin.Definitions.Types;
using MelneLin.ViewModels.Auth;
using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross;
using MvvmCross.Base;
using MelneLin.Helpers;

namespace MelneLin.Android.Fragments.Auth;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class LoginChooserBottomSheetFragment : BottomSheetFragment<LoginChooserViewModel>
{
    protected override int LayoutResourceId => Resource.Layout.fragment_login_chooser;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // The base call inflates LayoutResourceId, so every FindViewById below depends on it
        // running first.
        var view = base.OnCreateView(inflater, container, savedInstanceState);
        var buttonMyBrinotro = view.FindViewById<MaterialButton>(Resource.Id.button_myartec);
        var textWithOr = view.FindViewById<TextView>(Resource.Id.text_with_or);
        var buttonTwitter = view.FindViewById<MaterialButton>(Resource.Id.button_twitter);
        var buttonFacebook = view.FindViewById<MaterialButton>(Resource.Id.button_facebook);
        var buttonGoogle = view.FindViewById<MaterialButton>(Resource.Id.button_google);
        
        // These texts are assigned once when the view is created, not bound, so they will not
        // follow later changes in the view model.
        buttonMyBrinotro.Text = ViewModel.TextProvider.GetText("LoginChooser.LogInWithMa");
        textWithOr.Text = ViewModel.TextProvider.GetText("LoginChooser.OrHint");

        var set = CreateBindingSet();

        set.Bind(buttonMyBrinotro)
            .For(x => x.BindClick())
            .To(vm => vm.MyBrinotroLoginCommand);

        // All three social buttons run the same command, and the CommandParameter tells it which
        // provider to use, for example Twitter here.
        set.Bind(buttonTwitter)
            .For(x => x.BindClick())
            .To(vm => vm.SocialAuthCommand)
            .CommandParameter(SocialAuthType.Twitter);

        set.Bind(buttonFacebook)
            .For(x => x.BindClick())
            .To(vm => vm.SocialAuthCommand)
            .CommandParameter(SocialAuthType.Facebook);

        set.Bind(buttonGoogle)
            .For(x => x.BindClick())
            .To(vm => vm.SocialAuthCommand)
            .CommandParameter(SocialAuthType.Google);

        // None of the click bindings above take effect until Apply is called on the set.
        set.Apply();

        return view;
    }
}
