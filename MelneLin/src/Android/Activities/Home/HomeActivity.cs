/*
 * Builds the home screen: a horizontal list of scanners, a software list that shows skeleton
 * placeholders while it loads, and a support section with help and idea cards plus a badge. Nearly
 * everything is wired to HomeViewModel through one MvvmCross binding set applied near the end of
 * OnCreate, and a ReactiveUI subscription drives the empty-scanners view. On screens that are not
 * compact-width, the software list becomes a grid, and local functions resize views and
 * support-title margins after the first layout pass and on configuration changes, because the
 * activity handles rotation itself instead of being recreated. Compact screens use a plain
 * vertical list and only position the badge.
 */
namespace MelneLin.Android.Activities.Home
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;

    using Adapters;

    using AndroidX.ConstraintLayout.Widget;
    using AndroidX.Core.Widget;
    using AndroidX.RecyclerView.Widget;

    using Helpers;
    using MelneLin.Helpers;

    using MelneLin.Definitions.Types;

    using MvvmCross;
    using MvvmCross.DroidX.RecyclerView.ItemTemplates;
    using MvvmCross.Converters;
    using MvvmCross.Platforms.Android.Binding;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using MvvmCross.ViewModels;

    using MvxPresentations;

    using ReactiveUI;

    using Services.Interfaces;

    using Views.UiControls;

    using Decorations;

    using Converters;

    using MelneLin.ViewModels.Home;
    using MelneLin.ViewModels.Studio;

    using Android;
    using AndroidX.ConstraintLayout.Helper.Widget;
    using global::Android.App;
    using global::Android.Content.PM;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;
    using Google.Android.Material.Button;
    using MvvmCross.DroidX.RecyclerView;
    using Views.Common;

    [MvxRootActivityPresentation]
    [Activity(
        ScreenOrientation = ScreenOrientation.FullUser,
            ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout |
                ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize |
                ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class HomeActivity : BaseActivity<MelneLin.ViewModels.Home.HomeViewModel>
    {
        /// <summary>
        /// Held in a field so that AdjustViews can reattach the same adapter after a configuration
        /// change.
        /// </summary>
        private HomeScannersAdapter? _scannersAdapter;

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_home);
            // The permissions service is resolved from the MvvmCross IoC container on each
            // OnCreate.
            Mvx.IoCProvider!.Resolve<IPlatformPermissionsService>().RequestPushNotificationsPermissionIfNeeded();

            ShouldMonitorNetworkConnection = true;

            Snackbar = FindViewById<CustomSnackbar>(Resource.Id.snackbar)!;
            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar)!;
            // The menu icon's click is bound to MenuTapCommand further down.
            Toolbar.SetNavigationIcon(Resource.Drawable.icn_menu);

            var swipeRefreshLayout = FindViewById<MvvmCross.DroidX.MvxSwipeRefreshLayout>(
                Resource.Id.home_swipe_refresh_layout)!;

            var scannersTitle = FindViewById<TextView>(Resource.Id.scanners_header)!;
            var noScannersView = FindViewById<ConstraintLayout>(Resource.Id.no_scanners_view)!;
            var addNewScannerConnectionButton = FindViewById<MaterialButton>(Resource.Id.connect)!;
            var scannersCollection = FindViewById<MvxRecyclerView>(Resource.Id.scanners_collection)!;

            var softwareTitle = FindViewById<TextView>(Resource.Id.software_header)!;
            var softwareList = FindViewById<MvxRecyclerView>(Resource.Id.software_list)!;

            var supportHelp = FindViewById<ConstraintLayout>(Resource.Id.support_help)!;
            var supportIdea = FindViewById<ConstraintLayout>(Resource.Id.support_idea)!;
            var supportHelpBadge = FindViewById<BadgeView>(Resource.Id.support_help_badge)!;

            var contentLayout = FindViewById<ConstraintLayout>(Resource.Id.content)!;

            // Each skeleton overlay is returned so that its visibility can be bound to the
            // ZendeskInfoLoading flag below.
            var supportHelpSkeleton = supportHelp.AddSkeleton();
            var supportIdeaSkeleton = supportIdea.AddSkeleton();

            _scannersAdapter = new((IMvxAndroidBindingContext)BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.item_home_scanner),
            };

            scannersCollection.SetAdapter(_scannersAdapter);
            // Scanners scroll horizontally; the decoration below uses orientation 0, which is
            // RecyclerView's horizontal constant, to space items along that axis.
            scannersCollection.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
            scannersCollection.AddItemDecoration(new ItemSeparatorDecoration(
                Resources!.GetDimensionPixelSize(Resource.Dimension.home_scanner_item_content_margin_horizontal),
                orientation: 0
            ));

            // Two placeholder rows stand in for the software list until the mediator bound below
            // swaps in the real adapter.
            var softwareSkeletonAdapter = new SkeletonAdapter(
                Resource.Layout.item_home_software_skeleton,
                2
                );

            // Items of type Cloud get the cloud layout, and every other type falls back to the
            // default software layout.
            var softwareItemsAdapter = new HomeSoftwareAdapter((IMvxAndroidBindingContext)BindingContext)
            {
                ItemTemplateSelector = new TemplateSelectors.MultipleTemplateSelector<SoftwareItemViewModel>
                    (item => (item.Type == SoftwareType.Cloud) ? Resource.Layout.item_home_software_cloud
                    : Resource.Layout.item_home_software_defalut)
            };

            if (!IsCompactSmallestWidth)
            {
                var titleIdeaSupport = FindViewById(Resource.Id.support_idea_title)!;
                var titleHelpSupport = FindViewById<TextView>(Resource.Id.support_help_title)!;
                var softwareSupportFlow = FindViewById<Flow>(Resource.Id.software_support_flow)!;
                var scroll = FindViewById<NestedScrollView>(Resource.Id.scroll)!;

                var gridSoftwareColumnWidth = Resources!.GetDimensionPixelSize(
                    Resource.Dimension.grid_home_software_column_width
                );

                // The margin from the inflated layout is captured before any adjustment runs.
                // Landscape adjustments are added onto the current margin, so returning to
                // portrait restores this stored value.
                var supportTitlePortraitTopMargin = ((ViewGroup.MarginLayoutParams)titleIdeaSupport.LayoutParameters!)
                    .TopMargin;
                // A default software item is inflated detached and measured with Unspecified
                // specs, which gives its natural height without a parent constraining it.
                var supportViewForMeasurement = LayoutInflater.FromContext(this)!
                    .Inflate(Resource.Layout.item_home_software_defalut, null, false)!;
                var supportViewMeasuringSpecification = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                supportViewForMeasurement.Measure(supportViewMeasuringSpecification, supportViewMeasuringSpecification);
                // Multiply by 2 to determine the height, as there are two rows in the container of the support section
                var preferredSupportLandscapeHeight = (supportViewForMeasurement.MeasuredHeight * 2)
                    + gridSoftwareColumnWidth;

                // The span count comes from a resource that can differ per configuration, so
                // AdjustViews reads it again after each change.
                var gridLayoutManager = new GridLayoutManager(this, Resources.GetInteger(Resource.Integer.grid_span_count), LinearLayoutManager.Vertical, false);

                // Re-reads every configuration-dependent dimension and integer. These are needed
                // because the activity keeps running through rotation rather than being rebuilt
                // with new resources.
                void AdjustViews()
                {
                    scannersCollection.LayoutParameters!.Height = Resources!.GetDimensionPixelSize(
                        Resource.Dimension.home_scanner_item_height_with_spacing);
                    gridLayoutManager.SpanCount = Resources.GetInteger(Resource.Integer.grid_span_count);
                    // Item offsets are cached, so the grid decoration must recompute them once the
                    // span count changes.
                    softwareList.InvalidateItemDecorations();
                    // Setting the same adapter again makes the RecyclerView discard and recreate
                    // its item views, so they take the new item height.
                    scannersCollection.SetAdapter(_scannersAdapter);
                    scroll.SetPadding(scroll.PaddingLeft,
                        Resources.GetDimensionPixelSize(Resource.Dimension.container_padding_top_expanded),
                        scroll.PaddingRight, scroll.PaddingBottom);
                    softwareSupportFlow.SetMaxElementsWrap(Resources.GetInteger(Resource.Integer.software_support_flow_max_elements_wrap));
                }

                // Portrait restores the captured margin. Landscape shifts both titles by the gap
                // between the preferred height and the idea card's actual height, clamped at 0.
                void AdjustSupportTitleMargins()
                {
                    var titleIdeaLayoutParams = (ViewGroup.MarginLayoutParams)titleIdeaSupport.LayoutParameters!;
                    var titleHelpLayoutParams = (ViewGroup.MarginLayoutParams)titleHelpSupport.LayoutParameters!;

                    if (this.IsPortrait())
                    {
                        titleIdeaLayoutParams.TopMargin = titleHelpLayoutParams.TopMargin =
                            supportTitlePortraitTopMargin;
                    }
                    else
                    {
                        // For example, with a preferred height of 416 and a card height of 380,
                        // the offset is 36, so an 8px margin becomes 44. With a card height of
                        // 500, the offset is -84, and max(8-84, 0) gives 0.
                        var additionalVerticalOffset = preferredSupportLandscapeHeight - supportIdea.Height;

                        titleIdeaLayoutParams.TopMargin =
                            Math.Max(titleIdeaLayoutParams.TopMargin + additionalVerticalOffset, 0);
                        titleHelpLayoutParams.TopMargin =
                            Math.Max(titleHelpLayoutParams.TopMargin + additionalVerticalOffset, 0);
                    }

                    // Assigning the layout params back makes the views request a new layout with
                    // the changed margins.
                    titleIdeaSupport.LayoutParameters = titleIdeaLayoutParams;
                    titleHelpSupport.LayoutParameters = titleHelpLayoutParams;
                }

                // Run once at creation so the initial state goes through the same code path as
                // later configuration changes.
                AdjustViews();

                // The decoration receives the layout manager so it can follow the current span
                // count.
                softwareList.AddItemDecoration(new GridItemSeparatorDecoration(gridSoftwareColumnWidth,
                    columnSpacing: gridSoftwareColumnWidth, gridLayoutManager));
                softwareList.SetLayoutManager(gridLayoutManager);

                // The callback reruns both adjustments; the title margins depend on the card
                // height produced by the other adjustments.
                contentLayout.AddConfigChangedView(_ =>
                {
                    AdjustViews();
                    AdjustSupportTitleMargins();
                });

                // Posting defers these steps until after the first layout pass. Before then,
                // Height and Top are still 0, and the offsets would be computed from them.
                contentLayout.Post(() =>
                {
                    AdjustSupportTitleMargins();
                    AdjustSupportViews();
                });
            }
            else
            {
                // Orientation 1 is RecyclerView's vertical constant, so this spacing goes between
                // stacked rows.
                var itemSeparatorDecoration = new ItemSeparatorDecoration(
                    Resources.GetDimensionPixelSize(Resource.Dimension.home_software_compact_item_vertical_spacing),
                    orientation: 1);

                softwareList.AddItemDecoration(itemSeparatorDecoration);
                softwareList.SetLayoutManager(new LinearLayoutManager(this));

                // Only the badge needs positioning here, and it is also deferred until the views
                // have real positions.
                contentLayout.Post(AdjustSupportViews);
            }

            // No binding takes effect until Apply is called.
            var set = CreateBindingSet();

            set.Bind(swipeRefreshLayout).For(x => x.Refreshing).To(vm => vm.IsRefreshing);
            set.Bind(swipeRefreshLayout).For(x => x.RefreshCommand).To(vm => vm.RefreshCommand);

            set.Bind(scannersTitle).For(x => x.Text).ToTranslation("Home.Headers.Scanners");
            set.Bind(FindViewById<TextView>(Resource.Id.no_scanners_title)).For(x => x.Text)
                .ToTranslation("Home.NoScanners.Title");

            set.Bind(addNewScannerConnectionButton).For(x => x.BindClick())
                .To(vm => vm.AddNewScannerConnectionCommand);

            set.Bind(_scannersAdapter).For(x => x.ItemsSource).To(vm => vm.ScannersCollection);
            set.Bind(_scannersAdapter).For(x => x.ItemClick).To(vm => vm.ScannerTapCommand);

            // The custom ViewVisibleAnimatedBinding target shows the scanner list only while the
            // collection contains at least one item.
            set.Bind(scannersCollection)
                .For("ViewVisibleAnimatedBinding")
                .To(vm => vm.ScannersCollection)
                .WithConversion(new AnyExpressionConverter<MvxObservableCollection<ScannerItem>, bool>(
                    collection => collection.Any(), false));

            set.Bind(softwareTitle).For(x => x.Text).ToTranslation("Home.Headers.Software");

            set.Bind(softwareItemsAdapter).For(x => x.ItemsSource).To(vm => vm.SoftwareCollection);
            set.Bind(softwareItemsAdapter).For(x => x.ItemClick).To(vm => vm.SoftwareTapCommand);
            // The mediator switches softwareList between the skeleton adapter and the real
            // adapter. It shows skeletons while State, a flags value, includes SoftwareLoading,
            // even when other flags are set too.
            set.Bind(new SkeletonRecyclerViewMediator(softwareList, softwareSkeletonAdapter, softwareItemsAdapter))
                .For(x => x.IsSkeleton).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<HomeStateType, bool>(x =>
                    x.HasFlag(HomeStateType.SoftwareLoading), false));

            set.Bind(supportHelpBadge).For(x => x.Count).To(vm => vm.SupportHelpBadgeCount);

            // Both support skeletons follow the same flag, so they appear and disappear together.
            set.Bind(supportHelpSkeleton).For(x => x.BindVisible()).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<HomeStateType, bool>(x =>
                    x.HasFlag(HomeStateType.ZendeskInfoLoading), false));
            set.Bind(supportIdeaSkeleton).For(x => x.BindVisible()).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<HomeStateType, bool>(x =>
                    x.HasFlag(HomeStateType.ZendeskInfoLoading), false));

            set.Bind(Toolbar).For(x => x.NavigationIconClickCommand).To(vm => vm.MenuTapCommand);

            set.Apply();

            // A local function can be called before its declaration, which is why the Post calls
            // above can reference it. It centers the badge vertically on the help card's top edge.
            // For example, a card Top of 120 and a badge height of 24 give a top margin of 108.
            void AdjustSupportViews()
            {
                var allSupportViewsMargins = (ViewGroup.MarginLayoutParams)supportHelpBadge.LayoutParameters!;

                allSupportViewsMargins.TopMargin = supportHelp.Top - supportHelpBadge.Height / 2;
                supportHelpBadge.LayoutParameters = allSupportViewsMargins;
            }

            this.AddSupportLayoutBindings<HomeActivity, MelneLin.ViewModels.Home.HomeViewModel>(
                vm => vm.SupportTapCommand, vm => vm.SupportTapCommand);

            // WhenAnyValue emits whenever the ScannersCollection property is reassigned or State
            // changes, but not when items are added to the existing collection. The empty view
            // stays hidden while scanners load or when any scanner exists, and shows only once
            // loading has finished and the collection is empty. The subscription is kept in
            // Subscriptions rather than discarded.
            Subscriptions.Add(ViewModel.WhenAnyValue(
                x => x.ScannersCollection,
                x => x.State
            ).Subscribe(x =>
                noScannersView.Visibility = x.Item2.HasFlag(HomeStateType.ScannersLoading) || x.Item1.Any() ?
                    ViewStates.Gone : ViewStates.Visible));
        }
    }
}
