using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.UiControls;
using MelneLin.Definitions.Interactions;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using Google.Android.Material.Button;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Activities.Resellers
{
    /// <summary>
    /// Map of the user's own reseller: one marker per located office, the chosen office's address,
    /// and buttons to open it in a map app, call it or e-mail it.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class MaResellerMapActivity : BaseActivity<MaResellerMapViewModel>,
        IOnMapReadyCallback,
        GoogleMap.IOnMarkerClickListener
    {
        /// <summary>
        /// One marker per office, in the order of OfficesCollection, so a marker's index is its
        /// office's index.
        /// </summary>
        private readonly IList<Marker> _markers = new List<Marker>();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_ma_reseller_map);

            (SupportFragmentManager.FindFragmentById(Resource.Id.map_fragment) as SupportMapFragment)
                ?.GetMapAsync(this);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
            Toolbar.Title = ViewModel.TextProvider.GetText("Account.Reseller.Header");
            var address = FindViewById<MaterialButton>(Resource.Id.address);
            var phone = FindViewById<MaterialButton>(Resource.Id.phone);
            var email = FindViewById<MaterialButton>(Resource.Id.email);

            var set = this.CreateBindingSet<MaResellerMapActivity, MaResellerMapViewModel>();
            set.Bind(address).For(x => x.Text).To(vm => vm.ChosenAddress);
            set.Bind(address).For(x => x.BindClick()).To(vm => vm.AddressClickCommand);
            set.Bind(phone).For(x => x.Text).To(vm => vm.ChosenOffice.Phone);
            set.Bind(phone).For(x => x.BindClick()).To(vm => vm.PhoneClickCommand);
            set.Bind(email).For(x => x.Text).To(vm => vm.ChosenEmail);
            set.Bind(email).For(x => x.BindClick()).To(vm => vm.EmailClickCommand);
            set.Apply();

            Subscriptions.Add(Observable.FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
                    h => ViewModel.ViewInteraction.RequestedFailure += h,
                    h => ViewModel.ViewInteraction.RequestedFailure -= h)
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs)));
        }

        #region IOnMapReadyCallback

        public void OnMapReady(GoogleMap googleMap)
        {
            googleMap.UiSettings.MapToolbarEnabled = false;
            googleMap.SetOnMarkerClickListener(this);
            // Prepare keeps only offices with both coordinates, so the "!" reads hold here.
            foreach (var office in ViewModel.OfficesCollection)
            {
                _markers.Add(googleMap.AddMarker(new MarkerOptions()
                    .SetPosition(new LatLng(office.Latitude!.Value, office.Longitude!.Value))
                    .SetIcon(this.VectorToBitmap(Resource.Drawable.map_destination_single))
                    .Anchor(0.5f, 0.5f)));
            }

            if (!_markers.Any())
            {
                return;
            }

            // The chosen office comes first; zoom level 6 frames a region around it, as on the
            // resellers search map.
            googleMap.MoveCamera(CameraUpdateFactory.NewLatLngZoom(_markers.First().Position, 6f));
        }

        #endregion

        #region IOnMarkerClickListener

        /// <summary>
        /// The tapped marker's office becomes the chosen one; returning true keeps the map from
        /// moving or showing an info window.
        /// </summary>
        public bool OnMarkerClick(Marker marker)
        {
            ViewModel.ChosenOffice = ViewModel.OfficesCollection.ElementAt(_markers.IndexOf(marker));
            return true;
        }

        #endregion
    }
}
