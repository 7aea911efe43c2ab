/*
 * Shows studio details on phones as a bottom sheet dialog. The sheet skips its collapsed state,
 * the subtitle is filled once from the view model's navigation parameter, and a recycler view
 * lists installation and subversion rows with a layout chosen per item. The adapter is created and
 * attached first, and only then is its ItemsSource bound to InstallationsCollection, so rows
 * appear once the binding set is applied.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.TemplateSelectors;
using MelneLin.ViewModels.Studio;
using Google.Android.Material.BottomSheet;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneLin.Android.Fragments;

namespace MelneLin.Android.Fragments.Studios
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class StudioDetailsPhoneFragment : BottomSheetFragment<StudioDetailsViewModel>, IPhoneView
    {
        protected override int LayoutResourceId => Resource.Layout.Fragment_StudioDetails;

        public override Dialog? OnCreateDialog(Bundle? savedInstanceState)
        {
            // The cast assumes the base builds a BottomSheetDialog; any other dialog type would
            // throw InvalidCastException here.
            var dialog = (BottomSheetDialog)base.OnCreateDialog(savedInstanceState)!;

            // With SkipCollapsed set, dragging the expanded sheet down dismisses it instead of
            // stopping it at the peek height.
            dialog.Behavior.SkipCollapsed = true;

            return dialog;
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState)!;

            var subtitle = view.FindViewById<TextView>(Resource.Id.studioSubtitle);
            var list = view.FindViewById<MvxRecyclerView>(Resource.Id.installationsListView);

            // The subtitle is assigned once rather than bound, so later changes to the navigation
            // parameter do not reach it.
            subtitle.Text = ViewModel.NavigationParameter.MajorVersion;

            // Selection has two steps: an item maps to a view type, and the view type maps to a
            // layout. For example, a StudioDetailsSubversionItem gives type 1 and so the
            // subversion layout, while any other item gives 0 and the installation layout.
            var adapter = new StudioDetailsListAdapter(BindingContext)
            {
                ItemTemplateSelector = new MultipleTemplateSelector<StudioDetailsBaseItem>(
                    x => x is StudioDetailsSubversionItem ? 1 : 0,
                    x => x == 1
                        ? Resource.Layout.Item_StudioDetailSubversion
                        : Resource.Layout.Item_StudioDetailInstallation)
            };

            list.SetAdapter(adapter);
            list.SetLayoutManager(new LinearLayoutManager(Activity));
            list.AddItemDecoration(new StudioDetailsListDividerItemDecoration(this.Activity!, 1)
            {
                Drawable = this.Activity!.GetDrawable(Resource.Drawable.divider_light_3dp)
            });

            var bindingSet = CreateBindingSet();

            bindingSet.Bind(adapter)
                .For("ItemsSource")
                .To(vm => vm.InstallationsCollection);

            bindingSet.Apply();

            return view;
        }
    }
}
