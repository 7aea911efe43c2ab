/*
 * Shows resellers in a RecyclerView; each row has a name and a small, non-interactive Google map
 * pinned at the reseller's first address that has coordinates. The name is bound through
 * MvvmCross, while the map is filled in code in Bind. The map arrives asynchronously, so Bind can
 * run before it exists and then does nothing. OnMapReady stores the map and calls Bind itself, so
 * the pin appears whichever of the two happens first.
 */
using System;
using System.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Helpers;
using MelneLin.Definitions.Models;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MelneLin.Android.Adapters
{
    public class AccountResellersAdapter :
        BaseRecyclerViewAdapter<MyBrinotroResellerItem, AccountResellersAdapter.ResellerViewHolder>
    {
        public class ResellerViewHolder : BaseViewHolder, IOnMapReadyCallback, GoogleMap.IOnMarkerClickListener
        {
            private GoogleMap _map;

            public ResellerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView,
                context)
            {
                var mapView = itemView.FindViewById<MapView>(Resource.Id.map);
                var title = itemView.FindViewById<TextView>(Resource.Id.title);

                // The map is only a preview, so clicks are turned off. MapView needs OnCreate
                // forwarded before GetMapAsync, and null means there is no saved state.
                mapView.Clickable = false;
                mapView.OnCreate(null);
                mapView.GetMapAsync(this);

                this.DelayBind(() =>
                {
                    var set = CreateBindingSet();

                    set.Bind(title)
                        .For(x => x.Text)
                        .To(vm => vm.Name);

                    set.Apply();
                });
            }

            public void OnMapReady(GoogleMap googleMap)
            {
                MapsInitializer.Initialize(Application.Context);

                // Storing the map is what lets later Bind calls draw. The toolbar is hidden, and
                // marker clicks are routed to OnMarkerClick.
                _map = googleMap;
                _map.UiSettings.MapToolbarEnabled = false;
                _map.SetOnMarkerClickListener(this);

                Bind();
            }

            /// <summary>
            /// Returning true consumes the click, so the map skips its default marker behaviour,
            /// such as centring on the pin or opening an info window.
            /// </summary>
            public bool OnMarkerClick(Marker marker) => true;

            public override void Bind()
            {
                // Before OnMapReady there is no map to draw on; the call from OnMapReady does this
                // work later.
                if (_map is null)
                {
                    return;
                }

                // The pin drawn by an earlier bind, for this reseller or another, is dropped first.
                _map.Clear();

                // Only addresses with both latitude and longitude can be placed, which is why the
                // null-forgiving operators below hold.
                var addresses = ViewModel.Addresses.Where(x => x.Latitude != null && x.Longitude != null).ToList();

                void AddMarkerToMap(LatLng point)
                {
                    // The anchor 0.5, 0.5 centres the pin icon on the coordinate instead of
                    // placing its bottom-centre there.
                    _map.AddMarker(new MarkerOptions()
                        .SetPosition(point)
                        .SetIcon(Application.Context.VectorToBitmap(Resource.Drawable.ic_pin))
                        .Anchor(0.5f, 0.5f));
                }

                // Only the first usable address is pinned and centred, at zoom 10. With no usable
                // address, the map stays cleared and the camera does not move.
                if (addresses.Any())
                {
                    var firstAddress = addresses.First();
                    var position = new LatLng(firstAddress.Latitude!.Value, firstAddress.Longitude!.Value);
                    
                    AddMarkerToMap(position);

                    var update = CameraUpdateFactory.NewLatLngZoom(position, 10);
                    _map.MoveCamera(update);
                }
            }
        }

        public AccountResellersAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected override Func<View, IMvxAndroidBindingContext, ResellerViewHolder> BindableViewHolderCreator =>
            (view, context) => new ResellerViewHolder(view, context);
    }
}
