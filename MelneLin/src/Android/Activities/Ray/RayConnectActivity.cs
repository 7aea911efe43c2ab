/*
 * Runs the portrait screen for connecting to a Ray scanner, with a draggable bottom sheet that
 * shows Wi-Fi setup steps, scanner stats, an info list, a certificate button and a learning-center
 * carousel. OnCreate looks up the views, configures the sheet behaviour and its slide callback,
 * and builds the list adapters; only then does it call AddBindings. AddBindings wires MvvmCross
 * bindings and reactive subscriptions to the view model's `RayConnectStateType` flags. Further
 * subscriptions in OnCreate drive the snackbar and the no-SD toast. The sheet's peek height is
 * recomputed after the first layout and whenever the stats or Wi-Fi blocks change visibility, and
 * the toast is kept pinned just above the sheet as it slides.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Decorations;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views;
using MelneLin.Android.Views.Common;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Ray;
using AndroidX.Core.Content.Resources;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Java.Lang;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using SelteDex.Definitions.Responses;
using ReactiveUI;
using AndroidX.ConstraintLayout.Widget;

namespace MelneLin.Android.Activities.Ray;

/// <summary>
/// MvvmCross presents this activity. It also acts as the click listener for the copy-password and
/// open-settings buttons, which OnClick dispatches by view id.
/// </summary>
[MvxActivityPresentation]
[global::Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait)]
public class RayConnectActivity : BaseActivity<RayConnectViewModel>, View.IOnClickListener
{
    // Top
    private ConstraintLayout _parent;
    private MaterialButton _backButton;

    // Bottom sheet
    private ConstraintLayout _bottomSheet;
    /// <summary>
    /// Taken from `_bottomSheet` in OnCreate. LayoutBottomSheet sets its peek height, and the slide
    /// callback in `_bottomSheetCallback` reacts to its movement.
    /// </summary>
    private BottomSheetBehavior _bottomSheetBehavior;

    /// <summary>
    /// Repositioned on every slide so its bottom edge touches the sheet's top. UpdateNoSdState
    /// fades it in and out.
    /// </summary>
    private MaterialCardView _noSdToast;
    private TextView _noSdToastLabel;

    /// <summary>
    /// Fades out once the sheet is dragged open past 5% and fades back in below that.
    /// </summary>
    private TextView _serialNumber;

    /// <summary>
    /// The three step labels get numbered, partly bold text from GetStepString once, in OnCreate.
    /// </summary>
    private TextView _wifiInfoHeader;
    private TextView _wifiInfoStep1;
    private MaterialButton _copyWifiPassword;
    private TextView _wifiInfoStep2;
    private MaterialButton _openWifiSettings;
    private TextView _wifiInfoStep3;

    /// <summary>
    /// Visibility is computed in AddBindings from the state flags and the scanner's SDK details.
    /// </summary>
    private ImageButton _menu;

    /// <summary>
    /// Visibility of this block and of `_stats` comes from state flags. Layout listeners on both
    /// recompute the peek height when their visibility flips.
    /// </summary>
    private ConstraintLayout _wifiInfo;
    private ConstraintLayout _stats;
    private ImageView _memoryIcon;
    private TextView _memoryLabel;
    private ImageView _batteryIcon;
    private TextView _batteryLabel;

    private ExtendedButton _scannerInteractionButton;

    /// <summary>
    /// The top edge of this list, measured inside the sheet, becomes the sheet's peek height.
    /// </summary>
    private RecyclerView _infoList;
    private MaterialButton _certificate;

    private LearningCenter _learningCenter;
    private SimpleInfoListAdapter _infoListAdapter;

    /// <summary>
    /// Disposed in OnDestroy. This list is kept apart from the base class's `Subscriptions`, which
    /// AddBindings fills.
    /// </summary>
    private List<IDisposable> _subscriptions;

    /// <summary>
    /// Kept so OnDestroy can remove the same callback instance it added.
    /// </summary>
    private DefaultBottomSheetCallback _bottomSheetCallback;

    /// <summary>
    /// True once a fade-in has been started, so repeated UpdateNoSdState calls don't restart the
    /// same animation.
    /// </summary>
    private bool _isNoSdToastAppearing;
    /// <summary>
    /// True while the sheet is past the 5% slide threshold, so each crossing starts only one
    /// serial-number animation.
    /// </summary>
    private bool _isBottomSheetOpening;

    /// <summary>
    /// Must run after OnCreate has found every view and created `_infoListAdapter` and the
    /// learning-center adapters, because the bindings target those objects directly.
    /// </summary>
    private void AddBindings()
    {
        var bindingSet = CreateBindingSet();

        // Back
        bindingSet.Bind(_backButton)
            .For(x => x.BindClick())
            .To(vm => vm.NavigateBackCommand);

        // Center info
        bindingSet.Bind(_serialNumber)
            .For(x => x.Text)
            .To(vm => vm.ScannerDetails.SerialNumber);

        // Top menu button
        bindingSet.Bind(_menu)
            .For(x => x.BindClick())
            .To(vm => vm.MenuTapCommand);

        // Wi-Fi info
        bindingSet.Bind(_wifiInfo)
            .For(x => x.BindVisible())
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayConnectStateType, bool>(x => x.HasFlag(RayConnectStateType.WifiInfoShowing)), null);

        // Static texts are bound to translation keys instead of view-model properties.
        bindingSet.Bind(_wifiInfoHeader)
            .For(x => x.Text)
            .ToTranslation("RayConnect.BottomSheet.WifiInfo.Header");

        bindingSet.Bind(_copyWifiPassword)
            .For(x => x.Text)
            .ToTranslation("RayConnect.BottomSheet.CopyPassword");

        bindingSet.Bind(_openWifiSettings)
            .For(x => x.Text)
            .ToTranslation("ScannerWiFiConnect.BottomSheet.OpenSettings");

        // Stats
        bindingSet.Bind(_stats)
            .For(x => x.BindVisible())
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayConnectStateType, bool>(x => x.HasFlag(RayConnectStateType.Connected)), null);

        // Picks a drawable id from the SD flag: true gives the memory icon and false the no-memory
        // icon.
        bindingSet.Bind(_memoryIcon)
            .For("MvxImageViewResourceNameTargetBinding")
            .To(vm => vm.RayScannerStorage.IsSdAvailable)
            .WithConversion(new AnyExpressionConverter<bool, int>(x => x ? Resource.Drawable.ic_ray_memory : Resource.Drawable.ic_ray_no_memory), null);

        bindingSet.Bind(_memoryLabel)
            .For(x => x.Text)
            .To(vm => vm.SdFreeSpaceStr);

        // The charging icon appears only when the details, their BatteryInfo, IsAvailable and
        // IsInUse are all present and true. Null details or null BatteryInfo fall through to the
        // dead-battery icon.
        bindingSet.Bind(_batteryIcon)
            .For("MvxImageViewResourceNameTargetBinding")
            .To(vm => vm.RayScannerStorage.SdkScannerDetails)
            .WithConversion(new AnyExpressionConverter<StateDetailsResponse, int>(sdkDetails =>
            {
                return sdkDetails is { BatteryInfo: { IsAvailable: true, IsInUse: true } }
                    ? Resource.Drawable.ic_ray_battery_charging
                    : Resource.Drawable.ic_ray_battery_dead;
            }), null);

        bindingSet.Bind(_batteryLabel)
            .For(x => x.Text)
            .To(vm => vm.BatteryStr);

        // Scanner interaction button
        bindingSet.Bind(_scannerInteractionButton)
            .For(x => x.BindClick())
            .To(vm => vm.ScannerInteractionButtonCommand);

        // The Connecting flag alone decides the spinner. It shows Loading whatever other flags are
        // also set.
        bindingSet.Bind(_scannerInteractionButton)
            .For(x => x.State)
            .To(vm => vm.State)
            .WithConversion(new AnyExpressionConverter<RayConnectStateType, ButtonState>(x => x.HasFlag(RayConnectStateType.Connecting) ? ButtonState.Loading : ButtonState.Default), null);

        bindingSet.Bind(_scannerInteractionButton)
            .For(x => x.Text)
            .To(x => x.ScannerInteractionButtonTitle);

        // Info list
        bindingSet.Bind(_infoListAdapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.RayInfoCollection);

        // No SD toast
        bindingSet.Bind(_noSdToastLabel)
            .For(x => x.Text)
            .ToTranslation("RayStateToast.NoSd");

        // Certificate
        bindingSet.Bind(_certificate)
            .For(x => x.BindClick())
            .To(vm => vm.OpenCertificateCommand);

        // Hidden when the certificate link is null or empty.
        bindingSet.Bind(_certificate)
            .For(x => x.BindVisible())
            .To(vm => vm.NavigationParameter.ScannerItem.CertificateLink)
            .WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x)), null);

        bindingSet.Bind(_certificate)
            .For(x => x.Text)
            .ToTranslation("ScannerInfo.CertificateButton");

        // Learning center
        bindingSet.Bind(_learningCenter.Counter)
            .For(x => x.Text)
            .To(vm => vm.LearningCenterItems)
            .WithAnyConversion((MvxObservableCollection<LearningCenterItem> x) => $"({x.Count})");

        // The count is hidden while the LoadingLearningCenter flag is set, so "(0)" isn't shown
        // during loading.
        bindingSet.Bind(_learningCenter.Counter)
            .For(x => x.BindVisible())
            .To(vm => vm.State)
            .WithAnyConversion((RayConnectStateType x) => !x.HasFlag(RayConnectStateType.LoadingLearningCenter));

        // The mediator switches the carousel between the skeleton adapter and the real adapter. It
        // starts in skeleton mode, and after that IsSkeleton follows the LoadingLearningCenter
        // flag.
        bindingSet.Bind(new SkeletonRecyclerViewMediator(_learningCenter.Collection, _learningCenter.CollectionSkeletonAdapter, _learningCenter.CollectionAdapter) { IsSkeleton = true })
            .For(x => x.IsSkeleton)
            .To(vm => vm.State)
            .WithAnyConversion((RayConnectStateType x) => x.HasFlag(RayConnectStateType.LoadingLearningCenter));

        bindingSet.Bind(_learningCenter.CollectionAdapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.LearningCenterItems);

        // Layout
        bindingSet.Bind(FindViewById<ConstraintLayout>(Resource.Id.layer_rayConnect_bottomSheet_layer))
            .For(x => x.BindVisible())
            .To(vm => vm.UserContext.IsAuthenticated);

        // None of the bindings above take effect until Apply runs.
        bindingSet.Apply();

        // The same support command is passed for both arguments.
        this.AddSupportLayoutBindings(vm => vm.SupportTapCommand, vm => vm.SupportTapCommand);

        Subscriptions.AddRange([
            this.ViewModel.WhenValueChanged(x => x.State, notifyOnInitialValue: false)
                .Subscribe(state =>
                {
                    // Reacts only to later state changes, not the initial value. It hides the
                    // carousel when loading the learning center fails.
                    if (state.HasFlag(RayConnectStateType.ErrorLoadingLearningCenter))
                    {
                        _learningCenter.Collection.Visibility = ViewStates.Gone;
                    }
                }),
            this.ViewModel
                .WhenAnyValue(x => x.State, x => x.RayScannerStorage.SdkScannerDetails)
                .Subscribe(properties =>
                {
                    // Menu rule: when NotConnected and WifiInfoShowing are both set, the menu is
                    // hidden. When Connected, it is hidden while the scanner reports busy.
                    // Otherwise it is visible. For example, Connected with busy details gives
                    // Gone.
                    if (properties.Item1.HasFlag(RayConnectStateType.NotConnected) && properties.Item1.HasFlag(RayConnectStateType.WifiInfoShowing))
                    {
                        _menu.Visibility = ViewStates.Gone;
                        return;
                    }

                    if (properties.Item1.HasFlag(RayConnectStateType.Connected))
                    {
                        _menu.Visibility = properties.Item2.IsBusy() ? ViewStates.Gone : ViewStates.Visible;
                        return;
                    }

                    _menu.Visibility = ViewStates.Visible;
                })
        ]);

        // Wraps the RequestedFailure event as an observable, so disposing the subscription also
        // detaches the handler.
        Subscriptions.Add(Observable.FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(h => this.ViewModel.ViewInteraction.RequestedFailure += h, h => this.ViewModel.ViewInteraction.RequestedFailure -= h).Subscribe(e => OnViewInteractionFailure(e.EventArgs)));
    }

    public void OnClick(View v)
    {
        switch (v.Id)
        {
            // The command is started but not awaited. The button is disabled with a success icon,
            // and after 2000 ms it is re-enabled and the icon cleared.
            case Resource.Id.button_rayConnect_bottomSheet_copyPassword:
                ViewModel.CopyPasswordCommand.ExecuteAsync();
                _copyWifiPassword.Enabled = false;
                _copyWifiPassword.SetIconResource(Resource.Drawable.ic_ray_bottom_sheet_copy_password_success);
                // The delay continuation may run off the UI thread, so the view changes are posted
                // back with RunOnUiThread.
                Task.Delay(2_000).ContinueWith(_ => RunOnUiThread(() =>
                {
                    _copyWifiPassword.Enabled = true;
                    _copyWifiPassword.Icon = null;
                }));
                break;
            case Resource.Id.button_rayConnect_bottomSheet_openSettings:
                // Opens the system Wi-Fi settings so the user can join the scanner's network.
                StartActivity(new Intent(global::Android.Provider.Settings.ActionWifiSettings));
                break;
        }
    }

    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
        // The layout must be set before any FindViewById call below.
        SetContentView(Resource.Layout.activity_ray_connect);

        // Main part
        Snackbar = FindViewById<CustomSnackbar>(Resource.Id.snackbar);

        // Top
        _parent = FindViewById<ConstraintLayout>(Resource.Id.layout_rayConnect);
        _backButton = FindViewById<MaterialButton>(Resource.Id.button_rayConnect_back);

        // Bottom sheet
        var dimmedView = FindViewById<BottomSheetDimmedView>(Resource.Id.bottomSheetDimmedView);
        _bottomSheet = FindViewById<ConstraintLayout>(Resource.Id.layout_rayConnect_bottomSheet);
        _bottomSheetBehavior = BottomSheetBehavior.From(_bottomSheet);

        _noSdToast = FindViewById<MaterialCardView>(Resource.Id.layout_rayConnect_no_memory_card);
        _noSdToastLabel = FindViewById<TextView>(Resource.Id.textView_rayConnect_noMemory);

        _serialNumber = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_serial);

        _wifiInfoHeader = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_wifiInfo_header);
        _wifiInfoStep1 = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_wifiInfo_step1);
        _copyWifiPassword = FindViewById<MaterialButton>(Resource.Id.button_rayConnect_bottomSheet_copyPassword);
        _wifiInfoStep2 = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_wifiInfo_step2);
        _openWifiSettings = FindViewById<MaterialButton>(Resource.Id.button_rayConnect_bottomSheet_openSettings);
        _wifiInfoStep3 = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_wifiInfo_step3);

        _menu = FindViewById<ImageButton>(Resource.Id.button_rayConnect_menu);

        _wifiInfo = FindViewById<ConstraintLayout>(Resource.Id.layout_rayConnect_bottomSheet_wifiInfo);
        _stats = FindViewById<ConstraintLayout>(Resource.Id.layout_rayConnect_bottomSheet_stats);
        _memoryIcon = FindViewById<ImageView>(Resource.Id.imageView_rayConnect_bottomSheet_stats_memory_icon);
        _memoryLabel = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_stats_memory_label);
        _batteryIcon = FindViewById<ImageView>(Resource.Id.imageView_rayConnect_bottomSheet_stats_battery_icon);
        _batteryLabel = FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_stats_battery_label);

        _scannerInteractionButton = FindViewById<ExtendedButton>(Resource.Id.button_rayConnect_bottomSheet_scanner_interaction);
        // The button needs a loader attached before its bound State can show Loading.
        _scannerInteractionButton.Loader = _scannerInteractionButton.AddLoader();

        _infoList = FindViewById<RecyclerView>(Resource.Id.recyclerView_rayConnect_bottomSheet_bottomContent);
        _certificate = FindViewById<MaterialButton>(Resource.Id.button_certificate);

        _learningCenter = new LearningCenter(
            FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_learningCenter_title),
            FindViewById<TextView>(Resource.Id.textView_rayConnect_bottomSheet_learningCenter_counter),
            FindViewById<MvxRecyclerView>(Resource.Id.recyclerView_rayConnect_bottomSheet_learningCenter));

        // The snackbar animates itself and the back button when it appears.
        Snackbar.AnimateTargets.AddRange([Snackbar, _backButton]);

        // Posting defers this until after the first layout, so sheet positions and heights are
        // measured. The initial peek height is applied without animation, and the toast is placed
        // just above the sheet.
        _parent.Post(() =>
        {
            LayoutBottomSheet(false);
            _noSdToast.SetY(_bottomSheet.GetY() - _noSdToast.FullHeight());
        });
        dimmedView.AttachTo(_bottomSheetBehavior);

        // The sheet can be dragged between its states but can never be hidden completely.
        _bottomSheetBehavior.Hideable = false;
        _bottomSheetBehavior.Draggable = true;

        // Slide offset example: 0.02, 0.06, 0.10, 0.04 fades the serial out at 0.06, does nothing
        // at 0.10, and fades it back in at 0.04.
        _bottomSheetBehavior.AddBottomSheetCallback(_bottomSheetCallback = new DefaultBottomSheetCallback(
            onSlide: position =>
            {
                _noSdToast.SetY(_bottomSheet.GetY() - _noSdToast.FullHeight());
                UpdateNoSdState();
                if (position > 0.05 && !_isBottomSheetOpening)
                {
                    _isBottomSheetOpening = true;
                    ObjectAnimatorsFactory.CreateViewDisappearAnimator(_serialNumber, 150).Start();
                    return;
                }

                if (position <= 0.05 && _isBottomSheetOpening)
                {
                    _isBottomSheetOpening = false;
                    ObjectAnimatorsFactory.CreateViewAppearAnimator(_serialNumber, 150).Start();
                }
            }));

        // Only steps 1 to 3 exist, which matches the switch in GetStepString.
        _wifiInfoStep1.TextFormatted = GetStepString(1);
        _wifiInfoStep2.TextFormatted = GetStepString(2);
        _wifiInfoStep3.TextFormatted = GetStepString(3);

        _copyWifiPassword.SetOnClickListener(this);
        _openWifiSettings.SetOnClickListener(this);

        // Created here because AddBindings binds its ItemsSource.
        _infoListAdapter = new SimpleInfoListAdapter(BindingContext);
        _infoList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
        _infoList.SetAdapter(_infoListAdapter);
        _infoList.AddItemDecoration(new ColoredDividerItemDecoration(this, DividerItemDecoration.Vertical)
        {
            Drawable = GetDrawable(Resource.Drawable.divider_left_40dp_right_16dp)
        });

        // Load errors from learning-center items show a no-internet toast only for host lookup
        // failures. Other error codes are ignored.
        var collectionAdapter = new LearningCenterAdapter(BindingContext, error =>
        {
            if (error.ErrorCode == ClientError.HostLookup)
            {
                ToastManager.Show(ViewModel.TextProvider.GetText("Common.Error.NoInternetConnection.Message"), 3);
            }
        }) { ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.ray_learning_center_item) };
        // The placeholder layout and the ids of its image and title views are used while loading.
        var collectionSkeleton = new SkeletonAdapter(
            Resource.Layout.ray_learning_center_skeleton_item,
            new[]
            {
                Resource.Id.imageView_skeleton_rayLearningCenter_image,
                Resource.Id.textView_skeleton_rayLearningCenter_title
            });

        // The carousel starts on the skeleton adapter, and the mediator in AddBindings swaps it
        // later.
        _learningCenter.Collection.SetAdapter(collectionSkeleton);
        _learningCenter.Collection.SetLayoutManager(new LinearLayoutManagerWrapper(this, LinearLayoutManager.Horizontal, false));
        // Makes the horizontal carousel settle on one item after a fling.
        new LinearSnapHelper().AttachToRecyclerView(_learningCenter.Collection);

        // Stored on the group so AddBindings can hand both adapters to the mediator and bind the
        // real one's items.
        _learningCenter.CollectionAdapter = collectionAdapter;
        _learningCenter.CollectionSkeletonAdapter = collectionSkeleton;

        // Called only now, after every view and adapter it needs exists.
        AddBindings();

        // When a block appears or disappears, the info list's top moves, so the peek height is
        // recomputed with animation.
        _stats.ViewTreeObserver.AddOnGlobalLayoutListener(new VisibilityLayoutListener(_stats, onVisibilityChanged: () => LayoutBottomSheet()));
        _wifiInfo.ViewTreeObserver.AddOnGlobalLayoutListener(new VisibilityLayoutListener(_wifiInfo, onVisibilityChanged: () => LayoutBottomSheet()));
        // The SD-availability subscription also fires for the initial value, which gives the toast
        // its first evaluation.
        _subscriptions =
        [
            ViewModel.RayScannerStorage.WhenValueChanged(x => x.IsSdAvailable).Subscribe(_ => UpdateNoSdState()),
            ViewModel.RayScannerStorage.WhenValueChanged(x => x.SdkScannerDetails, notifyOnInitialValue: false).Subscribe(sdkDetails =>
            {
                // An error takes priority over busy. Null details, or details that are neither,
                // hide the snackbar.
                if (sdkDetails != null && sdkDetails.IsError())
                {
                    Snackbar.ShowIfNeeded(ViewModel.TextProvider.GetText("RayStateToast.Error"), null);
                    return;
                }

                if (sdkDetails != null && sdkDetails.IsBusy())
                {
                    Snackbar.ShowIfNeeded(ViewModel.TextProvider.GetText("RayStateToast.Busy"), null);
                    return;
                }

                Snackbar.HideIfNeeded();
            }),
            ViewModel.RayScannerStateMachine.WhenValueChanged(x => x.CurrentState).Subscribe(x =>
            {
                // Any state other than Reconnecting hides the snackbar, even one shown for SDK
                // errors, and re-evaluates the toast.
                if (x == RayScannerStateType.Reconnecting)
                {
                    Snackbar.ShowIfNeeded(ViewModel.TextProvider.GetText("RayStateToast.ConnectionLost"), null);
                    return;
                }

                Snackbar.HideIfNeeded();
                UpdateNoSdState();
            })
        ];
    }

    /// <summary>
    /// The null-conditional calls cover the case where OnCreate did not reach these assignments.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        _subscriptions?.ForEach(x => x?.Dispose());
        _bottomSheetBehavior?.RemoveBottomSheetCallback(_bottomSheetCallback);
    }

    /// <summary>
    /// Sets the peek height to the info list's top edge in sheet coordinates, so the collapsed
    /// sheet shows everything above the list. For example, a list top 320 px below the sheet's top
    /// gives a 320 px peek.
    /// </summary>
    private void LayoutBottomSheet(bool isAnimated = true)
    {
        var rect = new Rect();
        _infoList.GetDrawingRect(rect);
        _bottomSheet.OffsetDescendantRectToMyCoords(_infoList, rect);
        _bottomSheetBehavior.SetPeekHeight(rect.Top, isAnimated);
    }

    /// <summary>
    /// Shows the toast only when the sheet's top is below one third of the screen height, the SD
    /// card is missing, and the scanner is Connected. With a parent height of 1800 the cutoff is
    /// 600, so a sheet at Y 1200 qualifies and dragging it to Y 500 hides the toast.
    /// </summary>
    private void UpdateNoSdState()
    {
        bool IsShouldShowNoSdToast() =>
            _bottomSheet.GetY() > _parent.Height / 3f &&
            !ViewModel.RayScannerStorage.IsSdAvailable &&
            ViewModel.RayScannerStateMachine.CurrentState == RayScannerStateType.Connected;

        void ShowNoSdCardToastIfNeeded()
        {
            if (_isNoSdToastAppearing)
            {
                return;
            }

            _isNoSdToastAppearing = true;
            // Visibility is set at the start of the fade-in so the alpha change can be seen.
            _noSdToast.Animate()
                .SetDuration(300)
                .Alpha(1)
                .WithStartAction(new Runnable(() => _noSdToast.Visibility = ViewStates.Visible))
                .Start();
        }

        void HideNoSdCardToastIfNeeded()
        {
            if (!_isNoSdToastAppearing)
            {
                return;
            }

            _isNoSdToastAppearing = false;
            // After fading out the card is made Invisible, not Gone, so it keeps its layout space
            // for the next fade-in.
            _noSdToast.Animate()
                .SetDuration(300)
                .Alpha(0)
                .WithEndAction(new Runnable(() => _noSdToast.Visibility = ViewStates.Invisible))
                .Start();
        }

        if (IsShouldShowNoSdToast())
        {
            ShowNoSdCardToastIfNeeded();
            return;
        }

        HideNoSdCardToastIfNeeded();
    }

    /// <summary>
    /// Builds the text "n. " followed by the translated step. Only 1, 2 and 3 are handled, and any
    /// other number makes the switch expression throw.
    /// </summary>
    private SpannableString GetStepString(int stepNum)
    {
        var text = $"{stepNum}. " + stepNum switch
        {
            1 => ViewModel.TextProvider.GetText("RayConnect.BottomSheet.WifiInfo.Step1"),
            2 => ViewModel.TextProvider.GetText("RayConnect.BottomSheet.WifiInfo.Step2"),
            3 => ViewModel.TextProvider.GetText("RayConnect.BottomSheet.WifiInfo.Step3"),
        };

        var textSpannable = new SpannableString(text);
        // The bold span covers indices 0 to 3, which is exactly the number, dot and space for a
        // single-digit step, for example "2. " in "2. …".
        textSpannable.SetSpan(new StyleSpan(ResourcesCompat.GetFont(this, Resource.Font.roboto_bold)!.Style), 0, 3, SpanTypes.ExclusiveExclusive);
        return textSpannable;
    }

    /// <summary>
    /// Groups the learning-center views. The two adapters are assigned after construction, in
    /// OnCreate, because they are created later than the views.
    /// </summary>
    private class LearningCenter(
        TextView title,
        TextView counter,
        MvxRecyclerView collection)
    {
        public TextView Title { get; } = title;
        public TextView Counter { get; } = counter;
        public MvxRecyclerView Collection { get; } = collection;

        public LearningCenterAdapter CollectionAdapter { get; set; }
        public SkeletonAdapter CollectionSkeletonAdapter { get; set; }
    }
}
