/*
 * Shows one scanner on a phone-sized screen: an image picked from its type, its name and serial
 * number, and a bound list of info items inside a draggable bottom sheet, plus buttons wired to
 * view model commands. OnCreate first finds the views, then builds the open/close animation pair.
 * The animations need _serialNumber and _infoList to be assigned already, so they are built before
 * the sheet callback that plays them is registered. The callback swaps the serial number and the
 * list as the sheet crosses a small slide threshold. Text, list items, visibility and commands all
 * come from the view model through MvvmCross bindings.
 */
using System;
using System.Linq.Expressions;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Business.Definitions.Types.MyBrinotro;
using MelneLin.Android.Adapters;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Decorations;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Helpers;
using MelneLin.ViewModels.Scanners;
using Google.Android.Material.Button;
using Google.Android.Material.BottomSheet;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Activities.Scanners;

[MvxActivityPresentation]
[Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = global::Android.Views.SoftInput.AdjustNothing)]
public class ScannerInfoPhoneActivity : BaseActivity<ScannerInfoViewModel>, IPhoneView
{
    private TextView _serialNumber;
    private RecyclerView _infoList;
    /// <summary>
    /// True once the sheet has moved past the threshold. It makes each crossing start exactly one
    /// animation, not one on every slide callback.
    /// </summary>
    private bool _isBottomSheetOpening;
    /// <summary>
    /// openAnim fades out the serial number and shows the list; closeAnim does the reverse. Each
    /// runs 150 ms.
    /// </summary>
    private (AnimatorSet openAnim, AnimatorSet closeAnim) _bottomSheetAnimations;
    
