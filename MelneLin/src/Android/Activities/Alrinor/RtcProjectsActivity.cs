/*
 * Shows a screen listing projects from an RtcProjectsViewModel, doing all view lookups, adapter
 * setup and MvvmCross bindings once in OnCreate. IsCompactSmallestWidth picks the layout: compact
 * screens get a vertical list with swipe rows for rename and delete, and wider screens get a grid
 * whose column count follows configuration changes. Flags in the view model's State drive the
 * pull-to-refresh spinner, skeleton rows, empty-state panel, button loading state and load-more
 * footer. DismissListSwipedItem shares the list field and one running animator with the tap,
 * rename, delete and scroll handlers, so an open swipe row is closed before they act.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Decorations;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views;
using MelneLin.Android.Views.Rtc;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Alrinor;
using DynamicData;
using DynamicData.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.DroidX;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace MelneLin.Android.Activities.Alrinor
{
    /// <summary>
    /// The listed configuration changes do not recreate the activity on rotation or keyboard
    /// changes, which is why the grid branch reapplies its span count itself through
    /// AddConfigChangedView.
    /// </summary>
    [Activity(
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize |
                               ConfigChanges.ScreenLayout | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.FullUser)]
    [MvxActivityPresentation]
    public class RtcProjectsActivity : BaseActivity<RtcProjectsViewModel>
    {
        /// <summary>
        /// Set in OnCreate and read later by DismissListSwipedItem, the span lookup and the
        /// interaction handler, so it is kept as a field rather than a local.
        /// </summary>
        private MvxRecyclerView _projectsList;
        /// <summary>
        /// Non-null only while a swipe-close animation runs; DismissListSwipedItem returns early
        /// while it is set, and the animation's end action clears it.
        /// </summary>
        private ViewPropertyAnimator _projectsListSwipedItemDismissAnimator;

        private IExtendedInteraction<BaseInteractionResult> _projectCreatedInteraction;
        /// <summary>
        /// Bound one-way from the view model's interaction of the same name; SetInteraction gets
        /// the backing field and a handler that smoothly scrolls the list to position 0, where the
        /// grid handling below expects a new project to be inserted.
        /// </summary>
        public IExtendedInteraction<BaseInteractionResult> ProjectCreatedInteraction
        {
            get => _projectCreatedInteraction;
            set => this.SetInteraction(ref _projectCreatedInteraction, value, (_, _) =>
            {
                _projectsList.SmoothScrollToPosition(0);
            });
        }

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            // The content view must be set before any FindViewById call below, otherwise those
            // lookups return null despite the null-forgiving operators.
            SetContentView(Resource.Layout.act_rtc_projects);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar)!;
            Toolbar.Title = "Brinotro Ray II";
            Toolbar.Background = null;

            var mainContent = FindViewById<ConstraintLayout>(Resource.Id.main_content_layout)!;
            var rtcInfoView = FindViewById<RtcInfoView>(Resource.Id.rtc_info_view)!;
            var noProjectsView = FindViewById<ConstraintLayout>(Resource.Id.no_projects_layout)!;
            var pullToRefreshView = FindViewById<MvxSwipeRefreshLayout>(Resource.Id.pull_to_refresh_layout)!;
            _projectsList = FindViewById<MvxRecyclerView>(Resource.Id.projects_list)!;
            var newProjectButton = FindViewById<ExtendedButton>(Resource.Id.new_project_button)!;

            // bind rtc info view
            rtcInfoView.BindingContext.DataContext = ViewModel.AlrinorFacadeSubscriber;

            // The empty-state panel is visible only with no items and neither LoadingProjects nor
            // RefreshingProjects set, so it stays hidden while skeleton rows are loading; it runs
            // once now and again on every ProjectsCollection or State change.
            void UpdateNoProjectsViewVisibility()
            {
                noProjectsView.Visibility = ViewModel.ProjectsCollection.Any()
                                            || ViewModel.State.HasFlag(RtcProjectsViewState.LoadingProjects)
                                            || ViewModel.State.HasFlag(RtcProjectsViewState.RefreshingProjects)
                    ? ViewStates.Gone
                    : ViewStates.Visible;
            }

            UpdateNoProjectsViewVisibility();

            // Both adapters are built up front and handed to the SkeletonRecyclerViewMediator
            // bound to IsSkeleton below.
            var projectsAdapter = new RtcProjectsAdapter(this.BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector(
                    Resource.Layout.item_project)
            };

            var skeletonAdapter = new SkeletonAdapter(
                Resource.Layout.item_skeleton_project
            );

            // Each wrapper closes any open swipe row before running the view model command, so the
            // row returns to rest before the command's work begins.
            async Task OnProjectItemTap(ProjectItem item)
            {
                DismissListSwipedItem();
                await ViewModel.ProjectTapCommand.ExecuteAsync(item);
            }

            async Task OnRenameProjectAsync(ProjectItem item)
            {
                DismissListSwipedItem();
                await ViewModel.RenameProjectCommand.ExecuteAsync(item);
            }

            async Task OnDeleteProjectAsync(ProjectItem item)
            {
                DismissListSwipedItem();
                await ViewModel.DeleteProjectCommand.ExecuteAsync(item);
            }

            // Compact layout: taps, rename and delete go through the wrappers above, and rows get
            // swipe handling and vertical separators.
            if (IsCompactSmallestWidth)
            {
                projectsAdapter.ItemClick = new MvxAsyncCommand<ProjectItem>(OnProjectItemTap);
                projectsAdapter.RenameCommand = new MvxAsyncCommand<ProjectItem>(OnRenameProjectAsync);
                projectsAdapter.DeleteCommand = new MvxAsyncCommand<ProjectItem>(OnDeleteProjectAsync);

                var layoutManager = new LinearLayoutManagerWrapper(this, LinearLayoutManager.Vertical, false);
                _projectsList.SetLayoutManager(layoutManager);
                _projectsList.AddItemDecoration(new ItemSeparatorDecoration(
                    (int)Resources.GetDimension(Resource.Dimension.rtc_case_view_separator_height),
                    LinearLayoutManager.Vertical));

                // Every scroll event first closes a swipe row; load-more then runs only for
                // downward scrolls (dy > 0) whose last visible position reaches the last item.
                // With 20 projects, a last visible position of 19 gives 19 < 19, false, so more
                // are loaded; at 18 it returns.
                _projectsList.AddOnScrollListener(new DefaultRecyclerViewScrollListener((c, e, dy) =>
                {
                    DismissListSwipedItem();

                    if (dy <= 0)
                        return;

                    if (layoutManager.FindLastVisibleItemPosition() < ViewModel.ProjectsCollection.Count - 1)
                        return;

                    ViewModel.LoadMoreProjectsCommand.ExecuteAsync();
                }));

                // The callback gets the foreground container that slides and the rename container
                // beneath it; DismissListSwipedItem looks up the same foreground_container id to
                // find a translated row.
                var swipeMenuItemCallback =
                    new RecyclerViewSwipeMenuCallback(Resource.Id.foreground_container, Resource.Id.rename_view_container);
                var projectsItemTouchHelper = new ItemTouchHelper(swipeMenuItemCallback);
                projectsItemTouchHelper.AttachToRecyclerView(_projectsList);

                var newProjectBottomSheet = FindViewById<ConstraintLayout>(Resource.Id.new_project_bottom_sheet)!;

                // Posting defers the work until after layout, when the bottom sheet's Height is
                // measured; the margin of sheet height plus small spacing keeps the empty-state
                // panel above the sheet.
                mainContent.Post(() =>
                {
                    ((ViewGroup.MarginLayoutParams)noProjectsView.LayoutParameters!).BottomMargin =
                        newProjectBottomSheet.Height + Resources.GetDimensionPixelSize(Resource.Dimension.small_spacing);
                });
            }
            else
            {
                // Wide layout: the view model commands are used directly with no swipe handling,
                // and long tap gets its own command.
                projectsAdapter.ItemClick = ViewModel.ProjectTapCommand;
                projectsAdapter.ItemLongClick = ViewModel.ProjectLongTapCommand;

                var layoutManager = new GridLayoutManager(this, Resources.GetInteger(
                    Resource.Integer.span_project_count));

                // An item whose view type is 1 spans the whole row of span_project_count columns;
                // every other item takes one column. With 2 columns, a type-1 item gets span 2.
                layoutManager.SetSpanSizeLookup(new DefaultSpanSizeLookup(pos =>
                {
                    return _projectsList.GetAdapter()!.GetItemViewType(pos) == 1
                        ? Resources.GetInteger(Resource.Integer.span_project_count)
                        : 1;
                }));

                _projectsList.SetLayoutManager(layoutManager);
                var verticalSpacing = Resources.GetDimensionPixelSize(Resource.Dimension.medium_spacing);
                _projectsList.AddItemDecoration(new GridItemSeparatorDecoration(verticalSpacing, verticalSpacing, layoutManager));

                // Unlike the compact listener there is no dy check, so any scroll event that
                // leaves the last item visible requests more projects.
                _projectsList.AddOnScrollListener(new DefaultRecyclerViewScrollListener((c, e, dy) =>
                {
                    if (layoutManager.FindLastVisibleItemPosition() < ViewModel.ProjectsCollection.Count - 1)
                        return;

                    ViewModel.LoadMoreProjectsCommand.ExecuteAsync();
                }));

                // Rereads the column count after a configuration change and invalidates
                // decorations so spacing is worked out again for the new number of columns.
                mainContent.AddConfigChangedView(c =>
                {
                    layoutManager.SpanCount = Resources.GetInteger(Resource.Integer.span_project_count);
                    _projectsList.InvalidateItemDecorations();
                });

                // Inserting or removing in the first row shifts one item across the boundary
                // between the first and second rows, so that item is rebound. With 2 columns,
                // adding at index 0 moves the old index-1 item to index 2, and
                // NotifyItemChanged(2) rebinds it; removing index 0 or 1 moves the old index-2
                // item to index 1, and NotifyItemChanged(1) rebinds it.
                Subscriptions.Add(Observable.FromEventPattern<NotifyCollectionChangedEventArgs>(
                        h => projectsAdapter.DataSetChanged += h,
                        h => projectsAdapter.DataSetChanged -= h)
                    .Select(x => x.EventArgs)
                    .Subscribe(e =>
                    {
                        var itemsPerRow = layoutManager.SpanCount;
                        switch (e.Action)
                        {
                            case NotifyCollectionChangedAction.Add:
                                if (e.NewStartingIndex == 0 && e.NewItems?.Count == 1)
                                {
                                    // Newly added project should be positioned in index 0
                                    if (projectsAdapter.ItemCount > itemsPerRow) //the following accommodates 2 column layout
                                    {
                                        projectsAdapter.NotifyItemChanged(itemsPerRow);
                                    }
                                }

                                break;
                            case NotifyCollectionChangedAction.Remove:
                                // Deleted Project
                                if (e.OldItems?.Count == 1 && e.OldStartingIndex < itemsPerRow && projectsAdapter.ItemCount >= itemsPerRow)
                                {
                                    projectsAdapter.NotifyItemChanged(itemsPerRow - 1);
                                }

                                break;
                        }
                    }));
            }

            // Bindings are collected in this set and only take effect when Apply is called below.
            var bindingSet = this.CreateBindingSet();

            bindingSet.Bind(FindViewById<TextView>(Resource.Id.no_projects_label)!)
                .For(x => x.Text)
                .ToTranslation("RtcProjects.NoProjects.Label");

            bindingSet.Bind(pullToRefreshView)
                .For(x => x.Refreshing)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RtcProjectsViewState, bool>(
                    x => x.HasFlag(RtcProjectsViewState.RefreshingProjects)));

            bindingSet.Bind(pullToRefreshView)
                .For(x => x.RefreshCommand)
                .To(vm => vm.RefreshCommand);

            // pull-to-refresh can be active when loading or refreshing
            bindingSet.Bind(pullToRefreshView)
                .For(x => x.Enabled)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RtcProjectsViewState, bool>(
                    x => x.HasFlag(RtcProjectsViewState.RefreshingProjects) ||
                         x == default));

            bindingSet.Bind(projectsAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.ProjectsCollection);

            // The mediator starts with IsSkeleton true so placeholders show before the first
            // binding update, then follows the LoadingProjects or RefreshingProjects flags.
            bindingSet.Bind(new SkeletonRecyclerViewMediator(_projectsList, skeletonAdapter, projectsAdapter)
                {IsSkeleton = true})
                .For(x => x.IsSkeleton)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RtcProjectsViewState, bool>(
                    x => x.HasFlag(RtcProjectsViewState.LoadingProjects) ||
                         x.HasFlag(RtcProjectsViewState.RefreshingProjects)));

            bindingSet.Bind(newProjectButton)
                .For(nameof(newProjectButton.Click))
                .To(vm => vm.CreateProjectCommand);

            // The button shows its loading state only while CreatingProject is set.
            bindingSet.Bind(newProjectButton)
                .For(x => x.State)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RtcProjectsViewState, ButtonState>(
                    x => x.HasFlag(RtcProjectsViewState.CreatingProject)
                        ? ButtonState.Loading
                        : ButtonState.Default));

            bindingSet.Bind(this)
                .For(x => x.ProjectCreatedInteraction)
                .To(vm => vm.ProjectCreatedInteraction)
                .OneWay();

            // Only the compact button's text is bound to a translation; the wide layout keeps
            // whatever its layout defines.
            if (IsCompactSmallestWidth)
            {
                bindingSet.Bind(newProjectButton)
                    .For(x => x.Text)
                    .ToTranslation("RtcProjects.NewProject.Button");
            }

            bindingSet.Apply();

            Subscriptions.AddRange(new IDisposable[]
            {
                ViewModel.WhenAnyPropertyChanged(nameof(RtcProjectsViewModel.ProjectsCollection), nameof(RtcProjectsViewModel.State))
                    .Subscribe(_ =>
                    {
                        UpdateNoProjectsViewVisibility();
                    }),

                ViewModel
                    .WhenAnyValue(x => x.State, x => x.IsPossibleToLoadMore)
                    .Where(x =>
                        !x.Item1.HasFlag(RtcProjectsViewState.LoadingProjects) &&
                        !x.Item1.HasFlag(RtcProjectsViewState.RefreshingProjects))
                    .Subscribe(x =>
                    {
                        projectsAdapter.IsLoadingMore =
                            x.Item1.HasFlag(RtcProjectsViewState.LoadMoreProjects) ||
                            x.Item1 == default && x.Item2;
                    })
            });
        }

        /// <summary>
        /// Dismiss list row swipe
        /// </summary>
        private void DismissListSwipedItem()
        {
            // Only one close animation runs at a time; calls made during it do nothing.
            if (_projectsListSwipedItemDismissAnimator != null)
                return;

            // FindViewHolderForAdapterPosition returns null for rows not currently laid out, so
            // only on-screen rows are checked, and only the first translated one found slides back
            // over 100 ms before the loop breaks.
            for (var i = 0; i < _projectsList.GetAdapter()!.ItemCount; i++)
            {
                var itemHolderView = _projectsList.FindViewHolderForAdapterPosition(i);
                if (itemHolderView == null)
                    continue;

                var foreground = itemHolderView.ItemView.FindViewById(Resource.Id.foreground_container);
                if (foreground != null && foreground.TranslationX != 0f)
                {
                    _projectsListSwipedItemDismissAnimator = foreground
                        .Animate()!
                        .TranslationX(0f)
                        .SetInterpolator(new LinearInterpolator())
                        .SetDuration(100)
                        .WithEndAction(new Java.Lang.Runnable(() =>
                        {
                            _projectsListSwipedItemDismissAnimator = null;
                        }));
                    _projectsListSwipedItemDismissAnimator.Start();

                    break;
                }
            }
        }
    }
}
