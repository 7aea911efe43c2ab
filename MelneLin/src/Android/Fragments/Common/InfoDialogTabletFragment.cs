/*
 * Tablet version of the info dialog, shown as a cancelable floating dialog with the soft keyboard
 * kept hidden. It fills the icon, title, message and button text from the navigation parameter in
 * the same way as the phone version. It also binds a close icon to NavigateBackCommand. The info
 * button is an ExtendedButton bound to ButtonCommand.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Common;
using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Common;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class InfoDialogTabletFragment : FloatingDialogFragment<InfoDialogViewModel>, ITabletView
{
    /// <summary>
    /// StateAlwaysHidden tells the base dialog to keep the keyboard closed.
    /// </summary>
    public InfoDialogTabletFragment() : base(SoftInput.StateAlwaysHidden)
    {
    }

    protected override int LayoutResourceId => Resource.Layout.fragment_info_dialog_phone;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);
        var image = view.FindViewById<ImageView>(Resource.Id.image);
        var header = view.FindViewById<TextView>(Resource.Id.header);
        var message = view.FindViewById<TextView>(Resource.Id.message);
        var button = view.FindViewById<ExtendedButton>(Resource.Id.button_info);

        // Only the three listed InfoDialogType values have an icon. Any other value makes this
        // switch throw SwitchExpressionException.
        image.SetImageResource(ViewModel.NavigationParameter.Type switch
        {
            InfoDialogType.Success => Resource.Drawable.ic_checkmark,
            InfoDialogType.Error => Resource.Drawable.ic_error,
            InfoDialogType.Warning => Resource.Drawable.ic_warning
        });

        header.Text = ViewModel.NavigationParameter.Title;
        message.Text = ViewModel.NavigationParameter.Message;
        button.Text = ViewModel.NavigationParameter.ButtonText;

        var set = CreateBindingSet();

        // The close icon is looked up inline because it is only needed for this binding. Tapping
        // it runs NavigateBackCommand, which is separate from ButtonCommand.
        set.Bind(view.FindViewById<MaterialButton>(Resource.Id.close_icon))
            .For(x => x.BindClick())
            .To(vm => vm.NavigateBackCommand);

        // Visibility follows Message through IsNotNullConverter, while the text itself was
        // assigned once above.
        set.Bind(message)
            .For(x => x.BindVisible())
            .To(vm => vm.NavigationParameter.Message)
            .WithConversion<IsNotNullConverter>();

        set.Bind(button)
            .For(x => x.BindClick())
            .To(vm => vm.ButtonCommand);

        set.Apply();

        return view;
    }
}
