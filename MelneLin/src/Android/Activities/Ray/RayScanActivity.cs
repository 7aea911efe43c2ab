/*
 * A landscape screen where the user sets scan options in a draggable settings sheet, runs a
 * preview or a scan, and watches progress in a second sheet that only code moves. OnCreate looks
 * up the views, configures both sheets, calls AddBindings to tie views to the view model, and
 * subscribes to scanner details and to view-model state changes. Measurements that need a finished
 * layout are taken in ParentPostAction, which runs after the first layout.
 * ChangeBottomSheetPeekHeight keeps _halfExpandedRatioSlideOffset in step with the peek, and
 * OnSettingsBottomSheetSlide divides by that value to drive both motion layouts. State changes
 * move the sheet, and user drags send state back through TransitToMainStateCommand.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Motion.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Widget;
using Android.Text;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Helpers;
using MelneLin.Android.InputFilters;
using MelneLin.Android.Views.Common;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.ProgressIndicator;
using Google.Android.Material.SwitchMaterial;
using Google.Android.Material.TextField;
using DynamicData;
using DynamicData.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using SelteDex.Definitions.Responses;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Ray;
using MelneLin.Android.Views.Ray;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.Animation;
using Android.Text.Method;
using MelneLin.Graphics;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding;
using Xamarin.Essentials;

namespace MelneLin.Android.Activities.Ray
{
    /// <summary>
    /// Snackbar and ShouldDispatchTouchEvents are assigned in OnCreate but not declared in this
    /// class, so they come from BaseActivity&lt;RayScanViewModel&gt;, which also supplies
    /// ViewModel.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Landscape)]
    public class RayScanActivity : BaseActivity<RayScanViewModel>
    {
        /// <summary>
        /// Root coordinator. Its height is the base for HalfExpandedRatio, and it posts
        /// ParentPostAction.
        /// </summary>
        private CoordinatorLayout _parent;

        private ImageButton _backButton;
        private TextView _memoryLabel, _batteryLabel;
        private ImageView _batteryIcon;

        /// <summary>
        /// Motion layout around the preview image. While a preview exists, its progress runs
        /// opposite to the buttons layout. ParentPostAction sets the guidelines of its initial
        /// scene.
        /// </summary>
        private MotionLayout _previewLayout;
        private RayPreviewImage _previewImage;
        private View _previewHintFrame;
        private TextView _previewHintText;

        /// <summary>
        /// The select-area button switches to zone selection. The clear-all button is shown only
        /// while a zone is selected.
        /// </summary>
        private MaterialButton _selectAreaButton, _zonesClearAllButton;

        /// <summary>
        /// The settings sheet and its behaviour. The callback instance is kept so that OnDestroy
        /// can remove the same object that was added.
        /// </summary>
        private ConstraintLayout _bottomSheet;
        private BottomSheetBehavior _bottomSheetBehavior;
        private BottomSheetBehavior.BottomSheetCallback _bottomSheetCallback;

        private TextView _settingsHeaderLabel;
        private ImageButton _settingsMoreButton;

        /// <summary>
        /// Panel shown at the half-expanded stop. The appear and disappear animator sets swap it
        /// with the advanced panel.
        /// </summary>
        private ConstraintLayout _baseSettingsLayout;
        private TextView _ppdTextLabel, _ppdValueLabel;
        private SeekBar _ppdValueSlider;

        /// <summary>
        /// Panel shown when the sheet is dragged clearly above the half-expanded stop.
        /// </summary>
        private ConstraintLayout _advancedSettingsLayout;
        private TextView _sensitivityTextLabel, _sensitivityValueLabel, _horizontalDensityTextLabel,
            _horizontalDensityValueLabel, _verticalDensityTextLabel, _verticalDensityValueLabel;
        private SeekBar _sensitivityValueSlider, _horizontalDensityValueSlider, _verticalDensityValueSlider;
        private SwitchMaterial _soundsSwitch, _textureSwitch, _tiltSwitch;
        private TextInputLayout _scanSuffixLayout;
        private TextInputEditText _scanSuffixText;

        /// <summary>
        /// Its Progress is set to the normalised slide offset. ChangeButtonsLayoutConstraints
        /// shifts the buttons container in its initial scene.
        /// </summary>
        private MotionLayout _buttonsLayout;
        private ExtendedButton _previewButton, _scanButton;

        /// <summary>
        /// The progress sheet is hidden and not draggable. The state subscription expands it when a
        /// preview or scan starts and hides it on return to base settings.
        /// </summary>
        private ConstraintLayout _scanProcessBottomSheet;
        private BottomSheetBehavior _scanProcessBottomSheetBehavior;
        private TextView _scanProcessHeader, _scanProcessTimer;
        private CircularProgressIndicator _scanProcessProgress;
        private ExtendedButton _scanProcessButton;

        /// <summary>
        /// Pixel height of the half-expanded stop, and that stop as a fraction of the sheet's
        /// travel above the peek. Both stay at their default of zero until ParentPostAction runs.
        /// </summary>
        private float _halfExpandedHeight, _halfExpandedRatioSlideOffset;

        /// <summary>
        /// Both state subscriptions live here so that OnDestroy can dispose them together.
        /// </summary>
        private IEnumerable<IDisposable> _subscriptions;
        private DefaultOnBackPressedCallback _onBackPressedCallback;
        /// <summary>
        /// appear shows the base panel and the preview button; disappear shows the advanced panel.
        /// SetupAnimations builds the pair and OnSettingsBottomSheetSlide starts them.
        /// </summary>
        private (AnimatorSet appear, AnimatorSet disappear) _transitionAnimatorSets;

        /// <summary>
        /// Order matters here: views are looked up first, the sheets are configured from the
        /// current ViewModel.State, the layout-dependent work is posted, and only then are
        /// bindings, subscriptions and animations created.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.fragment_ray_scan);
            ShouldDispatchTouchEvents = true;

            // FindViewById returns null when an id is missing from fragment_ray_scan, and the
            // first member access on that field would then throw. Every id below must exist in
            // that layout.
            _parent = FindViewById<CoordinatorLayout>(Resource.Id.scan_parent);

            Snackbar = FindViewById<CustomSnackbar>(Resource.Id.scan_snackbar);

            _backButton = FindViewById<ImageButton>(Resource.Id.scan_back_button);
            _memoryLabel = FindViewById<TextView>(Resource.Id.scan_memory_label);
            _batteryIcon = FindViewById<ImageView>(Resource.Id.scan_battery_icon);
            _batteryLabel = FindViewById<TextView>(Resource.Id.scan_battery_label);

            _previewLayout = FindViewById<MotionLayout>(Resource.Id.preview_motion_layout);
            _previewImage = FindViewById<RayPreviewImage>(Resource.Id.preview_image);
            _previewHintFrame = FindViewById(Resource.Id.preview_hint_frame);
            _previewHintText = FindViewById<TextView>(Resource.Id.preview_hint_text);

            _selectAreaButton = FindViewById<MaterialButton>(Resource.Id.preview_select_area_button);
            _zonesClearAllButton = FindViewById<MaterialButton>(Resource.Id.zones_clear_all_button);

            // The dimmed view is needed only for the AttachTo call below, so it is kept as a
            // local.
            var dimmedView = FindViewById<BottomSheetDimmedView>(Resource.Id.settings_bottom_sheet_dimmed);
            _bottomSheet = FindViewById<ConstraintLayout>(Resource.Id.settings_bottom_sheet);
            // BottomSheetBehavior.From throws unless the view's layout parameters carry a
            // BottomSheetBehavior, so the sheet must be a CoordinatorLayout child set up with that
            // behaviour.
            _bottomSheetBehavior = BottomSheetBehavior.From(_bottomSheet);

            _settingsHeaderLabel = FindViewById<TextView>(Resource.Id.settings_header_label);
            _settingsMoreButton = FindViewById<ImageButton>(Resource.Id.settings_more_button);

            _baseSettingsLayout = FindViewById<ConstraintLayout>(Resource.Id.base_settings_layout);
            _ppdTextLabel = FindViewById<TextView>(Resource.Id.ppd_text_label);
            _ppdValueLabel = FindViewById<TextView>(Resource.Id.ppd_value_label);
            _ppdValueSlider = FindViewById<SeekBar>(Resource.Id.ppd_value_slider);

            _advancedSettingsLayout = FindViewById<ConstraintLayout>(Resource.Id.advanced_settings_layout);
            _sensitivityTextLabel = FindViewById<TextView>(Resource.Id.sensitivity_text_label);
            _sensitivityValueLabel = FindViewById<TextView>(Resource.Id.sensitivity_value_label);
            _sensitivityValueSlider = FindViewById<SeekBar>(Resource.Id.sensitivity_value_slider);
            _horizontalDensityTextLabel = FindViewById<TextView>(Resource.Id.horizontal_density_text_label);
            _horizontalDensityValueLabel = FindViewById<TextView>(Resource.Id.horizontal_density_value_label);
            _horizontalDensityValueSlider = FindViewById<SeekBar>(Resource.Id.horizontal_density_value_slider);
            _verticalDensityTextLabel = FindViewById<TextView>(Resource.Id.vertical_density_text_label);
            _verticalDensityValueLabel = FindViewById<TextView>(Resource.Id.vertical_density_value_label);
            _verticalDensityValueSlider = FindViewById<SeekBar>(Resource.Id.vertical_density_value_slider);
            _soundsSwitch = FindViewById<SwitchMaterial>(Resource.Id.sounds_switch);
            _textureSwitch = FindViewById<SwitchMaterial>(Resource.Id.texture_switch);
            _tiltSwitch = FindViewById<SwitchMaterial>(Resource.Id.tilt_switch);
            _scanSuffixLayout = FindViewById<TextInputLayout>(Resource.Id.scan_suffix_text_layout);
            _scanSuffixText = FindViewById<TextInputEditText>(Resource.Id.scan_suffix_text);

            _buttonsLayout = FindViewById<MotionLayout>(Resource.Id.buttons_layout);
            _previewButton = FindViewById<ExtendedButton>(Resource.Id.preview_button);
            _scanButton = FindViewById<ExtendedButton>(Resource.Id.scan_button);

            _scanProcessBottomSheet = FindViewById<ConstraintLayout>(Resource.Id.scan_process_bottom_sheet);
            _scanProcessBottomSheetBehavior = BottomSheetBehavior.From(_scanProcessBottomSheet);
            _scanProcessHeader = FindViewById<TextView>(Resource.Id.scan_process_header);
            _scanProcessTimer = FindViewById<TextView>(Resource.Id.scan_process_timer);
            _scanProcessProgress = FindViewById<CircularProgressIndicator>(Resource.Id.scan_process_progress);
            _scanProcessButton = FindViewById<ExtendedButton>(Resource.Id.scan_process_button);

            // The preview, scan and process buttons each get a loader here. All three have their
            // State bound in AddBindings, and those bindings can set ButtonState.Loading.
            _previewButton.AddLoader();
            _scanButton.AddLoader();
            _scanProcessButton.AddLoader();

            Snackbar.AnimateTargets
                .AddRange(new View[]
                {
                    Snackbar,
                    FindViewById<ConstraintLayout>(Resource.Id.scan_settings_layout),
                    _previewLayout
                });

            // Tapping the dimmed area returns the settings sheet to the half-expanded stop.
            dimmedView.AttachTo(_bottomSheetBehavior, () => { _bottomSheetBehavior.State = BottomSheetBehavior.StateHalfExpanded; });

            // The sheet fits its content only while there is no preview. With a preview, the
            // half-expanded stop is used instead.
            _bottomSheetBehavior.FitToContents = !ViewModel.State.HasFlag(RayScanViewStateType.HasPreview);
            // The settings sheet cannot be swiped away, so its lowest stop is the peek height.
            _bottomSheetBehavior.Hideable = false;
            // A preview or scan already in progress, for example after the activity is recreated,
            // starts with the settings collapsed.
            _bottomSheetBehavior.State =
                ViewModel.State.HasFlag(RayScanViewStateType.PerformingPreview) ||
                ViewModel.State.HasFlag(RayScanViewStateType.PerformingScan)
                    ? BottomSheetBehavior.StateCollapsed
                    : BottomSheetBehavior.StateHalfExpanded;
            // Slide offsets from the sheet feed OnSettingsBottomSheetSlide. The field assignment
            // keeps the instance for removal in OnDestroy.
            _bottomSheetBehavior.AddBottomSheetCallback(_bottomSheetCallback =
                new DefaultBottomSheetCallback(OnSettingsBottomSheetSlide));

            // The scan suffix is limited to 10 characters, letters or digits only.
            _scanSuffixText.SetFilters(new IInputFilter[]
            {
                new InputFilterLengthFilter(10),
                new CharInputFilter(Java.Lang.Character.IsLetterOrDigit)
            });
            // The progress sheet is moved only by code. It stays hidden until a preview or scan
            // starts.
            _scanProcessBottomSheetBehavior.Draggable = false;
            _scanProcessBottomSheetBehavior.Hideable = true;
            _scanProcessBottomSheetBehavior.State = BottomSheetBehavior.StateHidden;

            // This is deferred until after the first layout pass, because ParentPostAction reads
            // view sizes that are zero during OnCreate.
            _parent.Post(ParentPostAction);

            // The returned task is not awaited, so the back press returns at once and the view
            // model decides whether to leave. The true argument registers the callback as enabled.
            OnBackPressedDispatcher.AddCallback(_onBackPressedCallback =
                new DefaultOnBackPressedCallback(() => { ViewModel.NavigateBackCommand.ExecuteAsync(); }, true));

            // Bindings are applied before the subscriptions below, so bound views already reflect
            // the current state when the first state pair arrives.
            AddBindings();

            _subscriptions = new[]
            {
                ViewModel.RayScannerStorage
                    .WhenValueChanged(x => x.SdkScannerDetails, false)
                    .Subscribe(sdkDetails =>
                    {
                        // An error takes priority over busy. Any other state, including null
                        // details, hides the snackbar.
                        if (sdkDetails != null && sdkDetails.IsError())
                            Snackbar.ShowIfNeeded(ViewModel.TextProvider.GetText("RayStateToast.Error"));
                        else if (sdkDetails != null && sdkDetails.IsBusy())
                            Snackbar.ShowIfNeeded(ViewModel.TextProvider.GetText("RayStateToast.Busy"));
                        else
                            Snackbar.HideIfNeeded();
                    }),
                ViewModel.WhenValueChanged(x => x.State)
                    .Buffer(2, 1)
                    .Select(x => (oldValue: x.ElementAtOrDefault(0), newValue: x.ElementAtOrDefault(1)))
                    .Subscribe(state =>
                    {
                        // While the user drags or the sheet settles, state changes do not
                        // reposition the sheet. Writing State here would fight the gesture.
                        if (_bottomSheetBehavior.State == BottomSheetBehavior.StateDragging ||
                            _bottomSheetBehavior.State == BottomSheetBehavior.StateSettling)
                            return;

                        // Each of these flags marks an edge: the bit is clear in the old state and
                        // set in the new one. For example, old BaseSettings|HasPreview and new
                        // AdvancedSettings|HasPreview makes only showingAdvancedSettings true.
                        var showingMainSettings =
                            !state.oldValue.HasFlag(RayScanViewStateType.BaseSettings) &&
                            state.newValue.HasFlag(RayScanViewStateType.BaseSettings);

                        var showingAdvancedSettings =
                            !state.oldValue.HasFlag(RayScanViewStateType.AdvancedSettings) &&
                            state.newValue.HasFlag(RayScanViewStateType.AdvancedSettings);

                        // && binds tighter than ||, so this is true when either PerformingPreview
                        // or PerformingScan has just been set.
                        var performingPreviewingOrScanProcess =
                            !state.oldValue.HasFlag(RayScanViewStateType.PerformingPreview) &&
                            state.newValue.HasFlag(RayScanViewStateType.PerformingPreview) ||
                            !state.oldValue.HasFlag(RayScanViewStateType.PerformingScan) &&
                            state.newValue.HasFlag(RayScanViewStateType.PerformingScan);

                        var observingScanPreview =
                            !state.oldValue.HasFlag(RayScanViewStateType.ObservingScanPreview) &&
                            state.newValue.HasFlag(RayScanViewStateType.ObservingScanPreview);

                        // A null in either variable means "keep the current value". They are
                        // resolved against the behaviour at the end.
                        int? peekHeight = null, newState = null;

                        // When a preview first arrives, the sheet stops fitting its content and
                        // drops to the small peek, so the half-expanded stop becomes meaningful.
                        if (!state.oldValue.HasFlag(RayScanViewStateType.HasPreview) &&
                            state.newValue.HasFlag(RayScanViewStateType.HasPreview))
                        {
                            _bottomSheetBehavior.FitToContents = false;
                            peekHeight = Resources.GetDimensionPixelSize(Resource.Dimension.small_point);
                            ChangeButtonsLayoutConstraints(peekHeight.Value);
                        }
                        else if (state.oldValue.HasFlag(RayScanViewStateType.HasPreview) &&
                                 !state.newValue.HasFlag(RayScanViewStateType.HasPreview) &&
                                 !_bottomSheetBehavior.FitToContents)
                        {
                            // This is the reverse of the branch above. The sheet fits its content
                            // again and the peek returns to the half-expanded height. The
                            // FitToContents check stops this from repeating when the sheet already
                            // fits.
                            _bottomSheetBehavior.FitToContents = true;
                            peekHeight = (int)_halfExpandedHeight;
                            ChangeButtonsLayoutConstraints(peekHeight.Value);
                        }

                        // These branches are exclusive and checked in priority order. Only one
                        // sheet target applies per change.
                        if (showingMainSettings)
                        {
                            // With a preview, the peek is the small strip and the target is the
                            // half-expanded stop. Without one, the peek equals the half-expanded
                            // height, so collapsing lands on the same place.
                            peekHeight = state.newValue.HasFlag(RayScanViewStateType.HasPreview)
                                ? Resources.GetDimensionPixelSize(Resource.Dimension.small_point)
                                : (int)_halfExpandedHeight;
                            newState = state.newValue.HasFlag(RayScanViewStateType.HasPreview)
                                ? BottomSheetBehavior.StateHalfExpanded
                                : BottomSheetBehavior.StateCollapsed;
                            // Returning to base settings means any preview or scan has ended, so
                            // the progress sheet is hidden again.
                            _scanProcessBottomSheetBehavior.State = BottomSheetBehavior.StateHidden;
                        }
                        else if (showingAdvancedSettings)
                        {
                            newState = BottomSheetBehavior.StateExpanded;
                        }
                        else if (performingPreviewingOrScanProcess)
                        {
                            // The settings sheet drops to the small strip while the progress sheet
                            // opens above it. The Draggable binding locks the settings sheet
                            // during this phase.
                            peekHeight = Resources.GetDimensionPixelSize(Resource.Dimension.small_point);
                            newState = BottomSheetBehavior.StateCollapsed;
                            _scanProcessBottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                        }
                        else if (observingScanPreview)
                        {
                            // While zones are being selected, the settings sheet collapses to its
                            // current peek, leaving the preview image uncovered.
                            newState = BottomSheetBehavior.StateCollapsed;
                        }

                        // Even when the peek is unchanged, it is re-applied so that the
                        // half-expanded slide offset is recomputed.
                        ChangeBottomSheetPeekHeight(peekHeight ?? _bottomSheetBehavior.PeekHeight);
                        // Assigning the current state again when newState is null leaves the sheet
                        // where it is.
                        _bottomSheetBehavior.State = newState ?? _bottomSheetBehavior.State;
                    })
            };

            SetupAnimations();
        }

        protected override void OnDestroy()
        {
            // All three releases follow base.OnDestroy. The null-conditional operators allow for
            // _subscriptions, or any of its entries, being null.
            base.OnDestroy();
            // The subscriptions and callbacks hold references to this activity, so they are
            // released here.
            _subscriptions?.ForEach(x => x?.Dispose());
            // This removes the instance stored in _bottomSheetCallback, the same one added in
            // OnCreate.
            _bottomSheetBehavior.RemoveBottomSheetCallback(_bottomSheetCallback);
            _onBackPressedCallback.Remove();
        }

        /// <summary>
        /// BottomSheetBehavior reports a slide offset of 0 at the peek and 1 when fully expanded.
        /// Each frame, this method updates both motion layouts, swaps the settings panels, and maps
        /// user drags to a view-model state.
        /// </summary>
        private void OnSettingsBottomSheetSlide(float position)
        {
            // Normalises the sheet's slide offset so the half-expanded position maps to 1. For
            // example, with a half-expanded offset of 0.4, a position of 0.2 gives 0.5, and
            // anything at or above 0.4 is capped at 1. The preview layout runs in the opposite
            // direction to the buttons layout, and only while a preview exists.
            var offset = Math.Min(position / _halfExpandedRatioSlideOffset, 1);
            _buttonsLayout.Progress = offset;
            if (ViewModel.State.HasFlag(RayScanViewStateType.HasPreview))
                _previewLayout.Progress = 1 - offset;

            // A 0.1 margin either side of the half-expanded offset keeps small jitter near that
            // point from flipping between the base and advanced panels.
            if (position > _halfExpandedRatioSlideOffset + 0.1)
            {
                // The disappear set is the one that shows the advanced panel; see SetupAnimations.
                // The opposite set is cancelled first so the two never animate the same views at
                // once.
                if (_advancedSettingsLayout.Visibility != ViewStates.Visible &&
                    !_transitionAnimatorSets.disappear.IsRunning)
                {
                    _transitionAnimatorSets.appear.Cancel();
                    _transitionAnimatorSets.disappear.Start();
                }
            }
            else
            {
                // This mirrors the branch above. If the base panel is not visible and the appear
                // set is idle, disappear is cancelled and appear starts. The IsRunning check stops
                // each slide frame from restarting a set that is still playing.
                if (_baseSettingsLayout.Visibility != ViewStates.Visible &&
                    !_transitionAnimatorSets.appear.IsRunning)
                {
                    _transitionAnimatorSets.disappear.Cancel();
                    _transitionAnimatorSets.appear.Start();
                }

                // At or below the half-expanded band, the expanded settings flags (advanced and
                // sensitivity) are cleared on every slide callback, including programmatic settles.
                ViewModel.TransitToMainStateCommand.ExecuteAsync(() =>
                    ViewModel.State & ~(RayScanViewStateType.AdvancedSettings | RayScanViewStateType.SensitivitySettings));
            }

            // Only user drags and settles after a drag may change the view-model state from here.
            // Slides caused by setting State in code already follow a state change, and feeding
            // them back would loop.
            if (_bottomSheetBehavior.State != BottomSheetBehavior.StateDragging &&
                _bottomSheetBehavior.State != BottomSheetBehavior.StateSettling)
                return;

            // Worked example with a half-expanded offset of 0.4: a position of 0.6 gives
            // AdvancedSettings, 0.35 gives BaseSettings, and 0.2 gives ObservingScanPreview.
            var targetState = position > _halfExpandedRatioSlideOffset + 0.1
                ? RayScanViewStateType.AdvancedSettings
                : RayScanViewStateType.BaseSettings;
            // Below the lower margin, ObservingScanPreview overrides whichever settings state was
            // picked above. Between the two margins, BaseSettings applies.
            targetState = position < _halfExpandedRatioSlideOffset - 0.1
                ? RayScanViewStateType.ObservingScanPreview
                : targetState;
            // This skips re-issuing the command on every slide frame once the target flag is
            // already set.
            if (ViewModel.State.HasFlag(targetState)) return;
            ViewModel.TransitToMainStateCommand.ExecuteAsync(() => targetState);
        }

        private void ParentPostAction()
        {
            // GetDrawingRect gives the base panel's bounds in its own coordinates.
            // OffsetDescendantRectToMyCoords shifts them into the sheet's coordinates, so
            // tmpRect.Bottom becomes the panel's bottom edge measured from the sheet's top. For
            // example, with a panel top of 200 and a height of 300, Bottom is 500; add 100 from
            // _buttonsLayout.FullHeight() and the result is 600.
            var tmpRect = new Rect();
            _baseSettingsLayout.GetDrawingRect(tmpRect);
            _bottomSheet.OffsetDescendantRectToMyCoords(_baseSettingsLayout, tmpRect);
            // The half-expanded height is measured from the sheet's top down to the bottom of the
            // base settings, plus the buttons row. This needs a finished layout, which is why it
            // runs in a posted action.
            _halfExpandedHeight = tmpRect.Bottom + _buttonsLayout.FullHeight();
            // HalfExpandedRatio is relative to the parent's height, so the half-expanded stop
            // exactly reveals the base settings and the buttons.
            _bottomSheetBehavior.HalfExpandedRatio = _halfExpandedHeight / _parent.Height;

            // With a preview, or while a preview or scan runs, the sheet collapses to a small
            // strip so the image stays visible. Otherwise the peek equals the half-expanded
            // height.
            var peekHeight =
                ViewModel.State.HasFlag(RayScanViewStateType.HasPreview) ||
                ViewModel.State.HasFlag(RayScanViewStateType.PerformingPreview) ||
                ViewModel.State.HasFlag(RayScanViewStateType.PerformingScan)
                    ? Resources.GetDimensionPixelSize(Resource.Dimension.small_point)
                    : (int)_halfExpandedHeight;
            // The same peek goes to the sheet and to the buttons layout, so the buttons
            // container's offset always matches the current peek.
            ChangeBottomSheetPeekHeight(peekHeight);
            ChangeButtonsLayoutConstraints(peekHeight);

            // The scale from the drawable's intrinsic pixels to on-screen pixels. It places the
            // horizontal guideline at the bitmap's displayed height.
            var viewImageRatio = _previewImage.Width / (float)_previewImage.Drawable.IntrinsicWidth;

            // The horizontal guideline sits at the displayed bitmap height, for example 200 × 2 /
            // 800 = 0.5. The bottom guideline sits the half-expanded height above the layout's
            // bottom, for example 1 − 600 / 800 = 0.25. UpdateState followed by RebuildScene makes
            // the motion layout use the edited constraint set.
            var sceneChangeSet = _previewLayout.GetConstraintSet(Resource.Id.preview_motion_scene_initial);
            sceneChangeSet.SetGuidelinePercent(Resource.Id.preview_guideline_horizontal,
                ViewModel.ImageBitmap.Height * viewImageRatio / _previewLayout.Height);
            sceneChangeSet.SetGuidelinePercent(Resource.Id.preview_guideline_bottom,
                1f - _halfExpandedHeight / _previewLayout.Height);
            _previewLayout.UpdateState(Resource.Id.preview_motion_scene_initial, sceneChangeSet);
            _previewLayout.RebuildScene();

            // The preview and scan buttons are enabled only after the measurements above exist,
            // because slide handling and peek heights depend on them.
            _previewButton.Enabled = true;
            _scanButton.Enabled = true;
        }

        /// <summary>
        /// Both sets are built once and reused for every panel swap. Cancel and Start in
        /// OnSettingsBottomSheetSlide act on these same instances.
        /// </summary>
        private void SetupAnimations()
        {
            var baseSettingsToAdvancedSettingsAnimatorSet = new AnimatorSet();
            // Despite the name, this set shows the base panel and the preview button and hides the
            // advanced panel. OnSettingsBottomSheetSlide uses it as "appear".
            baseSettingsToAdvancedSettingsAnimatorSet.PlayTogether(new[]
            {
                _baseSettingsLayout.CreateViewAppearAnimator(),
                _advancedSettingsLayout.CreateViewDisappearAnimator(),
                _previewButton.CreateViewAppearAnimator()
            });
            // This is the "disappear" set. It hides the base panel and the preview button and
            // shows the advanced panel.
            var advancedSettingsToBaseSettingsAnimatorSet = new AnimatorSet();
            advancedSettingsToBaseSettingsAnimatorSet.PlayTogether(new[]
            {
                _baseSettingsLayout.CreateViewDisappearAnimator(),
                _advancedSettingsLayout.CreateViewAppearAnimator(),
                _previewButton.CreateViewDisappearAnimator()
            });
            // Tuple order matters: the first item is read as appear and the second as disappear.
            _transitionAnimatorSets = (baseSettingsToAdvancedSettingsAnimatorSet, advancedSettingsToBaseSettingsAnimatorSet);
        }

        /// <summary>
        /// Callers pass either the small_point dimension, the half-expanded height, or the current
        /// peek. The sheet must already be measured, because its Height feeds the ratio below.
        /// </summary>
        private void ChangeBottomSheetPeekHeight(int peekHeight)
        {
            _bottomSheetBehavior.PeekHeight = peekHeight;
            // The half-expanded point as a fraction of the sheet's travel above the peek. For
            // example, with a half-expanded height of 600, a peek of 100 and a sheet height of
            // 1100, the result is 500/1000 = 0.5. This must be recomputed whenever the peek height
            // changes, because OnSettingsBottomSheetSlide divides by it.
            _halfExpandedRatioSlideOffset = (_halfExpandedHeight - peekHeight) / (_bottomSheet.Height - peekHeight);
        }

        /// <summary>
        /// The translation equals the half-expanded height minus the peek. For example, 600 − 16
        /// shifts the buttons container 584 pixels down in the initial scene, and a peek equal to
        /// the half-expanded height gives no shift. Progress set during slides then moves it toward
        /// the motion layout's other state.
        /// </summary>
        private void ChangeButtonsLayoutConstraints(int bottomSheetPeekHeight)
        {
            var sceneChangeSet = _buttonsLayout.GetConstraintSet(Resource.Id.buttons_motion_scene_initial);
            sceneChangeSet.SetTranslationY(Resource.Id.buttons_container,
                _halfExpandedHeight - bottomSheetPeekHeight);
            _buttonsLayout.UpdateState(Resource.Id.buttons_motion_scene_initial, sceneChangeSet);
            _buttonsLayout.RebuildScene();
        }

        /// <summary>
        /// Every binding is gathered in one set, and none takes effect until Apply at the end.
        /// Several converters read ViewModel directly, as well as the bound value.
        /// </summary>
        private void AddBindings()
        {
            var set = this.CreateBindingSet<RayScanActivity, RayScanViewModel>();

            set.Bind(_backButton).For(x => x.BindClick()).To(vm => vm.NavigateBackCommand);
            // The back button shows only in the settings and zone-selection states, so it is
            // hidden while a preview or scan is running.
            set.Bind(_backButton).For(x => x.BindVisible())
                .To(vm => vm.State)
                .WithConversion(
                    new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                        x.HasFlag(RayScanViewStateType.AdvancedSettings) ||
                        x.HasFlag(RayScanViewStateType.BaseSettings) ||
                        x.HasFlag(RayScanViewStateType.ObservingScanPreview)));

            set.Bind(_memoryLabel).For(x => x.Text).To(vm => vm.SdFreeSpaceStr);
            // A resource id is bound by name through the custom target. The pattern match gives
            // the disabled icon when the details or BatteryInfo are null, or when either flag is
            // false.
            set.Bind(_batteryIcon)
                .For("MvxImageViewResourceNameTargetBinding")
                .To(vm => vm.RayScannerStorage.SdkScannerDetails)
                .WithConversion(new AnyExpressionConverter<StateDetailsResponse, int>(x => x?.BatteryInfo is
                    {
                        IsAvailable: true, IsInUse: true
                    }
                        ? Resource.Drawable.ic_lightning_scanner
                        : Resource.Drawable.ic_lightning_scanner_disabled));
            set.Bind(_batteryLabel).For(x => x.Text)
                .To(vm => vm.BatteryStr);

            // Each new ImageBitmap value creates a fresh ARGB_8888 Android bitmap from its colour
            // array. Bitmap.CreateBitmap throws if Colors holds fewer than Width × Height entries.
            set.Bind(_previewImage).For(x => x.BitmapImage).To(vm => vm.ImageBitmap).WithConversion(
                new AnyExpressionConverter<CustomBitmap, Bitmap>(x =>
                    Bitmap.CreateBitmap(x.Colors, x.Width, x.Height, Bitmap.Config.Argb8888)));
            set.Bind(_previewImage).For(x => x.Zones).To(vm => vm.ScanPreviewZones);
            // The preview image accepts input only during zone selection.
            set.Bind(_previewImage).For(x => x.Enabled).To(vm => vm.State)
                .WithConversion(
                    new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                        x.HasFlag(RayScanViewStateType.ObservingScanPreview)));

            // The hint frame stays until a preview exists. Its text, bound next, also hides while
            // a preview or scan is running, leaving the frame empty.
            set.Bind(_previewHintFrame).For(x => x.BindVisible()).To(vm => vm.State)
                .WithConversion(
                    new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                        !x.HasFlag(RayScanViewStateType.HasPreview)));
            set.Bind(_previewHintText).For(x => x.BindVisible()).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                    !x.HasFlag(RayScanViewStateType.HasPreview) &&
                    !x.HasFlag(RayScanViewStateType.PerformingScan) &&
                    !x.HasFlag(RayScanViewStateType.PerformingPreview)));

            set.Bind(_previewHintText)
                .For(x => x.Text)
                .ToTranslation("RayScan.NoPreviewLabel");
            set.Bind(_selectAreaButton)
                .For(x => x.Text)
                .ToTranslation("RayScan.PreviewSelectAreasButton");
            // Invisible rather than Gone keeps the button's space in the layout, so the
            // surrounding views do not shift when it toggles.
            set.Bind(_selectAreaButton).For(x => x.Visibility).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, ViewStates>(x =>
                    x.HasFlag(RayScanViewStateType.HasPreview) &&
                    (x.HasFlag(RayScanViewStateType.BaseSettings) ||
                     x.HasFlag(RayScanViewStateType.AdvancedSettings))
                        ? ViewStates.Visible
                        : ViewStates.Invisible));
            // A tap asks the view model to switch to zone selection, passing the state value as
            // the command parameter.
            set.Bind(_selectAreaButton).For(x => x.BindClick()).To(vm => vm.TransitToMainStateCommand)
                .CommandParameter(() => RayScanViewStateType.ObservingScanPreview);
            set.Bind(_zonesClearAllButton).For(x => x.BindClick()).To(vm => vm.ClearScanPreviewZonesCommand);
            // Invisible keeps the layout stable, as with the select-area button.
            set.Bind(_zonesClearAllButton).For(x => x.Visibility).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, ViewStates>(x =>
                    x.HasFlag(RayScanViewStateType.HasSelectedZone) ? ViewStates.Visible : ViewStates.Invisible));

            // The settings sheet is locked while a preview or scan runs.
            set.Bind(_bottomSheetBehavior).For(x => x.Draggable).To(vm => vm.State).WithConversion(
                new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                    !x.HasFlag(RayScanViewStateType.PerformingPreview) &&
                    !x.HasFlag(RayScanViewStateType.PerformingScan)));

            set.Bind(_settingsHeaderLabel).For(x => x.Text).ToTranslation("Scanner.NewScan");
            // The arrow icon flips to show which panel a tap on the more button will open.
            set.Bind(_settingsMoreButton)
                .For("MvxImageViewResourceNameTargetBinding")
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, int>(x =>
                    x.HasFlag(RayScanViewStateType.AdvancedSettings)
                        ? Resource.Drawable.ic_line_arrow_base_settings
                        : Resource.Drawable.ic_line_arrow_from_base_settings));
            // This toggles between the two settings panels. Any state without BaseSettings goes to
            // BaseSettings.
            set.Bind(_settingsMoreButton).For(x => x.BindClick()).To(vm => vm.TransitToMainStateCommand)
                .CommandParameter(() =>
                    ViewModel.State.HasFlag(RayScanViewStateType.BaseSettings)
                        ? RayScanViewStateType.AdvancedSettings
                        : RayScanViewStateType.BaseSettings);

            set.Bind(_ppdTextLabel).For(x => x.Text).ToTranslation("RayScanSettings.PPD.Label");
            // The label is explicitly TwoWay, and the slider is bound to the same PointsPerDegree
            // property, so both show one value.
            set.Bind(_ppdValueLabel).For(x => x.Text).To(vm => vm.RayScannerStorage.ScanSettings.PointsPerDegree)
                .TwoWay();
            set.Bind(_ppdValueSlider).For(x => x.Progress)
                .To(vm => vm.RayScannerStorage.ScanSettings.PointsPerDegree);

            set.Bind(_sensitivityTextLabel).For(x => x.Text).ToTranslation("RayScanSettings.Sensitivity");
            // The label shows the view model's formatted SensitivityText, while the slider is
            // bound to the raw Sensitivity value.
            set.Bind(_sensitivityValueLabel).For(x => x.Text).To(vm => vm.SensitivityText);
            set.Bind(_sensitivityValueSlider).For(x => x.Progress)
                .To(vm => vm.RayScannerStorage.ScanSettings.Sensitivity);

            set.Bind(_horizontalDensityTextLabel).For(x => x.Text)
                .ToTranslation("RayScanSettings.HorizontalDensity");
            set.Bind(_horizontalDensityValueLabel).For(x => x.Text)
                .To(vm => vm.RayScannerStorage.ScanSettings.HorizontalDensity);
            set.Bind(_horizontalDensityValueSlider).For(x => x.Progress)
                .To(vm => vm.RayScannerStorage.ScanSettings.HorizontalDensity);

            set.Bind(_verticalDensityTextLabel).For(x => x.Text)
                .ToTranslation("RayScanSettings.VerticalDensity");
            set.Bind(_verticalDensityValueLabel).For(x => x.Text)
                .To(vm => vm.RayScannerStorage.ScanSettings.VerticalDensity);
            set.Bind(_verticalDensityValueSlider).For(x => x.Progress)
                .To(vm => vm.RayScannerStorage.ScanSettings.VerticalDensity);

            // Each switch's Checked state is bound to its own flag on the shared ScanSettings, and
            // its label comes from a translation key.
            set.Bind(_soundsSwitch).For(x => x.Checked).To(vm => vm.RayScannerStorage.ScanSettings.IsSoundsEnabled);
            set.Bind(_soundsSwitch).For(x => x.Text).ToTranslation("RayScanSettings.Sounds");
            set.Bind(_textureSwitch).For(x => x.Checked).To(vm => vm.RayScannerStorage.ScanSettings.IsTexture);
            set.Bind(_textureSwitch).For(x => x.Text).ToTranslation("RayScanSettings.Texture");
            set.Bind(_tiltSwitch).For(x => x.Checked).To(vm => vm.RayScannerStorage.ScanSettings.IsTiltCorrection);
            set.Bind(_tiltSwitch).For(x => x.Text).ToTranslation("RayScanSettings.Tilt");
            set.Bind(_scanSuffixText).For(x => x.Hint).ToTranslation("RayScanSettings.ScanSuffixHint");
            // Input filters set in OnCreate limit what the user can type into this bound suffix.
            set.Bind(_scanSuffixText).For(x => x.Text).To(vm => vm.RayScannerStorage.ScanSettings.ScanFileNameSuffix);

            set.Bind(_previewButton).For(x => x.BindClick()).To(vm => vm.PreviewCommand);
            set.Bind(_previewButton).For(x => x.TextSource).ToTranslation("RayScanSettings.Preview");
            // Preview shows loading while it starts. It is disabled while a scan is starting, so
            // only one process can begin at a time.
            set.Bind(_previewButton).For(x => x.State).To(vm => vm.State)
                .WithConversion(
                    new AnyExpressionConverter<RayScanViewStateType, ButtonState>(x =>
                        x.HasFlag(RayScanViewStateType.StartingPreviewing)
                            ? ButtonState.Loading
                            : x.HasFlag(RayScanViewStateType.StartingScanProcess)
                                ? ButtonState.Disabled
                                : ButtonState.Default));
            // The converter resolves the text through TextProvider each time State changes,
            // instead of using ToTranslation. That lets the label switch to the zones wording
            // whenever HasSelectedZone is set.
            set.Bind(_scanButton).For(x => x.BindClick()).To(vm => vm.ScanCommand);
            set.Bind(_scanButton)
                .For(x => x.TextSource)
                .To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, string>(x =>
                    x.HasFlag(RayScanViewStateType.HasSelectedZone)
                        ? ViewModel.TextProvider.GetText("RayScan.Base.ScanWithZones")
                        : ViewModel.TextProvider.GetText("RayScanSettings.Base.Scan")));
            // Scan shows loading while the scan starts, or while waiting for an image outside a
            // preview. It is disabled while a preview is starting.
            set.Bind(_scanButton).For(x => x.State).To(vm => vm.State)
                .WithConversion(
                    new AnyExpressionConverter<RayScanViewStateType, ButtonState>(x =>
                        x.HasFlag(RayScanViewStateType.StartingScanProcess) ||
                        !ViewModel.IsPerformingPreview && x.HasFlag(RayScanViewStateType.WaitingForImage)
                            ? ButtonState.Loading
                            : x.HasFlag(RayScanViewStateType.StartingPreviewing)
                                ? ButtonState.Disabled
                                : ButtonState.Default));

            // The header is chosen by priority: taking images, then aborting, then preview, then
            // scan. It is empty otherwise.
            set.Bind(_scanProcessHeader).For(x => x.Text).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, string>(x =>
                    x.HasFlag(RayScanViewStateType.TakingImages)
                        ? ViewModel.TextProvider.GetText("RayScan.Scanning.Title.TakingImages")
                        : x.HasFlag(RayScanViewStateType.AbortingScanProcess)
                            ? ViewModel.TextProvider.GetText("RayScan.Scanning.Title.Aborting")
                            : x.HasFlag(RayScanViewStateType.PerformingPreview) || ViewModel.IsPerformingPreview
                                ? ViewModel.TextProvider.GetText("RayScan.Scanning.Title.Preview")
                                : x.HasFlag(RayScanViewStateType.PerformingScan)
                                    ? ViewModel.TextProvider.GetText("RayScan.Scanning.Title.Scanning")
                                    : string.Empty));
            // The timer hides while the process is aborting, taking images or waiting for an
            // image. The progress indicator takes its place in the last two cases.
            set.Bind(_scanProcessTimer).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(
                new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                    !x.HasFlag(RayScanViewStateType.AbortingScanProcess) &&
                    !x.HasFlag(RayScanViewStateType.TakingImages) &&
                    !x.HasFlag(RayScanViewStateType.WaitingForImage)));
            // The "mm" format shows only the minutes component, from 0 to 59. For example, 1 h 2
            // min 5 s is shown as "02:05".
            set.Bind(_scanProcessTimer).For(x => x.Text).To(vm => vm.Estimate)
                .WithConversion(new AnyExpressionConverter<TimeSpan, string>(x =>
                    x.ToString("mm\\:ss")));
            // The circular indicator shows only during the two phases that have no time estimate.
            set.Bind(_scanProcessProgress).For(x => x.BindVisible()).To(vm => vm.State).WithConversion(
                new AnyExpressionConverter<RayScanViewStateType, bool>(x =>
                    x.HasFlag(RayScanViewStateType.TakingImages) || x.HasFlag(RayScanViewStateType.WaitingForImage)));
            // The process sheet's button sends the stop command. Its loader shows while the abort
            // is in progress.
            set.Bind(_scanProcessButton).For(x => x.BindClick()).To(vm => vm.StopScanCommand);
            set.Bind(_scanProcessButton).For(x => x.State).To(vm => vm.State)
                .WithConversion(new AnyExpressionConverter<RayScanViewStateType, ButtonState>(x =>
                    x.HasFlag(RayScanViewStateType.AbortingScanProcess)
                        ? ButtonState.Loading
                        : ButtonState.Default));

            // Apply attaches every binding in the set at once, and the views receive their initial
            // values from the view model here.
            set.Apply();
        }
    }
}