    protected override void OnCreate(Bundle bundle)
    {
        base.OnCreate(bundle);
        SetContentView(Resource.Layout.ScannerInfoView);

        var layout = FindViewById<ConstraintLayout>(Resource.Id.main_layout);

        var scannerImage = FindViewById<ImageView>(Resource.Id.scanner_image);
        var reportButton = FindViewById<MaterialButton>(Resource.Id.report_button);

        var dimmedView = FindViewById<BottomSheetDimmedView>(Resource.Id.scrim_view);
        var infoBlock = FindViewById<ConstraintLayout>(Resource.Id.info_block);
        var behavior = BottomSheetBehavior.From(infoBlock);
        
        var scannerName = FindViewById<TextView>(Resource.Id.scanner_name);
        _serialNumber = FindViewById<TextView>(Resource.Id.serial_number);
        
        _infoList = FindViewById<RecyclerView>(Resource.Id.info_collection);

        var certButton = FindViewById<MaterialButton>(Resource.Id.cert_button);

        // Some types share an icon, such as Micro and Micro2. Any type not listed here falls back
        // to default_icon.
        scannerImage.SetImageResource(ViewModel.NavigationParameter.ScannerItem.ScannerType switch
        {
            ScannerType.Micro => Resource.Drawable.micro_icon,
            ScannerType.Micro2 => Resource.Drawable.micro_icon,
            ScannerType.Micro2Color => Resource.Drawable.micro_2icon,
            ScannerType.Micro2ColorBlack => Resource.Drawable.micro_2icon,
            ScannerType.Leo => Resource.Drawable.leo_icon,
            ScannerType.Eva => Resource.Drawable.eva_icon,
            ScannerType.Sp => Resource.Drawable.spot_icon,
            ScannerType.Spider2 => Resource.Drawable.spider_icon,
            ScannerType.Lunaa => Resource.Drawable.lunaa,
            _ => Resource.Drawable.default_icon
        });

        // Must come after the FindViewById calls above, because the animators capture
        // _serialNumber and _infoList.
        SetupBottomSheetAnimations();
        dimmedView.AttachTo(behavior);
        // With Hideable off, the sheet cannot be dragged below its peek height, so the serial
        // number stays visible.
        behavior.Hideable = false;
        behavior.Draggable = true;
        behavior.AddBottomSheetCallback(new DefaultBottomSheetCallback(
            position =>
            {
                // Example: a value of 0.3 with the flag false starts openAnim, and a later 0.4
                // does nothing. Dropping to 0.02 then starts closeAnim. The opposite animation is
                // cancelled first so the two never animate the same views at once.
                if (position > 0.05 && !_isBottomSheetOpening)
                {
                    _isBottomSheetOpening = true;
                    _bottomSheetAnimations.closeAnim.Cancel();
                    _bottomSheetAnimations.openAnim.Start();
                }
                else if (position <= 0.05 && _isBottomSheetOpening)
                {
                    _isBottomSheetOpening = false;
                    _bottomSheetAnimations.openAnim.Cancel();
                    _bottomSheetAnimations.closeAnim.Start();
                }
            }
        ));

        // One item template is used for every row. The adapter shares the activity's binding
        // context.
        var adapter = new SimpleInfoListAdapter((IMvxAndroidBindingContext)BindingContext)
        {
            ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.v2_item_scanner_info_simple)
        };
        _infoList.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Vertical, false));
        _infoList.SetAdapter(adapter);
        _infoList.AddItemDecoration(new ColoredDividerItemDecoration(this, DividerItemDecoration.Vertical)
        {
            Drawable = GetDrawable(Resource.Drawable.line_divider_v2)
        });

        // Hack to get bottom sheet behavior to work
        layout.Post(() =>
        {
            // Runs after the layout pass, when the serial number has its real size. Its rect is
            // mapped into infoBlock coordinates, so rect.Bottom is the distance from the sheet's
            // top to the serial number's bottom. Using it as the peek height makes the collapsed
            // sheet end just below the serial number; for example, a bottom of 120 px gives a peek
            // of 120 px.
            var rect = new Rect();
            _serialNumber.GetDrawingRect(rect);
            infoBlock.OffsetDescendantRectToMyCoords(_serialNumber, rect);

            behavior.SetPeekHeight(rect.Bottom, false);
        });
        
        this.BindClick(reportButton, vm => vm.NavigateBackCommand);
        
        this.AddOneWayBinding(scannerName, x => x.Text, vm => vm.ScannerName);
        this.AddOneWayBinding(_serialNumber, x => x.Text, vm => vm.NavigationParameter.ScannerItem.SerialNumber);
        
        this.AddOneWayBinding(adapter, x => x.ItemsSource, vm => vm.InfoCollection);
        
        this.BindClick(certButton, vm => vm.OpenCertificateCommand);
        // Wrapping the event in an observable keeps the remove-handler lambda, so disposing the
        // stored subscription detaches it from RequestedFailure.
        Subscriptions.Add(System.Reactive.Linq.Observable.FromEventPattern<MvvmCross.Base.MvxValueEventArgs<MelneLin.Definitions.Interactions.BaseInteractionResult>>(h => ViewModel.ViewInteraction.RequestedFailure += h, h => ViewModel.ViewInteraction.RequestedFailure -= h).Subscribe(e => OnViewInteractionFailure(e.EventArgs)));
        
        // The button is shown only when the certificate link is neither null nor empty.
        this.BindVisible(certButton, vm => vm.NavigationParameter.ScannerItem.CertificateLink)
            .WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x)));
        
        var set = this.CreateBindingSet();
        // The button label comes from the translation key rather than from the layout.
        set.Bind(certButton).For(x => x.Text).ToTranslation("ScannerInfo.CertificateButton");
        set.Apply();
     
        this.AddSupportLayoutBindings(vm => vm.SupportTapCommand, vm => vm.SupportTapCommand);
    }

    /// <summary>
    /// Both sets are built once and reused by the sheet callback. Each plays a disappear and an
    /// appear animator together.
    /// </summary>
    private void SetupBottomSheetAnimations()
    {
        var openAnim = new AnimatorSet();
        openAnim.PlayTogether(ObjectAnimatorsFactory.CreateViewDisappearAnimator(_serialNumber, duration: 150),
            ObjectAnimatorsFactory.CreateViewAppearAnimator(_infoList, duration: 150));
        var closeAnim = new AnimatorSet();
        closeAnim.PlayTogether(ObjectAnimatorsFactory.CreateViewDisappearAnimator(_infoList, duration: 150),
            ObjectAnimatorsFactory.CreateViewAppearAnimator(_serialNumber, duration: 150));
        _bottomSheetAnimations = (openAnim, closeAnim);
    }
}
