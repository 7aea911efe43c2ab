/*
 * Drives the screen for connecting to a scanner over Wi-Fi. The user picks automatic or manual
 * mode, enters the network name and password, and sees memory and battery status once connected.
 * OnCreate looks up the views, chooses between a bottom-sheet layout on compact screens and a
 * floating-window layout elsewhere, and sets up input filters and SSID prefix handling before
 * calling AddBindings. AddBindings links the views to view-model properties, both through
 * MvvmCross bindings and Reactive subscriptions. Every subscription is added to Subscriptions, so
 * listeners and callbacks are released together with them.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.View;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Definitions.EventArgs;
using MelneLin.Android.Helpers;
using MelneLin.Android.InputFilters;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.Rtc;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Alrinor;
using DynamicData;
using DynamicData.Binding;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using ReactiveUI;

namespace MelneLin.Android.Activities.Alrinor;

/// <summary>
/// Because keyboard, orientation and screen-size changes are declared as handled, the activity is
/// not recreated on rotation. OnCreate therefore runs once, and config-dependent work is redone
/// through AddConfigChangedView instead.
/// </summary>
[MvxActivityPresentation]
[Activity(
    ScreenOrientation = ScreenOrientation.FullUser,
    ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation |
                           ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize,
    WindowSoftInputMode = SoftInput.AdjustResize)]
public class RtcConnectActivity : BaseActivity<RtcConnectViewModel>
{
    private ConstraintLayout _parent;
    private MaterialButton _backButton;
    /// <summary>
    /// These two are assigned only when IsCompactSmallestWidth is true and stay null otherwise.
    /// LayoutBottomSheet dereferences both without checks, so it must only run on that path.
    /// </summary>
    private ConstraintLayout _bottomSheet;
    private BottomSheetBehavior _bottomSheetBehavior;

    private ManualWifiInfoViews _manualWifiInfo;
    private AutoWifiInfoViews _autoWifiInfo;
    private StatsViews _stats;

    private ExtendedButton _scannerInteractionButton;

    private MaterialButtonToggleGroup _connectModes;
    private MaterialButton _autoMode;
    private MaterialButton _manualMode;

    private View _wifiInfo;

    /// <summary>
    /// Must run after OnCreate has found every view, since each binding captures the view instance.
    /// Bindings are collected in one set and take effect only at set.Apply. The reactive
    /// subscriptions after that call are independent of the set.
    /// </summary>
    private void AddBindings()
    {
        // State is a flags value, so HasFlag tests single bits. These converters check whether a
        // state includes Connecting or Connected, whatever other bits are set.
        var connectStateNotConnectingConverter = new AnyExpressionConverter<AlrinorRtcConnectState, bool>(
            x => !x.HasFlag(AlrinorRtcConnectState.Connecting));

        var connectStateNotConnectedConverter = new AnyExpressionConverter<AlrinorRtcConnectState, bool>(
            x => !x.HasFlag(AlrinorRtcConnectState.Connected));

        var autoWifiModeConverter = new AnyExpressionConverter<RtcWifiConnectMode, bool>(
            x => x == RtcWifiConnectMode.Auto);

        var connectStateIsConnectedConverter = new AnyExpressionConverter<AlrinorRtcConnectState, bool>(
            x => x.HasFlag(AlrinorRtcConnectState.Connected));

        var manualWifiModeConverter = new AnyExpressionConverter<RtcWifiConnectMode, bool>(
            x => x == RtcWifiConnectMode.Manual);

        var set = CreateBindingSet();

        set.Bind(_backButton).For(x => x.BindClick()).To(vm => vm.NavigateBackCommand);

        // Both mode buttons and both text fields are enabled only while the state lacks
        // Connecting, which locks the form during a connection attempt.
        set.Bind(_autoMode).For(x => x.Enabled).To(vm => vm.State).WithConversion(connectStateNotConnectingConverter);
        set.Bind(_autoMode).For(x => x.Text).ToTranslation("RtcConnect.AutoMode.Button");
        set.Bind(_manualMode).For(x => x.Enabled).To(vm => vm.State).WithConversion(connectStateNotConnectingConverter);
        set.Bind(_manualMode).For(x => x.Text).ToTranslation("RtcConnect.ManualMode.Button");
        set.Bind(_manualWifiInfo.GoToSettings).For(x => x.Text).ToTranslation("ScannerWiFiConnect.BottomSheet.OpenSettings");

        // The disconnect notice and the Wi-Fi form show only while not Connected. The stats panel
        // below uses the opposite test, so exactly one of the two groups is visible for any state.
        set.Bind(FindViewById(Resource.Id.view_rtc_disconnect_info)).For(x => x.BindVisible())
            .To(vm => vm.State)
            .WithConversion(connectStateNotConnectedConverter);
        set.Bind(_wifiInfo).For(x => x.BindVisible()).To(vm => vm.State)
            .WithConversion(connectStateNotConnectedConverter);
        set.Bind(_manualWifiInfo.View).For(x => x.BindVisible()).To(vm => vm.WifiConnectMode)
            .WithConversion(manualWifiModeConverter);

        set.Bind(_autoWifiInfo.View).For(x => x.BindVisible()).To(vm => vm.WifiConnectMode)
            .WithConversion(autoWifiModeConverter);
        set.Bind(_autoWifiInfo.Description).For(x => x.Text).ToTranslation("RtcConnect.AutoMode.Description");
        set.Bind(_autoWifiInfo.WifiSsidText).For(x => x.Text).To(vm => vm.WifiSsid);
        set.Bind(_autoWifiInfo.WifiSsid).For(x => x.Enabled).To(vm => vm.State).WithConversion(connectStateNotConnectingConverter);
        set.Bind(_autoWifiInfo.WifiPasswordText).For(x => x.Text).To(vm => vm.WifiPassword);
        set.Bind(_autoWifiInfo.WifiPassword).For(x => x.Enabled).To(vm => vm.State).WithConversion(connectStateNotConnectingConverter);
        set.Bind(_autoWifiInfo.WifiPasswordText).For(x => x.Hint).ToTranslation("Fields.Placeholders.Password");
        set.Bind(_autoWifiInfo.View).For(x => x.BindVisible()).To(vm => vm.WifiConnectMode)
            .WithConversion(autoWifiModeConverter);

        set.Bind(_stats.View)
            .For(x => x.BindVisible()).To(vm => vm.State)
            .WithConversion(connectStateIsConnectedConverter);
        // A null MemoryStatus counts as not attached, so the image, tint and label colour all fall
        // back to the second resource until a response arrives.
        set.Bind(_stats.MemoryImage)
            .For("MvxImageViewResourceNameTargetBinding").To(vm => vm.AlrinorFacadeSubscriber.MemoryStatus)
            .WithConversion(new AnyExpressionConverter<SolbeRio.Definitions.Responses.MemoryResponse, int>(
                x => x?.IsAttached == true ? Resource.Drawable.sl_memory : Resource.Drawable.shape_memory));
        set.Bind(_stats.MemoryImage)
            .For(x => x.ImageTintList).To(vm => vm.AlrinorFacadeSubscriber.MemoryStatus)
            .WithConversion(new AnyExpressionConverter<SolbeRio.Definitions.Responses.MemoryResponse, ColorStateList>(
                x => Resources.GetColorStateList(x?.IsAttached == true ?
                    Resource.Color.select_96 :
                    Resource.Color.select_273, null)));
        set.Bind(_stats.MemoryLabel).For(x => x.Text).To(vm => vm.AlrinorFacadeSubscriber.MemoryStr);
        set.Bind(_stats.MemoryLabel).For("TextViewTextColorBinding")
            .To(vm => vm.AlrinorFacadeSubscriber.MemoryStatus)
            .WithConversion(new AnyExpressionConverter<SolbeRio.Definitions.Responses.MemoryResponse, int>(
                x => x?.IsAttached == true ?
                    Resource.Color.select_96 :
                    Resource.Color.select_273));
        // Each tuple pairs a label and icon with the expression for one battery side. The loop can
        // then bind both sides identically: text, colour and icon percent.
        var batteryViews =
            new (TextView label, RtcBatteryIcon icon, System.Linq.Expressions.Expression<Func<RtcConnectViewModel, object>> connection)[]
            {
                (_stats.Battery1Label, _stats.Battery1Image, vm => vm.AlrinorFacadeSubscriber.BatteryStatus.LowSidePercent),
                (_stats.Battery2Label, _stats.Battery2Image, vm => vm.AlrinorFacadeSubscriber.BatteryStatus.HighSidePercent)
            };

        foreach (var tuple in batteryViews)
        {
            var (label, icon, expression) = tuple;

            // Math.Round uses banker's rounding by default. 57.5 becomes "58%", while 56.5 becomes
            // "56%".
            set.Bind(label).For(x => x.Text).To(expression)
                .WithConversion(
                    new AnyExpressionConverter<double, string>(
                        x => $"{Math.Round(x)}%"));
            // Any value above 0 gets the first colour; 0 or below gets the second.
            set.Bind(label).For("TextViewTextColorBinding").To(expression)
                .WithConversion(
                    new AnyExpressionConverter<double, int>(
                        x => x > 0 ? Resource.Color.select_96 : Resource.Color.select_273));
            set.Bind(icon).For(x => x.Percent).To(expression);
        }

        // The binding target is given by name, which maps the click to
        // ScannerInteractionButtonCommand. The button's visual state is set separately by the
        // State/Memory/IsValidForm subscription below.
        set.Bind(_scannerInteractionButton).For("ViewClickOnlyBinding").To(vm => vm.ScannerInteractionButtonCommand);
        set.Bind(_scannerInteractionButton).For(x => x.TextSource).To(x => x.ScannerInteractionButtonTitle);

        // Compact layouts hide the serial number and scanner info inside the bottom sheet. The
        // peek height is recomputed whenever their visibility changes, because the collapsed sheet
        // must end just below the interaction button.
        if (IsCompactSmallestWidth)
        {
            var serialNumber = FindViewById<TextView>(Resource.Id.tv_bottom_sheet_serial_number_title);
            var scannerInfo = FindViewById<View>(Resource.Id.view_bottom_sheet_hidden_items);
            scannerInfo.ViewTreeObserver.AddOnGlobalLayoutListener(
                new VisibilityLayoutListener(scannerInfo, () => LayoutBottomSheet()));
            serialNumber.ViewTreeObserver.AddOnGlobalLayoutListener(
                new VisibilityLayoutListener(serialNumber, () => LayoutBottomSheet()));
            var bottomSheetOpeningAnimations = new AnimatorSet();
            bottomSheetOpeningAnimations.PlayTogether(
                ObjectAnimator.OfFloat(serialNumber, "Alpha", 1f, 0f).SetDuration(150),
                ObjectAnimator.OfFloat(scannerInfo, "Alpha", 0f, 1f).SetDuration(150));
            var bottomSheetClosingAnimations = new AnimatorSet();
            bottomSheetClosingAnimations.PlayTogether(
                ObjectAnimator.OfFloat(serialNumber, "Alpha", 0f, 1f).SetDuration(150),
                ObjectAnimator.OfFloat(scannerInfo, "Alpha", 1f, 0f).SetDuration(150));
            // The callback's argument is the sheet's slide offset. Above 0.1 the serial-number
            // title fades out and the hidden items fade in over 150 ms; at 0.1 or below the
            // reverse happens. Each branch cancels the other set first, so two animators never
            // drive the same alpha at once.
            var bottomSheetCallback = new DefaultBottomSheetCallback(
                position =>
                {
                    // Checking Alpha stops an animation from restarting when the views already sit
                    // at its end values, for example on every small drag past 0.1.
                    if (position > 0.1 && !bottomSheetOpeningAnimations.IsRunning && serialNumber.Alpha != 0)
                    {
                        bottomSheetClosingAnimations.Cancel();
                        bottomSheetOpeningAnimations.Start();
                    }
                    else if (position <= 0.1 && !bottomSheetClosingAnimations.IsRunning && serialNumber.Alpha != 1)
                    {
                        bottomSheetOpeningAnimations.Cancel();
                        bottomSheetClosingAnimations.Start();
                    }
                });
            _bottomSheetBehavior?.AddBottomSheetCallback(bottomSheetCallback);

            set.Bind(FindViewById<TextView>(Resource.Id.tv_bottom_sheet_serial_number_label))
                .For(x => x.Text).ToTranslation("RayInfoTitles.SerialNumber");
            set.Bind(serialNumber).For(x => x.Text).To(vm => vm.SerialNumber);
            set.Bind(FindViewById<TextView>(Resource.Id.tv_small_offset_serial_number)).For(x => x.Text).To(vm => vm.SerialNumber);
            set.Bind(FindViewById<ConstraintLayout>(Resource.Id.view_support_backdrop)).For(x => x.BindVisible()).To(vm => vm.UserContext.IsAuthenticated);
            this.AddSupportLayoutBindings<RtcConnectActivity, RtcConnectViewModel>(
                vm => vm.SupportTapCommand, vm => vm.SupportTapCommand);

            // The sheet callback is removed when Subscriptions is disposed, because the behavior
            // outlives nothing but still holds the lambda and its captured views.
            Subscriptions.AddRange([
                Disposable.Create(() => _bottomSheetBehavior?.RemoveBottomSheetCallback(bottomSheetCallback)),
                ViewModel
                    .WhenAnyValue(x => x.SerialNumber)
                    .Subscribe(s =>
                    {
                        // An empty or null serial number hides both the title and the hidden-items
                        // block. The early return skips work when the visibility is already
                        // correct.
                        var visibility = string.IsNullOrEmpty(s) ? ViewStates.Gone : ViewStates.Visible;

                        if (serialNumber.Visibility == visibility)
                            return;

                        serialNumber.Visibility = scannerInfo.Visibility = visibility;
                        // After a visibility change, the alphas are set directly from the current
                        // sheet state instead of animating. An expanded sheet gets title 0 and
                        // info 1; any other state gets title 1 and info 0.
                        var (viewAlpha, viewInfoAlpha) = _bottomSheetBehavior.State == BottomSheetBehavior.StateExpanded
                            ? (0F, 1F)
                            : (1F, 0F);
                        serialNumber.Alpha = viewAlpha;
                        scannerInfo.Alpha = viewInfoAlpha;
                    })
            ]);
        }

        // Apply activates every binding declared above, including those added inside the compact
        // branch.
        set.Apply();

        // WhenAnyValue emits the current mode at once, so the toggle group is checked on start.
        // ButtonChecked fires on both check and uncheck, and the filter on P2 (checked) keeps only
        // the newly checked button, whose id in P1 picks the mode.
        Subscriptions.AddRange(new[]
        {
            ViewModel
                .WhenAnyValue(x => x.WifiConnectMode)
                .Subscribe(x => _connectModes.Check(x == RtcWifiConnectMode.Auto ?
                    Resource.Id.rtc_connect_auto :
                    Resource.Id.rtc_connect_manual)),
            Observable.FromEventPattern<MaterialButtonToggleGroup.ButtonCheckedEventArgs>(
                    h => _connectModes.ButtonChecked += h,
                    h => _connectModes.ButtonChecked -= h)
                .Where(x => x.EventArgs.P2)
                .Do(_ => this.HideKeyboard())
                .Subscribe(x => ViewModel.WifiConnectMode = x.EventArgs.P1 == Resource.Id.rtc_connect_auto ?
                    RtcWifiConnectMode.Auto :
                    RtcWifiConnectMode.Manual),
            ViewModel
                .WhenAnyValue(
                    x => x.State,
                    x => x.AlrinorFacadeSubscriber.MemoryStatus,
                    x => x.IsValidForm)
                .Subscribe(x =>
                {
                    // Connected wins over form validity. When connected, the button shows Default
                    // if memory is attached and Warning otherwise. When not connected, an invalid
                    // form gives Disabled, and a valid form gives Loading while Connecting and
                    // Default otherwise.
                    if (x.Item1.HasFlag(AlrinorRtcConnectState.Connected))
                        _scannerInteractionButton.State = x.Item2?.IsAttached == true ?
                            MelneLin.Definitions.Types.ButtonState.Default :
                            MelneLin.Definitions.Types.ButtonState.Warning;
                    else if (!x.Item3)
                        _scannerInteractionButton.State = MelneLin.Definitions.Types.ButtonState.Disabled;
                    else
                        _scannerInteractionButton.State = x.Item1.HasFlag(AlrinorRtcConnectState.Connecting) ?
                            MelneLin.Definitions.Types.ButtonState.Loading :
                            MelneLin.Definitions.Types.ButtonState.Default;
                }),
            ViewModel
                .WhenAnyValue(x => x.State)
                .Subscribe(_ => this.HideKeyboard()),
            ViewModel.AlrinorFacadeSubscriber
                .WhenValueChanged(x => x.MemoryStatus, false)
                .Scan(
                    (Previous: null as SolbeRio.Definitions.Responses.MemoryResponse,
                        Current: null as SolbeRio.Definitions.Responses.MemoryResponse),
                    (previous, current) => (previous.Current, current))
                .Subscribe(x =>
                {
                    // The toast shows only on a change from attached to explicitly not attached. A
                    // change to null, or a first value, does not show it.
                    if (x.Previous?.IsAttached == true &&
                        x.Current?.IsAttached == false)
                        ToastManager.Show(ViewModel.TextProvider.GetText("RtcNoMemory.Toast"), 3);
                })
        });
    }

    protected override void OnCreate(Bundle bundle)
    {
        // base.OnCreate must run first because GetStepString and AddBindings read ViewModel.
        base.OnCreate(bundle);

        SetContentView(Resource.Layout.rtc_connect_view);

        _parent = FindViewById<ConstraintLayout>(Resource.Id.parent);
        _backButton = FindViewById<MaterialButton>(Resource.Id.rtc_connect_back_btn);
        _connectModes = FindViewById<MaterialButtonToggleGroup>(Resource.Id.tbg_connect_modes);
        _autoMode = FindViewById<MaterialButton>(Resource.Id.rtc_connect_auto);
        _manualMode = FindViewById<MaterialButton>(Resource.Id.rtc_connect_manual);
        _wifiInfo = FindViewById(Resource.Id.view_wifi_info);

        _manualWifiInfo = new ManualWifiInfoViews(
            FindViewById(Resource.Id.view_manual_wifi_info),
            FindViewById<TextView>(Resource.Id.tv_manual_wifi_info_step_1),
            FindViewById<MaterialButton>(Resource.Id.btn_go_to_settings),
            FindViewById<TextView>(Resource.Id.tv_manual_wifi_info_step_2));

        _autoWifiInfo = new AutoWifiInfoViews(
            FindViewById(Resource.Id.view_auto_wifi_info),
            FindViewById<TextView>(Resource.Id.tv_auto_wifi_info_description),
            FindViewById<ExtendedTextInputLayout>(Resource.Id.wifi_ssid),
            FindViewById<ExtendedTextInputEditText>(Resource.Id.wifi_ssid_text),
            FindViewById<ExtendedTextInputLayout>(Resource.Id.wifi_password),
            FindViewById<TextInputEditText>(Resource.Id.wifi_password_text));

        _stats = new StatsViews(
            FindViewById<ConstraintLayout>(Resource.Id.view_stats),
            FindViewById<ImageView>(Resource.Id.iv_battery_memory),
            FindViewById<TextView>(Resource.Id.tv_battery_memory),
            FindViewById<RtcBatteryIcon>(Resource.Id.iv_battery_low_side),
            FindViewById<TextView>(Resource.Id.tv_battery_low_side),
            FindViewById<RtcBatteryIcon>(Resource.Id.iv_battery_high_side),
            FindViewById<TextView>(Resource.Id.tv_battery_high_side));

        _scannerInteractionButton = FindViewById<ExtendedButton>(Resource.Id.scanner_interaction_button);
        // The loader is attached once here; the Loading button state set in AddBindings depends on
        // it.
        _scannerInteractionButton.Loader = _scannerInteractionButton.AddLoader();

        _manualWifiInfo.Step1Label.TextFormatted = GetStepString(1);
        _manualWifiInfo.Step2Label.TextFormatted = GetStepString(2);

        if (IsCompactSmallestWidth)
        {
            var background = FindViewById<BottomSheetDimmedView>(Resource.Id.fl_background_dimmed);
            _bottomSheet = FindViewById<ConstraintLayout>(Resource.Id.bottom_sheet);
            _bottomSheetBehavior = BottomSheetBehavior.From(_bottomSheet);
            // This is posted so it runs after the first layout pass, when the button's position
            // inside the sheet is known. It is not animated because the sheet is only being placed
            // initially.
            _parent.Post(() => LayoutBottomSheet(false));
            background.AttachTo(_bottomSheetBehavior);
            _bottomSheetBehavior.Hideable = false;
            _bottomSheetBehavior.Draggable = true;

            // Each listener re-peeks the sheet when its view's visibility changes, since the
            // button's offset inside the sheet moves with the sections above it.
            _stats.View.ViewTreeObserver.AddOnGlobalLayoutListener(
                new VisibilityLayoutListener(_stats.View, () => LayoutBottomSheet()));
            _wifiInfo.ViewTreeObserver.AddOnGlobalLayoutListener(
                new VisibilityLayoutListener(_wifiInfo, () => LayoutBottomSheet()));
            _manualWifiInfo.View.ViewTreeObserver.AddOnGlobalLayoutListener(
                new VisibilityLayoutListener(_manualWifiInfo.View, () => LayoutBottomSheet()));
            _autoWifiInfo.View.ViewTreeObserver.AddOnGlobalLayoutListener(
                new VisibilityLayoutListener(_autoWifiInfo.View, () => LayoutBottomSheet()));
        }
        else
        {
            var floatingWindowMargin = Resources.GetDimensionPixelSize(Resource.Dimension.floating_window_margin);
            var floatingWindow = FindViewById<View>(Resource.Id.floating_window);
            var floatingWindowLayoutParameters = (ViewGroup.MarginLayoutParams)floatingWindow.LayoutParameters;
            var scrollWithDividerMediator = new NestedScrollWithDividersMediator(
                FindViewById<AndroidX.Core.Widget.NestedScrollView>(Resource.Id.wifi_info_scroll),
                FindViewById(Resource.Id.floating_window_divider));
            var background = FindViewById<ImageView>(Resource.Id.iv_rtc_connect_background);

            // On every reported configuration change the background is set to the landscape image
            // and the divider check is posted again, because the scroll content's size may have
            // changed.
            FindViewById<ConstraintLayout>(Resource.Id.parent).AddConfigChangedView(c =>
            {
                background.SetImageResource(Resource.Drawable.settings_background_landscape);
                ShowDividers();
            });
            ShowDividers();

            // Posting defers the check until after layout, so the mediator measures the scroll
            // view with its final size.
            void ShowDividers()
            {
                _parent.Post(() => scrollWithDividerMediator.ShowDividersIfNeeded());
            }

            // With the keyboard shown, the top and bottom margins drop to 0. Below API R the
            // bottom margin is the base margin minus the view's bottom padding. On R and later it
            // is the base margin when the keyboard is hidden; when shown it is imeBottom minus
            // systemBarsBottom. For example, a 900 px keyboard and 60 px system bars give a bottom
            // margin of 840, lifting the window above the keyboard.
            void Layout(View view, WindowInsetsCompat windowInsets)
            {
                var isImeVisible = windowInsets.IsVisible(WindowInsetsCompat.Type.Ime());
                var margins = isImeVisible ? 0 : floatingWindowMargin;
                floatingWindowLayoutParameters.BottomMargin = margins - (Build.VERSION.SdkInt < BuildVersionCodes.R ?
                    view.PaddingBottom :
                    isImeVisible ?
                        -windowInsets.GetInsets(WindowInsetsCompat.Type.Ime()).Bottom +
                        windowInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom :
                        0);
                floatingWindowLayoutParameters.TopMargin = margins;
                floatingWindow.LayoutParameters = floatingWindowLayoutParameters;
                ShowDividers();
            }

            void ClearInsetsListener()
            {
                ViewCompat.SetOnApplyWindowInsetsListener(Window.DecorView.RootView, null);
            }

            // Below R the system resizes the window for the keyboard. From R on, resizing is
            // turned off and the insets listener moves the window itself, which keeps these two
            // mechanisms from applying twice.
            Window.SetSoftInputMode(Build.VERSION.SdkInt < BuildVersionCodes.R ?
                SoftInput.AdjustResize :
                SoftInput.AdjustNothing);
            ViewCompat.SetOnApplyWindowInsetsListener(Window.DecorView.RootView,
                new DefaultOnApplyWindowInsetsListener(Layout));
            // The insets listener is removed from the decor view when subscriptions are disposed,
            // so Layout is not called for a finished activity.
            Subscriptions.Add(Disposable.Create(ClearInsetsListener));
        }

        _manualWifiInfo.GoToSettings.SetOnClickListener(new DefaultClickListener(
            _ => StartActivity(new Intent(Settings.ActionWifiSettings))));

        // The 19-character limit (prefix + seven digits) is applied before the regex handler, so a
        // pasted value longer than 19 is cut first and then checked against the pattern.
        _autoWifiInfo.WifiSsidText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(19) });
        // The password is capped at 32 characters, and any whitespace character is dropped as it
        // is typed or pasted.
        _autoWifiInfo.WifiPasswordText.SetFilters(new IInputFilter[]
        {
            new InputFilterLengthFilter(32),
            new CharInputFilter(c => !Java.Lang.Character.IsWhitespace(c))
        });

        // The pattern accepts only the fixed prefix followed by zero to seven digits, so the bare
        // prefix itself is valid.
        var regex = new System.Text.RegularExpressions.Regex(
            "^BrinotroRay-\\d{0,7}$",
            System.Text.RegularExpressions.RegexOptions.Compiled);

        AddBindings();
        // This is called once so the eye icon matches any text already in the field before the
        // first TextChanged event.
        UpdatePasswordIconVisibility();

        // Holds the last SSID text that matched the pattern. It starts empty, which does not
        // match, so the first invalid edit falls through to the bare prefix.
        var beforeString = string.Empty;

        // A collapsed cursor placed inside the prefix is moved to the end of the text. This only
        // happens once the text is at least as long as the prefix, so the prefix cannot be edited
        // in place.
        Subscriptions.AddRange(new[]
        {
            Observable.FromEventPattern<SelectionChangedEventArgs>(
                    h => _autoWifiInfo.WifiSsidText.SelectionChanged += h,
                    h => _autoWifiInfo.WifiSsidText.SelectionChanged -= h)
                .Where(e => e.EventArgs.SelectionStart == e.EventArgs.SelectionEnd &&
                            e.EventArgs.SelectionStart < "BrinotroRay-".Length)
                .Where(_ => _autoWifiInfo.WifiSsidText.Text?.Length >= "BrinotroRay-".Length)
                .Subscribe(_ => _autoWifiInfo.WifiSsidText.SetSelection(_autoWifiInfo.WifiSsidText.Text?.Length ?? 0)),
            Observable.FromEventPattern<TextChangedEventArgs>(
                    h => _autoWifiInfo.WifiSsidText.TextChanged += h,
                    h => _autoWifiInfo.WifiSsidText.TextChanged -= h)
                .Subscribe(_ =>
                {
                    var text = _autoWifiInfo.WifiSsidText.Text ?? string.Empty;

                    // A valid text is remembered. An invalid text is first tried with the prefix
                    // prepended: empty input becomes "BrinotroRay-" and a pasted "1234" becomes
                    // "BrinotroRay-1234". If that also fails, for example "BrinotroRay-12a", the
                    // last valid text is restored.
                    if (regex.IsMatch(text))
                    {
                        beforeString = text;
                    }
                    else
                    {
                        var nextText = "BrinotroRay-" + text;

                        if (regex.IsMatch(nextText))
                            _autoWifiInfo.WifiSsidText.Text = beforeString = nextText;
                        else if (regex.IsMatch(beforeString))
                            _autoWifiInfo.WifiSsidText.Text = beforeString;
                        else
                            _autoWifiInfo.WifiSsidText.Text = beforeString = "BrinotroRay-";
                    }

                    // The cursor is moved to the end after every edit, which keeps typing after
                    // the prefix.
                    _autoWifiInfo.WifiSsidText.SetSelection(_autoWifiInfo.WifiSsidText.Text.Length);
                }),
            Observable.FromEventPattern<TextChangedEventArgs>(
                    h => _autoWifiInfo.WifiPasswordText.TextChanged += h,
                    h => _autoWifiInfo.WifiPasswordText.TextChanged -= h)
                .Subscribe(_ => UpdatePasswordIconVisibility())
        });
    }

    /// <summary>
    /// Resource id 0 clears the end icon, so the eye icon appears only while the password field has
    /// text.
    /// </summary>
    private void UpdatePasswordIconVisibility()
    {
        _autoWifiInfo.WifiPassword.SetEndIconDrawable(
            string.IsNullOrEmpty(_autoWifiInfo.WifiPasswordText?.Text) ?
                0 :
                Resource.Drawable.eye_icon);
    }

    /// <summary>
    /// The button's drawing rectangle is converted into the bottom sheet's coordinates. The peek
    /// height is then the button's bottom plus the offset05 spacing, so the collapsed sheet ends
    /// just below the button.
    /// </summary>
    private void LayoutBottomSheet(bool isAnimated = true)
    {
        var rect = new global::Android.Graphics.Rect();
        _scannerInteractionButton.GetDrawingRect(rect);
        _bottomSheet.OffsetDescendantRectToMyCoords(_scannerInteractionButton, rect);
        _bottomSheetBehavior.SetPeekHeight(rect.Bottom + Resources.GetDimensionPixelSize(Resource.Dimension.offset05),
            isAnimated);
    }

    /// <summary>
    /// Builds the "n. text" line for the manual Wi-Fi steps. Only 1 and 2 have a case, and any
    /// other value makes the switch expression throw. The span covers the first three characters
    /// (digit, period, space) in the semibold font's style, which fits single-digit steps only.
    /// </summary>
    private SpannableString GetStepString(int stepNum)
    {
        string stepString = stepNum switch
        {
            1 => ViewModel.TextProvider.GetText("RtcConnect.BottomSheet.ManualWifiInfo.Step1"),
            2 => ViewModel.TextProvider.GetText("RtcConnect.BottomSheet.ManualWifiInfo.Step2")
        };

        var spannableString = new SpannableString($"{stepNum}. {stepString}");
        spannableString.SetSpan(new StyleSpan(ResourcesCompat.GetFont(this, Resource.Font.semibold).Style), 0, 3, SpanTypes.ExclusiveExclusive);

        return spannableString;
    }

    /// <summary>
    /// Groups the manual-mode views so bindings and listeners can reach them through one field.
    /// </summary>
    private class ManualWifiInfoViews
    {
        public ManualWifiInfoViews(
            View view,
            TextView step1Label,
            MaterialButton goToSettings,
            TextView step2Label)
        {
            View = view;
            Step1Label = step1Label;
            GoToSettings = goToSettings;
            Step2Label = step2Label;
        }

        public View View { get; }
        public TextView Step1Label { get; }
        public TextView Step2Label { get; }
        public MaterialButton GoToSettings { get; }
    }

    /// <summary>
    /// Groups the automatic-mode views: the section root, its description, and each text field's
    /// layout together with its edit text. Enabled state is bound on the layouts and text on the
    /// edit texts.
    /// </summary>
    private class AutoWifiInfoViews
    {
        public AutoWifiInfoViews(
            View view,
            TextView description,
            TextInputLayout wifiSsid,
            ExtendedTextInputEditText wifiSsidText,
            TextInputLayout wifiPassword,
            TextInputEditText wifiPasswordText)
        {
            View = view;
            Description = description;
            WifiSsid = wifiSsid;
            WifiSsidText = wifiSsidText;
            WifiPassword = wifiPassword;
            WifiPasswordText = wifiPasswordText;
        }

        public View View { get; }
        public TextView Description { get; }
        public TextInputEditText WifiPasswordText { get; }
        public TextInputLayout WifiPassword { get; }
        public ExtendedTextInputEditText WifiSsidText { get; }
        public TextInputLayout WifiSsid { get; }
    }

    /// <summary>
    /// Groups the connected-state stats views. Battery 1 is bound to the low-side percent and
    /// battery 2 to the high-side percent in AddBindings.
    /// </summary>
    private class StatsViews
    {
        public StatsViews(
            ConstraintLayout view,
            ImageView memoryImage,
            TextView memoryLabel,
            RtcBatteryIcon battery1Image,
            TextView battery1Label,
            RtcBatteryIcon battery2Image,
            TextView battery2Label)
        {
            View = view;
            MemoryImage = memoryImage;
            MemoryLabel = memoryLabel;
            Battery1Image = battery1Image;
            Battery1Label = battery1Label;
            Battery2Image = battery2Image;
            Battery2Label = battery2Label;
        }

        public ConstraintLayout View { get; }
        public ImageView MemoryImage { get; }
        public TextView MemoryLabel { get; }
        public RtcBatteryIcon Battery1Image { get; }
        public TextView Battery1Label { get; }
        public RtcBatteryIcon Battery2Image { get; }
        public TextView Battery2Label { get; }
    }
}
