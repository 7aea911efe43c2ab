/*
 * Makes a bottom sheet dialog fill the full screen height. The dialog is built with collapsing
 * skipped and this fragment registered as its show listener. When the dialog appears, OnShow
 * stretches the sheet's container view to match its parent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MelneLin.Android.Helpers;
using IDialogInterface = Android.Content.IDialogInterface;

namespace MelneLin.Android.Fragments
{
    public abstract class BottomSheetFullScreenFragment<TViewModel> : BottomSheetFragment<TViewModel>, IDialogInterfaceOnShowListener
        where TViewModel : MvvmCross.ViewModels.MvxViewModel
    {
        public void OnShow(IDialogInterface dialog)
        {
            // design_bottom_sheet is the container the Material dialog wraps the content in; the
            // dialogView! below assumes it is found.
            var dialogView = ((Google.Android.Material.BottomSheet.BottomSheetDialog)dialog).FindViewById<View>(Resource.Id.design_bottom_sheet);
            var layoutParams = dialogView!.LayoutParameters;
            // The new height only takes effect once the params are assigned back to the view.
            layoutParams!.Height = ViewGroup.LayoutParams.MatchParent;

            dialogView.LayoutParameters = layoutParams;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = (Google.Android.Material.BottomSheet.BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
            // With SkipCollapsed set, the sheet goes straight from expanded to hidden when dragged
            // down.
            dialog.Behavior.SkipCollapsed = true;
            dialog.SetOnShowListener(this);

            return dialog;
        }
    }
}
