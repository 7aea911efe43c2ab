/*
 * Shows a portrait-only list of preview images from the view model, with a placeholder skeleton
 * list while the page is loading. OnCreate inflates the layout and sets the toolbar title from the
 * view model's text provider. It then pairs the real adapter with a skeleton adapter through a
 * mediator and binds loading state, items and item taps to the view model.
 */
using MelneLin.Android.Adapters;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Ray;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Activities.Ray
{
    using AndroidX.RecyclerView.Widget;
    
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class RayPreviewResultsActivity : BaseActivity<RayPreviewResultsViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            SetContentView(Resource.Layout.RayPreviewResultsLayout);
            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
            // ViewModel is read here, so this line must stay after base.OnCreate.
            Toolbar.Title = ViewModel.TextProvider.GetText("Ray.PreviewResults.Title");

            var recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.recycler_view);
            
            var adapter = new RayPreviewResultsAdapter(BindingContext) {ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.RayPreviewResultsItemTemplate)};
            // The mediator takes the recycler view and both adapters; its IsSkeleton flag is bound
            // below.
            var skeletonRecyclerViewMediator = new SkeletonRecyclerViewMediator(recyclerView, new RayPreviewResultsSkeletonAdapter(), adapter);

            // A LinearLayoutManager built with only a context lays items out vertically.
            var lm = new LinearLayoutManager(this);
            recyclerView.SetLayoutManager(lm);

            var bindingSet = CreateBindingSet();

            // The converter maps PageStateType.Loading to true and every other state to false, so
            // the skeleton flag follows loading only.
            bindingSet.Bind(skeletonRecyclerViewMediator)
                      .For(x => x.IsSkeleton)
                      .To(vm => vm.State)
                      .WithConversion(new AnyExpressionConverter<PageStateType, bool>(x => x == PageStateType.Loading), null);
            bindingSet.Bind(adapter)
                      .For(x => x.ItemsSource)
                      .To(vm => vm.PreviewImageItems);
            bindingSet.Bind(adapter)
                      .For(x => x.ItemClick)
                      .To(vm => vm.PreviewImageTapCommand);
            // None of the bindings declared above take effect until Apply runs.
            bindingSet.Apply();
        }
    }
}
