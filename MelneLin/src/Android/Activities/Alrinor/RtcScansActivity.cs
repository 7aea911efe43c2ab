/*
 * Shows a project's list of scans and ties it to RtcScansViewModel through MvvmCross bindings and
 * ReactiveUI/DynamicData subscriptions. OnCreate picks one of two setups from
 * IsCompactSmallestWidth. The wide setup is a grid that sends item commands straight to the view
 * model. The compact setup is a single-column list with swipe menus, a settings bottom sheet and a
 * progress bar behind the scan button. In both, a skeleton adapter is shown first, and a mediator
 * swaps in the real adapter when the state flags stop reporting loading or refreshing. In the
 * compact setup, settings flow both ways: clicks and toggle-group checks write to
 * ViewModel.Settings, and subscriptions to those settings check the matching toggle buttons with
 * the shared listener detached so the write does not loop back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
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
using MelneLin.Android.TemplateSelectors;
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
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Google.Android.Material.ProgressIndicator;
using Google.Android.Material.TextField;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.DroidX;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;
using ObjectAnimatorsFactory = MelneLin.Android.Helpers.ObjectAnimatorsFactory;

namespace MelneLin.Android.Activities.Alrinor;

/// <summary>
/// Because ConfigurationChanges lists orientation and size changes, the activity is not recreated
/// on rotation or resize, so layout-dependent values are recalculated in place (see the
/// AddConfigChangedView handler). AdjustPan moves the window for the keyboard instead of resizing
/// it.
/// </summary>
[MvxActivityPresentation]
[Activity(
    ScreenOrientation = ScreenOrientation.FullUser,
    ConfigurationChanges = ConfigChanges.SmallestScreenSize | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard,
    WindowSoftInputMode = SoftInput.AdjustPan)]
public class RtcScansActivity : BaseActivity<RtcScansViewModel>
{
    /// <summary>
    /// Milliseconds taken to slide a swiped list item back to its rest position.
    /// </summary>
    private const int SwipeMenuAnimationDuration = 100;
    /// <summary>
    /// Compared with the bottom sheet's slide offset, which runs from 0 when collapsed to 1 when
    /// expanded. An offset of 0.3 triggers the opening cross-fade, and 0.05 triggers the closing
    /// one.
    /// </summary>
    private const double BottomSheetHiddenPeekThreshold = 0.1;
    /// <summary>
    /// Set only in the compact setup; the callback is kept so OnDestroy can remove the same
    /// instance.
    /// </summary>
    private BottomSheetBehavior _bottomSheetBehavior;
    private DefaultBottomSheetCallback _bottomSheetCallback;
    /// <summary>
    /// Maps advanced-settings toggle button ids to resolutions. It is read forward in the checked
    /// listener and in reverse by the resolution subscription, so each resolution must appear
    /// exactly once or the reverse First lookup throws.
    /// </summary>
    private readonly Dictionary<int, RtcResolutionType> _resolutionButtonsToResolutionTypeMap = new ()
    {
        { Resource.Id.resolutionLowButton, RtcResolutionType.Low },
        { Resource.Id.resolutionMediumButton, RtcResolutionType.Medium },
        { Resource.Id.resolutionHighButton, RtcResolutionType.High }
    };

    /// <summary>
    /// Icon per resolution for the base resolution button; the indexer throws for a resolution
    /// missing from the map.
    /// </summary>
    private readonly Dictionary<RtcResolutionType, int> _resolutionsToImageResourcesMap = new ()
    {
        { RtcResolutionType.Low, Resource.Drawable.ic_low_resolution },
        { RtcResolutionType.Medium, Resource.Drawable.ic_medium_resolution },
        { RtcResolutionType.High, Resource.Drawable.ic_high_resolution }
    };

    /// <summary>
    /// One instance is shared by all four toggle groups and tells them apart by group.Id. Removal
    /// in OnDestroy and re-adding in the subscriptions depend on it being this same object.
    /// </summary>
    private DefaultButtonCheckedListener _settingsButtonsGroupsCheckedListener;
    /// <summary>
    /// Null in the wide setup, which is why OnDestroy uses null-conditional access.
    /// </summary>
    private Settings _settings;
    private ConstraintLayout _parent;

    /// <summary>
    /// Placeholder adapter shown while scans load; the mediator bound in AddBindings switches the
    /// list between it and _scansAdapter.
    /// </summary>
    private SkeletonAdapter _scansSkeletonAdapter;
    private RtcScansAdapter _scansAdapter;
    private MvxSwipeRefreshLayout _scansRefresh;
    private MvxRecyclerView _scansList;

    private View _noScansView;
    private ConstraintLayout _bottomSheet;
    private MaterialButton _moreSettings;
    private LinearProgressIndicator _scanBusyProgress;
    private ExtendedButton _scan;
    /// <summary>
    /// Non-null while a swiped item is animating back; it blocks a second dismissal until the end
    /// action clears it.
    /// </summary>
    private ViewPropertyAnimator _scansListSwipedItemDismissAnimator;
    private IExtendedInteraction<BaseInteractionResult> _scanCreatedInteraction;

    /// <summary>
    /// Bound one-way from the view model; the setter passes SetInteraction a handler that
    /// smooth-scrolls the list to its first item, where a newly created scan is expected.
    /// </summary>
    public IExtendedInteraction<BaseInteractionResult> ScanCreatedInteraction
    {
        get => _scanCreatedInteraction;
        set => this.SetInteraction(
            ref _scanCreatedInteraction,
            value,
            (_, _) => _scansList.SmoothScrollToPosition(0));
    }

    /// <summary>
    /// Views are looked up only after SetContentView, and adapter commands are assigned before
    /// AddBindings applies the binding set, so every field used by the bindings and subscriptions
    /// is already set.
    /// </summary>
    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);

        SetContentView(Resource.Layout.activity_rtc_scans);

        Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
        // Clearing the background lets the views behind the toolbar show through.
        Toolbar.Background = null;

        Toolbar.InflateMenu(Resource.Menu.toolbar_project);

        // Every menu item opens the project settings because the handler ignores which item was
        // clicked. Returning true marks the click as handled, and the command's task is not
        // awaited.
        Toolbar.SetOnMenuItemClickListener(new DefaultToolbarMenuClickListener(
            _ =>
            {
                ViewModel.ProjectSettingsCommand.ExecuteAsync();

                return true;
            }));

        _parent = FindViewById<ConstraintLayout>(Resource.Id.parent);

        var scannerInfoView = FindViewById<RtcInfoView>(Resource.Id.infoView);

        _noScansView = FindViewById(Resource.Id.noScans);
        _scansRefresh = FindViewById<MvxSwipeRefreshLayout>(Resource.Id.scansList_refresh);
        _scansList = FindViewById<MvxRecyclerView>(Resource.Id.scansList);
        _scan = FindViewById<ExtendedButton>(Resource.Id.scanButton);

        // The info view binds to the facade subscriber exposed by the view model, not to the view
        // model itself.
        scannerInfoView.BindingContext.DataContext = ViewModel.AlrinorFacadeSubscriber;

        _scansSkeletonAdapter = new SkeletonAdapter(Resource.Layout.item_scan);

        // Items that are ScanItem get view type 0 and the item_scan layout. Any other
        // BaseScanCollectionItem gets type 1 and the item_new_scan layout.
        _scansAdapter = new RtcScansAdapter(BindingContext)
        {
            ItemTemplateSelector = new MultipleTemplateSelector<BaseScanCollectionItem>(
                item => item is ScanItem ? 0 : 1,
                type => type == 0 ? Resource.Layout.item_scan : Resource.Layout.item_new_scan)
        };

        // The list always starts on the skeleton adapter, matching IsSkeleton = true on the
        // mediator created in AddBindings.
        _scansList.SetAdapter(_scansSkeletonAdapter);

        // Wide setup: a grid whose column count comes from resources.
        if (!IsCompactSmallestWidth)
        {
            var itemsOffset = Resources.GetDimensionPixelSize(Resource.Dimension.scans_list_items_offset);
            var layoutManager = new GridLayoutManager(
                this,
                Resources.GetInteger(
                    Resource.Integer.scans_list_span_count),
                GridLayoutManager.Vertical,
                false);

            _scansList.AddItemDecoration(
                new GridItemSeparatorDecoration(
                    itemsOffset,
                    itemsOffset,
                    layoutManager));

            _scansList.SetLayoutManager(layoutManager);

            // Commands are passed through unchanged, and long click is enabled only in this setup.
            _scansAdapter.ItemClick = ViewModel.ScanTapCommand;
            _scansAdapter.ItemLongClick = ViewModel.ScanLongTapCommand;
            _scansAdapter.RenameCommand = ViewModel.RenameScanCommand;
            _scansAdapter.DeleteCommand = ViewModel.DeleteScanCommand;

            // Since the activity handles configuration changes itself, the span count is re-read
            // after each change, and decorations are invalidated so their offsets are recomputed
            // for the new column count.
            _parent.AddConfigChangedView(_ =>
            {
                layoutManager.SpanCount = Resources.GetInteger(
                    Resource.Integer.scans_list_span_count);

                _scansList.InvalidateItemDecorations();
            });

            // Posted so that layout has run and _scan.Top is measured. The bottom padding grows by
            // the distance from the button's top to the window bottom plus an extra dimension. For
            // example, with a bottom of 2000, a top of 1800 and an extra 16, it grows by 216, so
            // the last items can scroll above the scan button.
            _parent.Post(() =>
            {
                var windowSize = WindowManager.GetWindowSize();

                _scansList.SetPadding(
                    _scansList.PaddingLeft,
                    _scansList.PaddingTop,
                    _scansList.PaddingRight,
                    _scansList.PaddingBottom +
                    (windowSize.Bottom - _scan.Top) +
                    Resources.GetDimensionPixelSize(Resource.Dimension.scans_list_bottom_additional_padding));
            });
        }
        else
        {
            // Compact setup: a linear list with swipe menus and a settings bottom sheet.
            _scanBusyProgress = FindViewById<LinearProgressIndicator>(Resource.Id.scanBusyProgress);
            _moreSettings = FindViewById<MaterialButton>(Resource.Id.moreSettingsButton);

            var baseSettings = new Settings.Base(
                FindViewById<ConstraintLayout>(Resource.Id.bottomSheetBaseSettingsLayout),
                FindViewById<MaterialButton>(Resource.Id.resolutionButton),
                FindViewById<MaterialButton>(Resource.Id.captureImagesButton),
                FindViewById<MaterialButton>(Resource.Id.doubleScanningButton),
                FindViewById<MaterialButton>(Resource.Id.visualTrackingButton));

            var advancedSettingsLayout = FindViewById<ConstraintLayout>(Resource.Id.bottomSheetAdvancedSettingsLayout);

            var advancedSettings = new Settings.Advanced(
                advancedSettingsLayout,
                FindViewById<MaterialButtonToggleGroup>(Resource.Id.bottomSheetAdvancedSettingsResolutionGroup),
                FindViewById<MaterialButtonToggleGroup>(Resource.Id.bottomSheetAdvancedSettingsCaptureImagesGroup),
                FindViewById<MaterialButtonToggleGroup>(Resource.Id.bottomSheetAdvancedSettingsDoubleScanningGroup),
                FindViewById<MaterialButtonToggleGroup>(Resource.Id.bottomSheetAdvancedSettingsVisualTrackingGroup),
                FindViewById<TextInputEditText>(Resource.Id.scanNameTextField));

            _settings = new Settings(baseSettings, advancedSettings);

            _bottomSheet = FindViewById<ConstraintLayout>(Resource.Id.bottomSheet);
            _bottomSheetBehavior = BottomSheetBehavior.From(_bottomSheet);

            // Starts hidden; the bottom sheet's cross-fade animations show and hide it.
            advancedSettingsLayout.Visibility = ViewStates.Invisible;

            _scansList.SetLayoutManager(new LinearLayoutManagerWrapper(this));
            _scansList.AddItemDecoration(new ItemSeparatorDecoration((int)Resources.GetDimension(Resource.Dimension.scan_list_separator_height)));

            // Any scroll closes an open swipe menu.
            _scansList.AddOnScrollListener(new DefaultRecyclerViewScrollListener((_, _, _) => DismissListSwipedItem()));

            // Each command first closes an open swipe menu and then forwards to the view model
            // command. Setting ItemLongClick to null turns off long press in this setup.
            _scansAdapter.ItemClick = new MvxAsyncCommand<BaseScanCollectionItem>(item =>
            {
                DismissListSwipedItem();

                return ViewModel.ScanTapCommand.ExecuteAsync(item);
            });

            _scansAdapter.ItemLongClick = null;

            _scansAdapter.RenameCommand = new MvxAsyncCommand<ScanItem>(item =>
            {
                DismissListSwipedItem();

                return ViewModel.RenameScanCommand.ExecuteAsync(item);
            });

            _scansAdapter.DeleteCommand = new MvxAsyncCommand<ScanItem>(item =>
            {
                DismissListSwipedItem();

                return ViewModel.DeleteScanCommand.ExecuteAsync(item);
            });

            // Resource.Id.scan is the same foreground view id that DismissListSwipedItem looks for
            // when it slides an item back.
            var swipeCallback = new RecyclerViewSwipeMenuCallback(Resource.Id.scan, Resource.Id.scanSwipeMenu);
            var itemTouchHelper = new ItemTouchHelper(swipeCallback);

            itemTouchHelper.AttachToRecyclerView(_scansList);

            // Posted so _scan has its measured height; the progress track is made as thick as the
            // button so it fills the space behind it.
            _scan.Post(() => _scanBusyProgress.TrackThickness = _scan.Height);

            // Both setup methods rely on _settings, _bottomSheetBehavior, _moreSettings and _scan,
            // which are assigned above.
            SetupBottomSheet();
            SetupSettings();
        }

        // Sets the initial state; the property-change subscription in AddBindings keeps it up to
        // date afterwards.
        SetNoScansViewVisibility();
        AddBindings();
    }

    /// <summary>
    /// The empty view is shown only when the collection is empty and neither LoadingScans nor
    /// RefreshingScans is set. For example, an empty list with RefreshingScans stays hidden,
    /// because the skeleton is showing.
    /// </summary>
    private void SetNoScansViewVisibility()
    {
        _noScansView.Visibility = ViewModel.ScansCollection.Any() ||
                                  ViewModel.State.HasFlag(RtcScansViewStateType.LoadingScans) ||
                                  ViewModel.State.HasFlag(RtcScansViewStateType.RefreshingScans)
            ? ViewStates.Gone
            : ViewStates.Visible;
    }

    /// <summary>
    /// The bottom sheet and settings fields are null in the wide setup, and the null-conditional
    /// operator skips each whole call chain in that case.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        _bottomSheetBehavior?.RemoveBottomSheetCallback(_bottomSheetCallback);

        _settings?.AdvancedSettings.ResolutionGroup
            .RemoveOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);

        _settings?.AdvancedSettings.CaptureImagesGroup
            .RemoveOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);

        _settings?.AdvancedSettings.DoubleScanningGroup
            .RemoveOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);

        _settings?.AdvancedSettings.VisualTrackingGroup
            .RemoveOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);
    }

    /// <summary>
    /// Returns early while a dismissal is running. It walks the current adapter's positions and
    /// skips positions with no bound holder, such as those off screen. The first item whose
    /// foreground is shifted is slid back to 0 over SwipeMenuAnimationDuration with a linear
    /// interpolator, so at most one item is closed per call.
    /// </summary>
    private void DismissListSwipedItem()
    {
        if (_scansListSwipedItemDismissAnimator != null)
        {
            return;
        }

        for (var i = 0; i < _scansList.GetAdapter().ItemCount; i++)
        {
            var holder = _scansList.FindViewHolderForAdapterPosition(i);

            if (holder == null)
            {
                continue;
            }

            var foreground = holder.ItemView.FindViewById(Resource.Id.scan);

            // Skips a holder whose foreground view is missing or whose TranslationX is exactly 0,
            // meaning its menu is closed.
            if (foreground is not { TranslationX: not 0.0f })
            {
                continue;
            }

            _scansListSwipedItemDismissAnimator = foreground
                .Animate()
                .TranslationX(0.0f)
                .SetInterpolator(new LinearInterpolator())
                .SetDuration(SwipeMenuAnimationDuration)
                .WithEndAction(new Java.Lang.Runnable(() => _scansListSwipedItemDismissAnimator = null));

            // The end action clears the field, so the next call can dismiss again.
            _scansListSwipedItemDismissAnimator.Start();

            return;
        }
    }

    /// <summary>
    /// Compact setup only. One click listener serves the four base buttons and the more-settings
    /// button, and one checked listener serves the four advanced toggle groups.
    /// </summary>
    private void SetupSettings()
    {
        var settingsButtonsClickListener = new DefaultClickListener(v =>
        {
            switch (v.Id)
            {
                case Resource.Id.resolutionButton:
                    // Cycles Low to Medium to High to Low; any other value also goes to Low.
                    ViewModel.Settings.Resolution = ViewModel.Settings.Resolution switch
                    {
                        RtcResolutionType.Low => RtcResolutionType.Medium,
                        RtcResolutionType.Medium => RtcResolutionType.High,
                        _ => RtcResolutionType.Low
                    };

                    break;
                case Resource.Id.captureImagesButton:
                    ViewModel.Settings.IsCapturingImage = !ViewModel.Settings.IsCapturingImage;

                    break;
                case Resource.Id.doubleScanningButton:
                    ViewModel.Settings.IsDoubleScanning = !ViewModel.Settings.IsDoubleScanning;

                    break;
                case Resource.Id.visualTrackingButton:
                    ViewModel.Settings.IsVisualTracking = !ViewModel.Settings.IsVisualTracking;

                    break;
                case Resource.Id.moreSettingsButton:
                    // Toggles between collapsed and expanded. From any other state, such as while
                    // dragging or settling, it collapses.
                    _bottomSheetBehavior.State = _bottomSheetBehavior.State == BottomSheetBehavior.StateCollapsed
                        ? BottomSheetBehavior.StateExpanded
                        : BottomSheetBehavior.StateCollapsed;

                    break;
            }
        });

        _moreSettings.SetOnClickListener(settingsButtonsClickListener);

        // A toggle group reports both the button losing its check and the one gaining it, so only
        // the newly checked button writes to the settings.
        _settingsButtonsGroupsCheckedListener = new DefaultButtonCheckedListener((group, buttonId, isChecked) =>
        {
            if (!isChecked)
            {
                return;
            }

            switch (group.Id)
            {
                case Resource.Id.bottomSheetAdvancedSettingsResolutionGroup:
                    // Throws KeyNotFoundException for a button id that is not in the map.
                    ViewModel.Settings.Resolution = _resolutionButtonsToResolutionTypeMap[buttonId];

                    break;
                case Resource.Id.bottomSheetAdvancedSettingsCaptureImagesGroup:
                    // The value is true only for the enable option; any other checked button in
                    // the group sets it to false.
                    ViewModel.Settings.IsCapturingImage = buttonId == Resource.Id.optionEnable;

                    break;
                case Resource.Id.bottomSheetAdvancedSettingsDoubleScanningGroup:
                    ViewModel.Settings.IsDoubleScanning = buttonId == Resource.Id.optionDoubleScanningOn;

                    break;
                case Resource.Id.bottomSheetAdvancedSettingsVisualTrackingGroup:
                    ViewModel.Settings.IsVisualTracking = buttonId == Resource.Id.optionVisualTrackingOn;

                    break;
            }
        });

        // _moreSettings already got the same listener above; these four attach it to the base icon
        // buttons.
        _settings.BaseSettings.Resolution.SetOnClickListener(settingsButtonsClickListener);
        _settings.BaseSettings.CaptureImages.SetOnClickListener(settingsButtonsClickListener);
        _settings.BaseSettings.DoubleScanning.SetOnClickListener(settingsButtonsClickListener);
        _settings.BaseSettings.VisualTracking.SetOnClickListener(settingsButtonsClickListener);

        _settings.AdvancedSettings.ResolutionGroup
            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);

        _settings.AdvancedSettings.CaptureImagesGroup
            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);

        _settings.AdvancedSettings.DoubleScanningGroup
            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);

        _settings.AdvancedSettings.VisualTrackingGroup
            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);
    }

    /// <summary>
    /// The sheet cannot be hidden, so it stays between collapsed (base icons) and expanded
    /// (advanced toggles). Two animator sets cross-fade these layouts over 150 ms in opposite
    /// directions, and the slide callback starts one set and cancels the other.
    /// </summary>
    private void SetupBottomSheet()
    {
        _bottomSheetBehavior.Hideable = false;
        _bottomSheetBehavior.FitToContents = true;
        _bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;

        var bottomSheetOpeningAnimations = new AnimatorSet();

        bottomSheetOpeningAnimations.PlayTogether(
            ObjectAnimatorsFactory.CreateViewDisappearAnimator(_settings.BaseSettings.Layout, 150),
            ObjectAnimatorsFactory.CreateViewAppearAnimator(_settings.AdvancedSettings.Layout, 150));

        var bottomSheetClosingAnimations = new AnimatorSet();

        bottomSheetClosingAnimations.PlayTogether(
            ObjectAnimatorsFactory.CreateViewAppearAnimator(_settings.BaseSettings.Layout, 150),
            ObjectAnimatorsFactory.CreateViewDisappearAnimator(_settings.AdvancedSettings.Layout, 150));

        _bottomSheetBehavior.AddBottomSheetCallback(_bottomSheetCallback = new DefaultBottomSheetCallback(
            position =>
            {
                // The alpha check on the base layout (not 0 when opening, not 1 when closing),
                // together with the IsRunning check, keeps a set from restarting on every slide
                // event once the base layout has reached that value.
                if (position > BottomSheetHiddenPeekThreshold
                    && !bottomSheetOpeningAnimations.IsRunning
                    && _settings.BaseSettings.Layout.Alpha != 0.0f)
                {
                    bottomSheetClosingAnimations.Cancel();
                    bottomSheetOpeningAnimations.Start();

                    _moreSettings.SetIconResource(Resource.Drawable.ic_baseline_close);

                    return;
                }

                if (position <= BottomSheetHiddenPeekThreshold
                    && !bottomSheetClosingAnimations.IsRunning
                    && _settings.BaseSettings.Layout.Alpha != 1.0f)
                {
                    bottomSheetOpeningAnimations.Cancel();
                    bottomSheetClosingAnimations.Start();

                    _moreSettings.SetIconResource(Resource.Drawable.ic_baseline_settings);
                }
            },
            null));

        // Posted so child layouts are measured. The peek height is the base settings' bottom in
        // sheet coordinates, plus the top offset, the scan button height and the bottom offset.
        // For example, 200 + 16 + 56 + 24 = 296. The list's bottom padding becomes 296 + 24 = 320,
        // so the last item can scroll clear of the collapsed sheet.
        _parent.Post(() =>
        {
            var settingsRect = new Rect();
            var scanRect = new Rect();

            _settings.BaseSettings.Layout.GetDrawingRect(settingsRect);
            _bottomSheet.OffsetDescendantRectToMyCoords(_settings.BaseSettings.Layout, settingsRect);

            _scan.GetDrawingRect(scanRect);

            var peekHeight = settingsRect.Bottom +
                             Resources.GetDimensionPixelSize(Resource.Dimension.bottom_sheet_peek_top_offset) +
                             scanRect.Height() +
                             Resources.GetDimensionPixelSize(Resource.Dimension.bottom_sheet_peek_bottom_offset);

            // The false argument applies the height without animating.
            _bottomSheetBehavior.SetPeekHeight(peekHeight, false);

            _scansList.SetPadding(
                _scansList.PaddingLeft,
                _scansList.PaddingTop,
                _scansList.PaddingRight,
                peekHeight + Resources.GetDimensionPixelSize(Resource.Dimension.bottom_sheet_peek_bottom_offset));
        });
    }

    /// <summary>
    /// All bindings are collected in one set and applied together at the end. Compact-only bindings
    /// are guarded because _settings and the bottom-sheet views are not set up in the wide setup.
    /// </summary>
    private void AddBindings()
    {
        var bindingSet = CreateBindingSet();

        bindingSet.Bind(Toolbar).For(x => x.Title).To(vm => vm.NavigationParameter.ProjectItem.Name);

        bindingSet
            .Bind(FindViewById<TextView>(Resource.Id.noScansLabel))
            .For(x => x.Text)
            .ToTranslation("RtcScans.NoScans.Label");

        bindingSet
            .Bind(FindViewById<TextView>(Resource.Id.newScanLabel))
            .For(x => x.Text)
            .ToTranslation("Scanner.NewScan");

        if (IsCompactSmallestWidth)
        {
            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.bottomSheetResolutionLabel))
                .For(x => x.Text)
                .ToTranslation("RtcScanSettings.Resolution.Label");

            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.bottomSheetCaptureImagesLabel))
                .For(x => x.Text)
                .ToTranslation("RtcScanSettings.CaptureImages.Label");

            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.bottomSheetDoubleScanningLabel))
                .For(x => x.Text)
                .ToTranslation("RtcScanSettings.DoubleScanning.Label");

            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.bottomSheetDoubleScanningDescription))
                .For(x => x.Text)
                .ToTranslation("RtcScanSettings.DoubleScanning.Description");

            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.bottomSheetVisualTrackingLabel))
                .For(x => x.Text)
                .ToTranslation("RtcScanSettings.VisualTracking.Label");

            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.bottomSheetVisualTrackingDescription))
                .For(x => x.Text)
                .ToTranslation("RtcScanSettings.VisualTracking.Description");

            bindingSet
                .Bind(FindViewById<TextView>(Resource.Id.scanNameLabel))
                .For(x => x.Text)
                .ToTranslation("Scanner.ScanName.Title");

            bindingSet
                .Bind(_settings.AdvancedSettings.ScanName)
                .For(x => x.Hint)
                .ToTranslation("Scanner.ScanName.Title");
        }

        // The mediator starts in skeleton mode, matching the adapter set in OnCreate. The
        // converter keeps it in skeleton mode while LoadingScans or RefreshingScans is set.
        bindingSet
            .Bind(new SkeletonRecyclerViewMediator(_scansList, _scansSkeletonAdapter, _scansAdapter)
            {
                IsSkeleton = true
            })
            .For(x => x.IsSkeleton)
            .To(vm => vm.State)
            .WithConversion(
                new AnyExpressionConverter<RtcScansViewStateType, bool>(
                    x => x.HasFlag(RtcScansViewStateType.LoadingScans)
                         || x.HasFlag(RtcScansViewStateType.RefreshingScans), false));

        bindingSet
            .Bind(_scansRefresh)
            .For(x => x.Refreshing)
            .To(vm => vm.State)
            .WithConversion(
                new AnyExpressionConverter<RtcScansViewStateType, bool>(
                    x => x.HasFlag(RtcScansViewStateType.RefreshingScans), false));

        bindingSet
            .Bind(_scansRefresh)
            .For(x => x.RefreshCommand)
            .To(vm => vm.RefreshCommand);

        // Pull-to-refresh is disabled only while LoadingScans is set without RefreshingScans.
        // LoadingScans alone gives false, LoadingScans with RefreshingScans gives true, and
        // neither flag gives true.
        bindingSet
            .Bind(_scansRefresh)
            .For(x => x.Enabled)
            .To(vm => vm.State)
            .WithConversion(
                new AnyExpressionConverter<RtcScansViewStateType, bool>(
                    x => x.HasFlag(RtcScansViewStateType.RefreshingScans) ||
                         !x.HasFlag(RtcScansViewStateType.LoadingScans), false));

        bindingSet
            .Bind(_scansAdapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.ScansCollection);

        if (IsCompactSmallestWidth)
        {
            // Named custom target bindings set each button's icon from a resource id converted
            // from the setting value.
            bindingSet
                .Bind(_settings.BaseSettings.Resolution)
                .For("ImageButtonIconResourceBinding")
                .To(vm => vm.Settings.Resolution)
                .WithConversion(
                    new AnyExpressionConverter<RtcResolutionType, int>(
                        x => _resolutionsToImageResourcesMap[x], false));

            bindingSet
                .Bind(_settings.BaseSettings.CaptureImages)
                .For("ImageButtonIconResourceBinding")
                .To(vm => vm.Settings.IsCapturingImage)
                .WithConversion(
                    new AnyExpressionConverter<bool, int>(
                        x => x ? Resource.Drawable.ic_capture_images_on : Resource.Drawable.ic_capture_images_off,
                        false));

            bindingSet
                .Bind(_settings.BaseSettings.DoubleScanning)
                .For("ImageButtonIconResourceBinding")
                .To(vm => vm.Settings.IsDoubleScanning)
                .WithConversion(
                    new AnyExpressionConverter<bool, int>(
                        x => x ? Resource.Drawable.ic_double_scanning_on : Resource.Drawable.ic_double_scanning_off,
                        false));

            bindingSet
                .Bind(_settings.BaseSettings.VisualTracking)
                .For("ImageButtonIconResourceBinding")
                .To(vm => vm.Settings.IsVisualTracking)
                .WithConversion(
                    new AnyExpressionConverter<bool, int>(
                        x => x ? Resource.Drawable.ic_visual_tracking_on : Resource.Drawable.ic_visual_tracking_off,
                        false));

            bindingSet
                .Bind(_settings.AdvancedSettings.ScanName)
                .For(x => x.Text)
                .To(vm => vm.Settings.ScanName);

            // A null progress counts as 0; 0.42 becomes 42.
            bindingSet
                .Bind(_scanBusyProgress)
                .For("LinearProgressIndicatorProgressBinding")
                .To(vm => vm.ScanProgress)
                .WithConversion(
                    new AnyExpressionConverter<double?, int>(
                        x => (int)(x.GetValueOrDefault() * 100),
                        false));
        }

        bindingSet
            .Bind(_scan)
            .For(x => x.BindClick())
            .To(vm => vm.ScanCommand);

        bindingSet
            .Bind(this)
            .For(x => x.ScanCreatedInteraction)
            .To(vm => vm.ScanCreatedInteraction)
            .OneWay();

        bindingSet.Apply();

        if (IsCompactSmallestWidth)
        {
            // Each settings subscription removes the group's checked listeners, checks the button
            // for the new value and re-adds the shared listener, so the programmatic Check does
            // not write the value back. ClearOnButtonCheckedListeners removes every listener on
            // the group, not only the shared one.
            Subscriptions.AddRange(new List<IDisposable>
            {
                ViewModel.Settings
                    .WhenValueChanged(x => x.Resolution)
                    .Subscribe(x =>
                    {
                        _settings.AdvancedSettings.ResolutionGroup.ClearOnButtonCheckedListeners();

                        // The reverse lookup throws InvalidOperationException if the resolution is
                        // not in the map.
                        _settings.AdvancedSettings.ResolutionGroup
                            .Check(_resolutionButtonsToResolutionTypeMap.First(m => m.Value == x)
                                .Key);

                        _settings.AdvancedSettings.ResolutionGroup
                            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);
                    }),
                ViewModel.Settings
                    .WhenValueChanged(x => x.IsCapturingImage)
                    .Subscribe(x =>
                    {
                        _settings.AdvancedSettings.CaptureImagesGroup.ClearOnButtonCheckedListeners();

                        _settings.AdvancedSettings.CaptureImagesGroup
                            .Check(x ? Resource.Id.optionEnable : Resource.Id.optionDisable);

                        _settings.AdvancedSettings.CaptureImagesGroup
                            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);
                    }),
                ViewModel.Settings
                    .WhenValueChanged(x => x.IsDoubleScanning)
                    .Subscribe(x =>
                    {
                        _settings.AdvancedSettings.DoubleScanningGroup.ClearOnButtonCheckedListeners();

                        _settings.AdvancedSettings.DoubleScanningGroup
                            .Check(x ? Resource.Id.optionDoubleScanningOn : Resource.Id.optionDoubleScanningOff);

                        _settings.AdvancedSettings.DoubleScanningGroup
                            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);
                    }),
                ViewModel.Settings
                    .WhenValueChanged(x => x.IsVisualTracking)
                    .Subscribe(x =>
                    {
                        _settings.AdvancedSettings.VisualTrackingGroup.ClearOnButtonCheckedListeners();

                        _settings.AdvancedSettings.VisualTrackingGroup
                            .Check(x ? Resource.Id.optionVisualTrackingOn : Resource.Id.optionVisualTrackingOff);

                        _settings.AdvancedSettings.VisualTrackingGroup
                            .AddOnButtonCheckedListener(_settingsButtonsGroupsCheckedListener);
                    }),
                ViewModel
                    .WhenAnyValue(x => x.Estimation, x => x.State)
                    .Subscribe(x =>
                    {
                        if (x.Item2.HasFlag(RtcScansViewStateType.IsScanning))
                        {
                            _scan.State = ButtonState.Disabled;

                            _scan.Text = ViewModel.TextProvider.GetText("ScannerBusyBottomSheet.Button");
                            _scan.Icon = null;
                        }
                        else if (x.Item2.HasFlag(RtcScansViewStateType.CalculatingEstimate)
                                 || x.Item2.HasFlag(RtcScansViewStateType.StartScanning))
                        {
                            _scan.State = ButtonState.Loading;
                        }
                        else
                        {
                            _scan.State = ButtonState.Default;

                            // The custom TimeSpan format shows the minutes component and two-digit
                            // seconds, so 65 seconds shows as "1:05". Hours are not shown, so 1 h
                            // 2 min 3 s shows as "2:03".
                            _scan.Text = x.Item1.ToString(@"m\:ss");
                            _scan.SetIconResource(Resource.Drawable.ic_baseline_play_arrow_24);
                        }
                    })
            });
        }

        // Reruns the empty-view check whenever ScansCollection or State raises a property change.
        Subscriptions.Add(ViewModel
            .WhenAnyPropertyChanged(nameof(RtcScansViewModel.ScansCollection), nameof(RtcScansViewModel.State))
            .Subscribe(_ => SetNoScansViewVisibility()));
    }

    /// <summary>
    /// Groups the compact setup's settings views and is created only in that setup. Base holds the
    /// icon buttons shown while the sheet is collapsed. Advanced holds the toggle groups and
    /// scan-name field shown while it is expanded.
    /// </summary>
    private class Settings
    {
        public Settings(Base baseSettings, Advanced advancedSettings)
        {
            BaseSettings = baseSettings;
            AdvancedSettings = advancedSettings;
        }

        public Base BaseSettings { get; }

        public Advanced AdvancedSettings { get; }

        public class Base
        {
            public Base(
                ConstraintLayout layout,
                MaterialButton resolution,
                MaterialButton captureImages,
                MaterialButton doubleScanning,
                MaterialButton visualTracking)
            {
                Layout = layout;
                Resolution = resolution;
                CaptureImages = captureImages;
                DoubleScanning = doubleScanning;
                VisualTracking = visualTracking;
            }

            public ConstraintLayout Layout { get; }

            public MaterialButton Resolution { get; }

            public MaterialButton CaptureImages { get; }

            public MaterialButton DoubleScanning { get; }

            public MaterialButton VisualTracking { get; }
        }

        public class Advanced
        {
            public Advanced(
                ConstraintLayout layout,
                MaterialButtonToggleGroup resolutionGroup,
                MaterialButtonToggleGroup captureImagesGroup,
                MaterialButtonToggleGroup doubleScanningGroup,
                MaterialButtonToggleGroup visualTrackingGroup,
                TextInputEditText scanName)
            {
                Layout = layout;
                ResolutionGroup = resolutionGroup;
                CaptureImagesGroup = captureImagesGroup;
                DoubleScanningGroup = doubleScanningGroup;
                VisualTrackingGroup = visualTrackingGroup;
                ScanName = scanName;
            }

            public ConstraintLayout Layout { get; }

            public MaterialButtonToggleGroup ResolutionGroup { get; }

            public MaterialButtonToggleGroup CaptureImagesGroup { get; }

            public MaterialButtonToggleGroup DoubleScanningGroup { get; }

            public MaterialButtonToggleGroup VisualTrackingGroup { get; }

            public TextInputEditText ScanName { get; }
        }
    }
}
