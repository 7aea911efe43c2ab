/*
 * Abstract base for bottom sheets that share the fragment_bottom_sheet layout. After the base
 * class inflates the layout, it looks up the image, header, message and button and stores them in
 * public properties. Subclasses call base.OnCreateView first and then fill or bind these views.
 * The properties stay null until then.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Views.UiControls;
using MvvmCross.ViewModels;

namespace MelneLin.Android.Fragments.Common;

public abstract class CommonBottomSheetFragment<TViewModel> : BottomSheetFragment<TViewModel>
    where TViewModel : MvxViewModel
{
    public ImageView Image { get; set; }

    public TextView Header { get; set; }

    public TextView Message { get; set; }

    public ExtendedButton Button { get; set; }

    protected override int LayoutResourceId => Resource.Layout.fragment_bottom_sheet;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);
        // These assignments need the view inflated by the base call on the line above.
        Image = view.FindViewById<ImageView>(Resource.Id.image);
        Header = view.FindViewById<TextView>(Resource.Id.header);
        Message = view.FindViewById<TextView>(Resource.Id.message);
        Button = view.FindViewById<ExtendedButton>(Resource.Id.button);
        return view;
    }
}
