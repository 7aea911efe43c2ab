/*
 * Shows reseller offices as clustered markers on a Google Map, with a detail panel for the office
 * the user picks. OnCreate inflates the layout and wires the detail views, adapters and bindings.
 * On compact widths the detail panel is a pair of bottom sheets; otherwise it is a toolbar screen
 * with a floating info window. OnMapReady builds the cluster manager and rebuilds one marker per
 * office whenever OfficesCollection changes. A marker tap sets ViewModel.ChosenResellerOffice, and
 * the subscriptions made in OnCreate turn that value into showing or hiding the panels. Location
 * updates run between OnResume and OnPause and centre the camera once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Gms.Maps.Utils.Clustering;
using Android.Gms.Maps.Utils.Clustering.View;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Callbacks;
using MelneLin.Android.Decorations;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Maps;
using MelneLin.Android.Views;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using DynamicData.Binding;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Object = Java.Lang.Object;

namespace MelneLin.Android.Activities.Resellers
{
    /// <summary>
    /// Portrait-only activity that is its own map-ready callback and its own cluster click
    /// listener. The listed configuration changes are handled in place, so the activity, the map
    /// and the marker state survive resizing.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(
        ScreenOrientation = ScreenOrientation.SensorPortrait,
        ConfigurationChanges = ConfigChanges.Orientation |
                               ConfigChanges.ScreenLayout |
                               ConfigChanges.ScreenSize |
                               ConfigChanges.SmallestScreenSize)]
    public class SearchResellerMapActivity : BaseActivity<SearchResellerMapViewModel>,
        IOnMapReadyCallback,
        ClusterManager.IOnClusterItemClickListener,
        ClusterManager.IOnClusterClickListener
    {
        #region Field

        /// <summary>
        /// Created once in the constructor. The same instance is passed to both
        /// RequestLocationUpdates and RemoveUpdates, so removal always matches what was registered.
        /// </summary>
        private readonly LocationListener _locationListener;
        /// <summary>
        /// Holds one marker per office, added in the same order as OfficesCollection.
        /// OnClusterItemClick depends on this to map a marker's index back to an office.
        /// </summary>
        private readonly IList<ClusterMarker> _markers;
        private LocationManager _locationManager;
        private GoogleMap _map;
        /// <summary>
        /// Becomes true after the first camera move to the user's location. No shown code resets
        /// it, so the camera is centred at most once per activity instance.
        /// </summary>
        private bool _isMovedMapToCurrentLocation;
        /// <summary>
        /// The item whose marker currently shows the chosen icon, or null when nothing is selected.
        /// </summary>
        private ClusterMarker _selectedMarker;
        private ClusterManager _clusterManager;
        private MapClusterRenderer _clusterRenderer;
        /// <summary>
        /// Records which side of the 0.1 slide threshold the chosen-office sheet was last on, so
        /// each gradient animation starts once per crossing and not on every slide event.
        /// </summary>
        private bool _isChosenOfficeBottomSheetOpening;
        private ResellersCertificationsAdapter _certificationsAdapter;
        private ResellersScannersAdapter _scannersAdapter;
        private IExtendedInteraction<ResellerCertificationItemInteractionResult> _certificationItemTapInteraction;
        private IExtendedInteraction<BaseInteractionResult> _viewInteraction;
        private MaterialButton _back;
        private TextView _mainBottomSheetHeader;
        private MaterialButton _filtersButton;
        private View _filtersActive;
        private TextView _mainBottomSheetDescription;
        private ConstraintLayout _chosenOfficeBottomSheet;
        private ResellerInfoViews _reseller;
        private ResellerCertificationInfoToast _resellerCertificationToast;
        private View _resellerBottomGradient;

        #endregion

        /// <summary>
        /// Set by the OneWay binding in AddBindings. The setter hands the new interaction to
        /// SetInteraction with OnCertificationItemTap as the handler, so view-model requests reach
        /// the certification toast.
        /// </summary>
        public IExtendedInteraction<ResellerCertificationItemInteractionResult> CertificationItemTapInteraction
        {
            get => _certificationItemTapInteraction;
            set => this.SetInteraction(ref _certificationItemTapInteraction, value, OnCertificationItemTap, null, null);
        }

        #region Constructors

        public SearchResellerMapActivity()
        {
            _markers = new List<ClusterMarker>();
            // Updates may be registered for several providers, so the callback can still fire
            // after the camera has moved. Such late fixes only unregister the listener.
            _locationListener = new LocationListener(location =>
            {
                if (_isMovedMapToCurrentLocation)
                {
                    _locationManager.RemoveUpdates(_locationListener);
                    return;
                }

                // GetMapAsync is asynchronous, so fixes can arrive before OnMapReady. In that case
                // the fix is dropped without setting the flag, and a later fix can still centre
                // the map.
                if (_map is null)
                {
                    return;
                }

                _isMovedMapToCurrentLocation = true;
                // Jumps without animation to the fix at zoom level 6. For example, a fix at 52.1,
                // 4.3 centres the camera on LatLng(52.1, 4.3).
                _map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(location.Latitude, location.Longitude), 6f));
            });
        }

        #endregion

        #region Life Cycle

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_resellers_map);
            // Must be assigned here, because OnResume, which runs after OnCreate, uses it to
            // request location updates.
            _locationManager = LocationManager.FromContext(this);

            (SupportFragmentManager.FindFragmentById(Resource.Id.map_fragment) as SupportMapFragment)
                ?.GetMapAsync(this);

            _resellerCertificationToast = new ResellerCertificationInfoToast(
                this, FindViewById<MaterialCardView>(Resource.Id.toastCertification));

            // Both branches fill _reseller, _filtersButton and _filtersActive. Everything below
            // this block can then bind the detail views without knowing which layout is in use.
            if (IsCompactSmallestWidth)
            {
                _back = FindViewById<MaterialButton>(Resource.Id.back);
                var mainBottomSheet = FindViewById<ConstraintLayout>(Resource.Id.mainBottomSheet);
                var mainBottomSheetBehavior = BottomSheetBehavior.From(mainBottomSheet);
                _mainBottomSheetHeader = FindViewById<TextView>(Resource.Id.mainBottomSheetHeader);
                _filtersButton = FindViewById<MaterialButton>(Resource.Id.filters);
                _filtersActive = FindViewById(Resource.Id.filtersActive);
                _mainBottomSheetDescription = FindViewById<TextView>(Resource.Id.mainBottomSheetDescription);
                _chosenOfficeBottomSheet = FindViewById<ConstraintLayout>(Resource.Id.office);
                _resellerBottomGradient = FindViewById<View>(Resource.Id.bottomGradient);
                _reseller = new ResellerInfoViews(
                    FindViewById<TextView>(Resource.Id.officeName),
                    FindViewById<MaterialButton>(Resource.Id.officeClose),
                    FindViewById<TextView>(Resource.Id.officeCertificationHeader),
                    FindViewById<MvxRecyclerView>(Resource.Id.officeCertifications),
                    FindViewById<TextView>(Resource.Id.officeScannersHeader),
                    FindViewById<MvxRecyclerView>(Resource.Id.officeScanners),
                    FindViewById<TextView>(Resource.Id.officeAboutHeader),
                    FindViewById<TextView>(Resource.Id.officeAboutDescription),
                    FindViewById<MaterialButton>(Resource.Id.officeAddress),
                    FindViewById<MaterialButton>(Resource.Id.officePhone),
                    FindViewById<MaterialButton>(Resource.Id.officeEmail));
                var chosenOfficeBottomSheetBehavior = BottomSheetBehavior.From(_chosenOfficeBottomSheet);
                mainBottomSheetBehavior.FitToContents = true;
                chosenOfficeBottomSheetBehavior.FitToContents = true;
                // The 200 dp peek height is converted to pixels because PeekHeight is given in
                // pixels.
                chosenOfficeBottomSheetBehavior.PeekHeight = DimensUtils.DpToPx(this, 200);
                chosenOfficeBottomSheetBehavior.AddBottomSheetCallback(GetChosenOfficeBottomSheetCallback());
                // DynamicData emits the initial value here, so an initial null office hides the
                // chosen sheet and expands the main sheet as soon as the screen opens.
                Subscriptions.Add(ViewModel
                    .WhenValueChanged(x => x.ChosenResellerOffice)
                    .Subscribe(office =>
                    {
                        if (office is null)
                        {
                            // Hideable is set to true before StateHidden is requested. A bottom
                            // sheet that is not hideable does not accept the hidden state.
                            chosenOfficeBottomSheetBehavior.Hideable = true;
                            chosenOfficeBottomSheetBehavior.State = BottomSheetBehavior.StateHidden;
                            mainBottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                            // Locked after expanding, so the user cannot swipe the main sheet away
                            // while no office is chosen.
                            mainBottomSheetBehavior.Hideable = false;
                            UnselectCurrentMarker();
                        }
                        else
                        {
                            mainBottomSheetBehavior.Hideable = true;
                            mainBottomSheetBehavior.State = BottomSheetBehavior.StateHidden;
                            // Runs on a later pass of the UI loop, after the state changes above.
                            // Once it runs, the chosen-office sheet can no longer be swiped away
                            // while an office is chosen.
                            _chosenOfficeBottomSheet.Post(() => chosenOfficeBottomSheetBehavior.Hideable = false);
                        }
                    }));
            }
            else
            {
                var parent = FindViewById<ConstraintLayout>(Resource.Id.parent);
                Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
                _filtersButton = FindViewById<MaterialButton>(Resource.Id.filters);
                _filtersActive = FindViewById(Resource.Id.filtersActive);
                var infoWindow = FindViewById<FloatingWindowLayout>(Resource.Id.infoWindow);
                _reseller = new ResellerInfoViews(
                    FindViewById<TextView>(Resource.Id.name),
                    FindViewById<MaterialButton>(Resource.Id.close),
                    FindViewById<TextView>(Resource.Id.certificationHeader),
                    FindViewById<MvxRecyclerView>(Resource.Id.certifications),
                    FindViewById<TextView>(Resource.Id.scannersHeader),
                    FindViewById<MvxRecyclerView>(Resource.Id.scanners),
                    FindViewById<TextView>(Resource.Id.aboutHeader),
                    FindViewById<TextView>(Resource.Id.aboutDescription),
                    FindViewById<MaterialButton>(Resource.Id.address),
                    FindViewById<MaterialButton>(Resource.Id.phone),
                    FindViewById<MaterialButton>(Resource.Id.email));
                Toolbar.Title = ViewModel.TextProvider.GetText("ResellersMap.Title");
                // The window starts hidden and appears only when an office is chosen.
                infoWindow.IsHiddenInitially = true;
                var scrollMediator = new NestedScrollWithDividersMediator(
                    FindViewById<NestedScrollView>(Resource.Id.scroll),
                    FindViewById(Resource.Id.eventuallyDivider));
                // Passing false skips the initial value, so the info window is only shown or
                // hidden when the chosen office actually changes.
                Subscriptions.Add(ViewModel
                    .WhenValueChanged(x => x.ChosenResellerOffice, false)
                    .Subscribe(office =>
                    {
                        if (office is null)
                        {
                            infoWindow.Hide(true);
                            UnselectCurrentMarker();
                        }
                        else
                        {
                            infoWindow.Show();
                            // Posted so the divider check runs after the newly bound content has
                            // been laid out.
                            parent.Post(() => scrollMediator.ShowDividersIfNeeded());
                        }
                    }));
                // The activity handles configuration changes itself, so the divider state is
                // re-checked by hand after each change.
                parent.AddConfigChangedView(_ => parent.Post(() => scrollMediator.ShowDividersIfNeeded()));
            }

            _certificationsAdapter = new ResellersCertificationsAdapter(BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector
                {
                    ItemTemplateId = Resource.Layout.list_item_reseller_certification
                }
            };
            _reseller.CertificationsList.SetAdapter(_certificationsAdapter);
            _reseller.CertificationsList.SetLayoutManager(new LinearLayoutManagerWrapper(this));
            // A single separator width in pixels, reused for both the certification list and the
            // scanner list.
            var separatorWidth = Resources!.GetDimensionPixelSize(Resource.Dimension.divider_width);
            _reseller.CertificationsList.AddItemDecoration(new ItemSeparatorDecoration(separatorWidth));
            _scannersAdapter = new ResellersScannersAdapter(BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector
                {
                    ItemTemplateId = Resource.Layout.list_item_reseller_scanner
                }
            };
            _reseller.ScannersList.SetAdapter(_scannersAdapter);
            _reseller.ScannersList.SetLayoutManager(new LinearLayoutManagerWrapper(this));
            _reseller.ScannersList.AddItemDecoration(new ItemSeparatorDecoration(separatorWidth));
            // A long press copies the about text as plain text to the clipboard.
            _reseller.AboutDescription.SetOnLongClickListener(new DefaultLongClickListener(_ =>
            {
                var clipboard = (ClipboardManager) GetSystemService(ClipboardService);
                clipboard.PrimaryClip = ClipData.NewPlainText("Text", _reseller.AboutDescription.Text);
                // Android 13 and later show their own confirmation for clipboard copies, so the
                // app's toast is shown only on older versions.
                if ((int) Build.VERSION.SdkInt < (int) BuildVersionCodes.Tiramisu)
                {
                    Toast.MakeText(this, ViewModel.TextProvider.GetText("Common.Copied"), ToastLength.Short)
                        ?.Show();
                }

                // Returning true consumes the long press, so no click is triggered afterwards.
                return true;
            }));
            AddBindings();
        }

        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                // Registers for every enabled provider whose name is not empty. A minimum time of
                // 0 and a minimum distance of 0 pass every fix to the listener until it
                // unregisters itself.
                foreach (var provider in _locationManager.GetProviders(true)
                             .Where(x => !string.IsNullOrEmpty(x)))
                {
                    _locationManager.RequestLocationUpdates(provider, 0, 0, _locationListener);
                }
            }
            catch (Exception ex)
            {
                // A failure here, such as the SecurityException raised when location permission is
                // missing, is only logged. The map then still works but is never centred on the
                // user.
                ViewModel.Logger.LogWarning(ex, "Couldn't start location update");
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with OnResume, so no location updates are received while the screen is not in
            // the foreground.
            _locationManager.RemoveUpdates(_locationListener);
        }

        #endregion

        #region Bindings

        /// <summary>
        /// Binds the shared detail views to properties of ChosenResellerOffice, so the panel
        /// content follows whichever office is chosen.
        /// </summary>
        private void AddBindings()
        {
            var set = this.CreateBindingSet<SearchResellerMapActivity, SearchResellerMapViewModel>();
            // These views are only looked up in the compact layout, and their fields stay null
            // otherwise, so they are bound only in that case.
            if (IsCompactSmallestWidth)
            {
                set.Bind(_back).For(x => x.BindClick()).To(vm => vm.NavigateBackCommand);
                set.Bind(_mainBottomSheetHeader)
                    .For(x => x.Text)
                    .ToTranslation("ResellersMap.Title");
                set.Bind(_mainBottomSheetDescription)
                    .For(x => x.Text)
                    .ToTranslation("ResellersMap.BottomSheet.Description");
            }

            set.Bind(_filtersButton).For(x => x.BindClick()).To(vm => vm.OpenFiltersCommand);
            // The filters indicator is visible only while the current filters report IsActive.
            set.Bind(_filtersActive)
                .For(x => x.BindVisible())
                .To(vm => vm.FiltersNavParameter.CurrentFilters.IsActive);
            set.Bind(_reseller.Header)
                .For(x => x.Text)
                .To(vm => vm.ChosenResellerOffice.Reseller.Title);
            set.Bind(_reseller.Close)
                .For(x => x.BindClick())
                .To(vm => vm.DeselectChosenOfficeCommand);
            set.Bind(_certificationsAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.ChosenResellerOffice.CertificationItems);
            set.Bind(_certificationsAdapter)
                .For(x => x.ItemClick)
                .To(vm => vm.CertificationItemTapCommand);
            set.Bind(_reseller.CertificationHeader)
                .For(x => x.Text)
                .ToTranslation("ResellersMap.BottomSheet.Certification.Header");
            // The header and list are visible only when the collection is non-null and has at
            // least one item. For example, an office with no certifications hides both views.
            set.Bind(_reseller.CertificationHeader)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.CertificationItems)
                .WithConversion(new AnyExpressionConverter<IEnumerable<CertificationItem>, bool>(x => x != null && x.Any(), false));
            set.Bind(_reseller.CertificationsList)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.CertificationItems)
                .WithConversion(new AnyExpressionConverter<IEnumerable<CertificationItem>, bool>(x => x != null && x.Any(), false));
            set.Bind(_scannersAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.ChosenResellerOffice.ScannerItems);
            set.Bind(_reseller.ScannersHeader)
                .For(x => x.Text)
                .ToTranslation("ResellersMap.BottomSheet.Scanners.Header");
            set.Bind(_reseller.ScannersHeader)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.ScannerItems)
                .WithConversion(new AnyExpressionConverter<IEnumerable<ScannerItem>, bool>(x => x != null && x.Any(), false));
            set.Bind(_reseller.ScannersList)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.ScannerItems)
                .WithConversion(new AnyExpressionConverter<IEnumerable<ScannerItem>, bool>(x => x != null && x.Any(), false));
            set.Bind(_reseller.AboutHeader)
                .For(x => x.Text)
                .ToTranslation("ResellersMap.BottomSheet.About.Header");
            // The about header and description both disappear when About is null or empty.
            set.Bind(_reseller.AboutHeader)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.About)
                .WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x), false));
            set.Bind(_reseller.AboutDescription)
                .For(x => x.Text)
                .To(vm => vm.ChosenResellerOffice.About);
            set.Bind(_reseller.AboutDescription)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.About)
                .WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x), false));
            set.Bind(_reseller.Address)
                .For(x => x.Text)
                .To(vm => vm.ChosenResellerOffice.AddressStr);
            set.Bind(_reseller.Address).For(x => x.BindClick()).To(vm => vm.AddressClickCommand);
            set.Bind(_reseller.Phone).For(x => x.Text).To(vm => vm.ChosenResellerOffice.Phone);
            set.Bind(_reseller.Phone).For(x => x.BindClick()).To(vm => vm.PhoneClickCommand);
            set.Bind(_reseller.Phone)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.Phone)
                .WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x), false));
            set.Bind(_reseller.Email).For(x => x.Text).To(vm => vm.ChosenResellerOffice.Email);
            set.Bind(_reseller.Email).For(x => x.BindClick()).To(vm => vm.EmailClickCommand);
            set.Bind(_reseller.Email)
                .For(x => x.BindVisible())
                .To(vm => vm.ChosenResellerOffice.Reseller.Email)
                .WithConversion(new AnyExpressionConverter<string, bool>(x => !string.IsNullOrEmpty(x), false));
            // OneWay pushes the view model's interaction into CertificationItemTapInteraction,
            // whose setter attaches the tap handler.
            set.Bind(this)
                .For(x => x.CertificationItemTapInteraction)
                .To(vm => vm.CertificationItemTapInteraction)
                .OneWay();
            set.Apply();
            // Forwards RequestedFailure events from the view interaction to
            // OnViewInteractionFailure. The handler is detached when the subscription stored in
            // Subscriptions is disposed.
            Subscriptions.Add(Observable.FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
                    h => ViewModel.ViewInteraction.RequestedFailure += h,
                    h => ViewModel.ViewInteraction.RequestedFailure -= h)
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs)));
        }

        #endregion

        #region ViewModel Interaction Callbacks

        private void OnCertificationItemTap(object sender, MvxValueEventArgs<ResellerCertificationItemInteractionResult> e)
        {
            // The helper maps a certification item to a pair of colour resource ids. A background
            // id of -1 means the item has no card styling, so no toast is shown.
            var (backgroundColorId, textColorId) =
                ResellerCertificationCardHelper.GetCardCustomisation(e.Value.CertificationItem);
            if (backgroundColorId == -1)
            {
                return;
            }

            // Fills the toast card with the item's text, background colour, text colour and
            // description before showing it.
            _resellerCertificationToast.ToastCertCardViewText.Text = e.Value.CertificationItem.Text;
            _resellerCertificationToast.ToastCertCardView.CardBackgroundColor =
                Resources.GetColorStateList(backgroundColorId, null);
            _resellerCertificationToast.ToastCertCardViewText.SetTextColor(Resources.GetColor(textColorId, null));
            _resellerCertificationToast.ToastDescription.Text = e.Value.Description;
            _resellerCertificationToast.ShowIfNeeded();
        }

        #endregion

        /// <summary>
        /// Builds the slide and state callbacks for the chosen-office sheet. Each one fades the
        /// bottom gradient over 150 ms: the opening set hides the gradient and the closing set
        /// shows it again.
        /// </summary>
        private DefaultBottomSheetCallback GetChosenOfficeBottomSheetCallback()
        {
            var bottomSheetOpeningAnimations = new AnimatorSet();
            bottomSheetOpeningAnimations.Play(
                ObjectAnimatorsFactory.CreateViewDisappearAnimator(_resellerBottomGradient, 150L));
            var bottomSheetClosingAnimations = new AnimatorSet();
            bottomSheetClosingAnimations.Play(
                ObjectAnimatorsFactory.CreateViewAppearAnimator(_resellerBottomGradient, 150L));
            return new DefaultBottomSheetCallback(position =>
                {
                    // Example: a drag from offset 0.05 to 0.3 sets the flag and fades the gradient
                    // out. Dropping back to 0.08 clears the flag and fades it in. Further slide
                    // events on the same side do nothing. Each start cancels the opposite
                    // animation so the two never run together.
                    if (position > 0.1 && !_isChosenOfficeBottomSheetOpening)
                    {
                        _isChosenOfficeBottomSheetOpening = true;
                        bottomSheetClosingAnimations.Cancel();
                        bottomSheetOpeningAnimations.Start();
                    }
                    else if (position <= 0.1 && _isChosenOfficeBottomSheetOpening)
                    {
                        _isChosenOfficeBottomSheetOpening = false;
                        bottomSheetOpeningAnimations.Cancel();
                        bottomSheetClosingAnimations.Start();
                    }
                },
                state =>
                {
                    // When the sheet becomes hidden, the gradient is faded out again, whatever
                    // offset the last slide event reported.
                    if (state == BottomSheetBehavior.StateHidden)
                    {
                        bottomSheetClosingAnimations.Cancel();
                        bottomSheetOpeningAnimations.Start();
                    }
                });
        }

        /// <summary>
        /// The icon is reset only when the renderer still has a marker for the item. A marker that
        /// has been merged into a cluster has no marker of its own. In that case _selectedMarker is
        /// still cleared.
        /// </summary>
        private void UnselectCurrentMarker()
        {
            if (_selectedMarker is null)
            {
                return;
            }

            var marker = _clusterRenderer.GetMarker(_selectedMarker);
            if (marker is null)
            {
                _selectedMarker = null;
                return;
            }

            // Restores the default icon centred on the coordinate, undoing the bottom anchor set
            // in SelectCurrentMarker.
            marker.SetIcon(this.VectorToBitmap(Resource.Drawable.map_destination_single));
            marker.SetAnchor(0.5f, 0.5f);
            _selectedMarker = null;
        }

        /// <summary>
        /// Records the selection even when the renderer has no marker for the item, for example
        /// because it is inside a cluster. In that case only the icon change is skipped.
        /// </summary>
        private void SelectCurrentMarker(ClusterMarker marker)
        {
            _selectedMarker = marker;
            var elem = _clusterRenderer.GetMarker(_selectedMarker);
            if (elem is null)
            {
                return;
            }

            elem.SetIcon(this.VectorToBitmap(Resource.Drawable.map_destination_single_chosen));
            // Anchor (0.5, 1) places the bottom centre of the chosen pin icon on the office's
            // coordinate.
            elem.SetAnchor(0.5f, 1f);
        }

        #region IOnMapReadyCallback

        public void OnMapReady(GoogleMap googleMap)
        {
            _map = googleMap;
            // Turns off the map toolbar, the buttons the map would otherwise show after a marker
            // tap.
            _map.UiSettings.MapToolbarEnabled = false;
            _clusterManager = new ClusterManager(this, googleMap);
            _clusterManager.SetAnimation(false);
            // With MinClusterSize set to 2, any two nearby offices merge into a cluster instead of
            // staying as separate markers.
            _clusterRenderer = new MapClusterRenderer(this, googleMap, _clusterManager)
            {
                MinClusterSize = 2
            };
            _clusterManager.Renderer = _clusterRenderer;
            // Camera idle events make the cluster manager recluster for the new zoom. Marker
            // clicks are routed to it, and it dispatches them to the two listeners registered
            // below.
            _map.SetOnCameraIdleListener(_clusterManager);
            _map.SetOnMarkerClickListener(_clusterManager);
            _clusterRenderer.SetOnClusterClickListener(this);
            _clusterRenderer.SetOnClusterItemClickListener(this);
            Subscriptions.Add(ViewModel.WhenValueChanged(x => x.OfficesCollection).Subscribe(offices =>
            {
                // Clears the cluster items and the marker list, then calls Cluster so the old
                // markers are removed from the map. An empty collection therefore leaves the map
                // empty.
                _clusterManager.ClearItems();
                _markers.Clear();
                _clusterManager.Cluster();
                if (!offices.Any())
                {
                    return;
                }

                foreach (var office in offices)
                {
                    // Every office needs both coordinates, because .Value on a null latitude or
                    // longitude throws. The markers are added in collection order so that indices
                    // line up.
                    _markers.Add(new ClusterMarker(new LatLng(
                        office.Address.Latitude!.Value,
                        office.Address.Longitude!.Value)));
                }

                _clusterManager.AddItems(_markers.ToArray());
                _clusterManager.Cluster();
            }));
        }

        #endregion

        #region OnClusterClick

        public bool OnClusterClick(ICluster cluster)
        {
            // Collects the positions of all items in the tapped cluster into one bounding box.
            var builder = new LatLngBounds.Builder();
            foreach (ClusterMarker item in cluster.Items)
            {
                builder.Include(item.Position);
            }

            // Animates over 600 ms to fit that box with 300 px of padding. Returning true consumes
            // the tap, so the map's default marker handling does not also run.
            _map.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), 300), 600, null);
            return true;
        }

        #endregion

        #region OnClusterItemClick

        public bool OnClusterItemClick(Object item)
        {
            var newMarker = (ClusterMarker) item;
            // Tapping the already selected marker is recognised by comparing hash codes, and
            // changes nothing.
            if (newMarker.GetHashCode() == _selectedMarker?.GetHashCode())
            {
                return true;
            }

            UnselectCurrentMarker();
            SelectCurrentMarker(newMarker);
            // Finds the index in _markers of the first marker whose hash code matches the
            // selection and takes the office at that index. For example, a tap on the third marker
            // gives index 2 and OfficesCollection.ElementAt(2). Setting ChosenResellerOffice
            // triggers the panel subscriptions made in OnCreate.
            ViewModel.ChosenResellerOffice = ViewModel.OfficesCollection
                .ElementAt(_markers.IndexOf(
                    _markers.First(x => x.GetHashCode() == _selectedMarker.GetHashCode())));
            return true;
        }

        #endregion
    }
}
