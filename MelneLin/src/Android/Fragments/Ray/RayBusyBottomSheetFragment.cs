/*
 * Shows a cancelable bottom sheet for a busy Ray scanner, built on the layout named by
 * LayoutResourceId. The header, the message and both button captions are bound to translation
 * keys. The wait and connect buttons run WaitCommand and ConnectCommand on
 * RayScannerBusyViewModel.
 */
#nullable disable
using Android.OS;
using Android.Views;
using MelneLin.Android.Views.UiControls;
using MelneLin.Helpers;
using MelneLin.ViewModels.Ray;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MelneLin.Android.Helpers;

namespace MelneLin.Android.Fragments.Ray
{
    [MvxDialogFragmentPresentation(
        Cancelable = true
    )]
    public class RayBusyBottomSheetFragment : BottomSheetFragment<RayScannerBusyViewModel>
    {
        protected override int LayoutResourceId => Resource.Layout.fragment_ray_busy_bottom_sheet;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call supplies the view, and the views below are looked up in it by resource
            // id. The result is asserted non-null here, so a layout without these ids would
            // surface only when binding.
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var headerTitle = view!.FindViewById<TextView>(Resource.Id.scanner_busy_bottom_sheet_header);
            var message = view.FindViewById<TextView>(Resource.Id.scanner_busy_message);
            var waitButton = view!.FindViewById<ExtendedButton>(Resource.Id.scanner_busy_wait);
            var connectButton = view.FindViewById<ExtendedButton>(Resource.Id.scanner_busy_connect);

            // Every binding below is only collected in this set and takes effect once Apply is
            // called at the end.
            var bindingSet = CreateBindingSet();

            bindingSet.Bind(headerTitle)
                .For(x => x.Text)
                .ToTranslation("ScannerBusyBottomSheet.Header");

            bindingSet.Bind(message)
                .For(x => x.Text)
                .ToTranslation("RayBusyBottomSheet.Message");

            // Each button gets two bindings on the same view, one for its click command and one
            // for its translated caption.
            bindingSet.Bind(waitButton!)
                .For(x => x.BindClick())
                .To(vm => vm.WaitCommand);

            bindingSet.Bind(waitButton!)
                .For(x => x.Text)
                .ToTranslation("RayBusyBottomSheet.WaitButton");

            bindingSet.Bind(connectButton!)
                .For(x => x.BindClick())
                .To(vm => vm.ConnectCommand);

            bindingSet.Bind(connectButton!)
                .For(x => x.Text)
                .ToTranslation("RayBusyBottomSheet.ConnectButton");

            // Apply has to come after every Bind call, since bindings added to the set afterwards
            // would not be applied.
            bindingSet.Apply();

            return view;
        }
    }
}
