/*
 * Phone version of the info dialog, shown as a cancelable bottom sheet. The navigation parameter
 * supplies the icon type, title, message and button text, and these are assigned once. The
 * message's visibility is then bound to the Message value, and the button runs ButtonCommand.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Common;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Common;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class InfoDialogPhoneFragment : BottomSheetFragment<InfoDialogViewModel>, IPhoneView
{
    protected override int LayoutResourceId => Resource.Layout.fragment_info_dialog_phone;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);
        var image = view.FindViewById<ImageView>(Resource.Id.image);
        var header = view.FindViewById<TextView>(Resource.Id.header);
        var message = view.FindViewById<TextView>(Resource.Id.message);
        var button = view.FindViewById<Button>(Resource.Id.button_info);

        // Success, Error and Warning map to the checkmark, error and warning drawables. The switch
        // has no discard arm, so any other Type value throws SwitchExpressionException.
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

        // The message text is set directly above, but its visibility is bound to Message through
        // IsNotNullConverter.
        set.Bind(message)
            .For(x => x.BindVisible())
            .To(vm => vm.NavigationParameter.Message)
            .WithConversion<IsNotNullConverter>();

        // ButtonCommand is the only action bound here, and the cancelable presentation lets the
        // sheet also be dismissed without it.
        set.Bind(button)
            .For(x => x.BindClick())
            .To(vm => vm.ButtonCommand);

        set.Apply();

        return view;
    }
}
