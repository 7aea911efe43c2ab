/*
 * Shows the about text in a bottom sheet on phones. The base class creates the dialog, which is
 * then set to skip its collapsed state. The base class also inflates the view. The header is
 * filled once from the view model's text provider. The about text is bound so it follows the view
 * model, with the app name and version in front of it.
 */
using System.Text;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.BottomSheet;
using Xamarin.Essentials;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Views;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Converters;
using MelneLin.Helpers;
using MelneLin.ViewModels.About;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.About
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class AboutPhoneFragment : BottomSheetFragment<AboutViewModel>,
        IPhoneView
    {
        protected override int LayoutResourceId => Resource.Layout.fragment_about_phone;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            BottomSheetDialog dialog = (BottomSheetDialog)base.OnCreateDialog(savedInstanceState);
            // With the collapsed state skipped, dragging the sheet down hides it instead of
            // stopping at a peek height.
            dialog.Behavior.SkipCollapsed = true;
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            TextView headerTextView = view.FindViewById<TextView>(Resource.Id.about_header);
            TextView aboutTextView = view.FindViewById<TextView>(Resource.Id.about_text);
            // Assigned directly rather than bound, so the header keeps the text it had when the
            // view was created.
            headerTextView.Text = ViewModel.TextProvider.GetText("About.Header");

            MvxFluentBindingDescriptionSet<IMvxFragmentView<AboutViewModel>, AboutViewModel> bindingSet =
                CreateBindingSet();

            // The converter builds the app name, a space and the version string, then appends the
            // bound text followed by a line terminator.
            bindingSet.Bind(aboutTextView)
                .For(x => x.Text)
                .To(vm => vm.AboutAppText)
                .WithConversion(new AnyExpressionConverter<string, string>(x => 
                    new StringBuilder(AppInfo.Name + " " + AppInfo.VersionString)
                        .AppendLine(x).ToString()));

            // None of the bindings described above update the view until Apply runs.
            bindingSet.Apply();

            return view;
        }
    }
}
