/*
 * Shows the same studio details as a floating dialog on tablets, with a back button bound to
 * NavigateBackCommand and the list bound to InstallationsCollection. Unlike the phone view, it
 * also manages a top divider over the list. A mediator links the list to that divider and
 * re-evaluates it once after setup and again whenever the content container reports a
 * configuration change. Each check is posted to the root view's queue, so it runs after work
 * already queued there.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Android.TemplateSelectors;
using MelneLin.ViewModels.Studio;
using Google.Android.Material.Button;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MelneLin.Android.Fragments;

namespace MelneLin.Android.Fragments.Studios
{
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class StudioDetailsTabletFragment : FloatingDialogFragment<StudioDetailsViewModel>, ITabletView
    {
        protected override int LayoutResourceId => Resource.Layout.Fragment_StudioDetails;

        public StudioDetailsTabletFragment()
            : base(SoftInput.StateAlwaysHidden)
        {
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var contentContainer = view.FindViewById<ConstraintLayout>(Resource.Id.contentContainer);
            var subtitle = view.FindViewById<TextView>(Resource.Id.studioSubtitle);
            var list = view.FindViewById<MvxRecyclerView>(Resource.Id.installationsListView);

            subtitle.Text = ViewModel.NavigationParameter.MajorVersion;

            // Each item maps straight to a layout: a StudioDetailsSubversionItem gets the
            // subversion row, and every other StudioDetailsBaseItem gets the installation row.
            var adapter = new StudioDetailsListAdapter(BindingContext)
            {
                ItemTemplateSelector = new MultipleTemplateSelector<StudioDetailsBaseItem>(x => x switch
                {
                    StudioDetailsSubversionItem => Resource.Layout.Item_StudioDetailSubversion,
                    _ => Resource.Layout.Item_StudioDetailInstallation
                })
            };

            list.SetAdapter(adapter);
            list.SetLayoutManager(new LinearLayoutManager(Activity));
            list.AddItemDecoration(new StudioDetailsListDividerItemDecoration(this.Activity!, Resources.GetDimensionPixelSize(Resource.Dimension.dim_16), 1)
            {
                Drawable = this.Activity!.GetDrawable(Resource.Drawable.divider_light_3dp)
            });

            // The mediator must exist before the first ShowDividersIfNeeded call below, because
            // the local function reads it through its closure.
            var recyclerViewsWithDividersMediator = new RecyclerViewWithDividersMediator(list, view.FindViewById(Resource.Id.topDivider));

            ShowDividersIfNeeded();

            // A configuration change can resize the dialog and change whether the list overflows,
            // so the divider is checked again.
            contentContainer.AddConfigChangedView(_ => ShowDividersIfNeeded());

            var bindingSet = CreateBindingSet();

            bindingSet.Bind(view.FindViewById<MaterialButton>(Resource.Id.back))
                .For(out_ => out_.BindClick())
                .To(vm => vm.NavigateBackCommand);

            bindingSet.Bind(adapter)
                .For("ItemsSource")
                .To(vm => vm.InstallationsCollection);

            bindingSet.Apply();

            return view;

            // C# allows a local function to be declared after the return. Posting defers the
            // mediator call until after work already queued on the view, such as a pending layout
            // pass.
            void ShowDividersIfNeeded()
            {
                view.Post(() =>
                {
                    recyclerViewsWithDividersMediator.ShowDividersIfNeeded();
                });
            }
        }
    }
}
