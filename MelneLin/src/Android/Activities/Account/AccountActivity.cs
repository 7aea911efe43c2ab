/*
 * Builds the signed-in user's account screen by binding the layout's views to AccountViewModel
 * through one MvvmCross binding set in OnCreate. The bindings cover user details, the reseller
 * list and the screen's commands. When the reseller list is null or empty, resellersContainer is
 * shown instead of the list. The Google map fragment's map is stored by OnMapReady with gestures
 * disabled. A location listener, registered in OnResume and removed in OnPause, centres that map
 * once on the device's position. View-model failure events are routed to OnViewInteractionFailure
 * through an Rx subscription kept in Subscriptions.
 */
using Android.App;
using Android.Locations;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Decorations;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views;
using MelneLin.Android.Views.UiControls;
using MelneLin.Converters;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels.Account;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Button;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.DroidX.Material;
using MvvmCross.DroidX;
using System.Reactive.Linq;
using Microsoft.Extensions.Logging;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Content.PM;
using AndroidResource = Android.Resource;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace MelneLin.Android.Activities.Account
{
    [MvxActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class AccountActivity : BaseActivity<AccountViewModel>, IOnMapReadyCallback
    {
        /// <summary>
        /// Created once and reused for every register and unregister call, so RemoveUpdates is
        /// given the same instance that RequestLocationUpdates received.
        /// </summary>
        private readonly LocationListener _locationListener;
        /// <summary>
        /// Assigned in OnCreate; the listener callback, OnResume and OnPause all use it and assume
        /// OnCreate has already run.
        /// </summary>
        private LocationManager _locationManager;
        /// <summary>
        /// Filled asynchronously by OnMapReady; fixes that arrive before then are ignored without
        /// setting the flag, so a later fix can still move the camera.
        /// </summary>
        private GoogleMap _noResellersMap;
        /// <summary>
        /// Becomes true after the first camera move and is never reset, so the map is centred at
        /// most once per activity instance.
        /// </summary>
        private bool _isMovedMapToCurrentLocation;

        public AccountActivity()
        {
            // For example, with the map ready, a fix at latitude 52.1 and longitude 5.2 moves the
            // camera there at zoom 6; the next fix finds the flag set and unregisters the listener
            // instead of moving again.
            _locationListener = new LocationListener(new Action<Location>(location =>
            {
                if (_isMovedMapToCurrentLocation)
                {
                    _locationManager.RemoveUpdates(_locationListener);
                    return;
                }

                if (_noResellersMap is null)
                {
                    return;
                }

                _isMovedMapToCurrentLocation = true;
                _noResellersMap?.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(location.Latitude, location.Longitude), 6));
            }));
        }

        /// <summary>
        /// Invoked by the map fragment after GetMapAsync(this) in OnCreate, possibly after some
        /// location fixes have already been dropped.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            _noResellersMap = googleMap;
            // Turning off the toolbar and every gesture leaves the map as a display the user
            // cannot pan or zoom.
            _noResellersMap.UiSettings.MapToolbarEnabled = false;
            _noResellersMap.UiSettings.SetAllGesturesEnabled(false);
        }

        protected override void OnCreate(global::Android.OS.Bundle? bundle)
        {
            base.OnCreate(bundle);
            // Must come before the FindViewById calls below, which look views up in this layout.
            SetContentView(Resource.Layout.account_activity);

            _locationManager = (LocationManager)GetSystemService(LocationService);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar);
            Toolbar.Title = ViewModel.TextProvider.GetText("Account.Title");
            Toolbar.InflateMenu(Resource.Menu.toolbar);
            // Only the info item is handled; returning false for any other item leaves it to
            // default handling. InfoCommand is started without awaiting, so the handler returns
            // true at once.
            Toolbar.SetOnMenuItemClickListener(
                new DefaultToolbarMenuClickListener(item =>
                {
                    if (item.ItemId != Resource.Id.info)
                    {
                        return false;
                    }

                    ViewModel.InfoCommand.ExecuteAsync();
                    return true;

                }));

            MvxSwipeRefreshLayout swipeRefreshLayout = FindViewById<MvxSwipeRefreshLayout>(Resource.Id.refreshLayout);
            TextView nameHeaderTextView = FindViewById<TextView>(Resource.Id.nameHeader);
            TextView nameTextView = FindViewById<TextView>(Resource.Id.name);
            TextView emailHeaderTextView = FindViewById<TextView>(Resource.Id.emailHeader);
            TextView emailTextview = FindViewById<TextView>(Resource.Id.email);
            View phoneContainer = FindViewById<View>(Resource.Id.phoneContainer);
            TextView phoneHeaderTextView = FindViewById<TextView>(Resource.Id.phoneHeader);
            TextView phoneTextView = FindViewById<TextView>(Resource.Id.phone);
            View websiteContainer = FindViewById<View>(Resource.Id.websiteContainer);
            TextView websiteHeaderTextView = FindViewById<TextView>(Resource.Id.websiteHeader);
            TextView websiteTextview = FindViewById<TextView>(Resource.Id.website);
            TextView resellersHeaderTextView = FindViewById<TextView>(Resource.Id.resellersHeader);
            MvxRecyclerView resellersRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.resellersRecyclerView);
            View resellersContainer = FindViewById(Resource.Id.resellersContainer);
            (SupportFragmentManager.FindFragmentById(Resource.Id.resellersGoogleMap) as SupportMapFragment)?.GetMapAsync(this);
            ExtendedButton openMyBrinotroButton = FindViewById<ExtendedButton>(Resource.Id.openMyBrinotroButton);
            Button logoutButton = FindViewById<Button>(Resource.Id.logoutButton);

            // Every reseller row uses the same item layout, and the adapter shares the activity's
            // BindingContext.
            AccountResellersAdapter resellersAdapter = new(BindingContext)
            {
                ItemTemplateSelector = new MvxDefaultTemplateSelector
                {
                    ItemTemplateId = Resource.Layout.signin_resellers_item,
                }
            };

            // A vertical, non-reversed list, with separators whose height is read from the
            // separator_height dimension resource.
            resellersRecyclerView.SetLayoutManager(new LinearLayoutManagerWrapper(this, LinearLayoutManager.Vertical, false));
            resellersRecyclerView.SetAdapter(resellersAdapter);
            resellersRecyclerView.AddItemDecoration(new ItemSeparatorDecoration(
                (int)Resources.GetDimension(Resource.Dimension.separator_height),
                1
            ));

            // Bindings added to this set take effect only when set.Apply() runs at the end.
            var set = this.CreateBindingSet<AccountActivity, AccountViewModel>();

            set.Bind(swipeRefreshLayout)
                .For(x => x.Refreshing)
                .To(vm => vm.IsRefreshing);

            set.Bind(swipeRefreshLayout)
                .For(x => x.RefreshCommand)
                .To(vm => vm.RefreshCommand);

            // The converter inverts IsRefreshing, so pull-to-refresh is disabled while a refresh
            // runs; true gives Enabled = false.
            set.Bind(swipeRefreshLayout)
                .For(x => x.Enabled)
                .To(vm => vm.IsRefreshing)
                .WithConversion(new AnyExpressionConverter<bool, bool>(x => !x));

            set.Bind(nameTextView)
                .For(x => x.Text)
                .To(vm => vm.UserContext.MaUser.Name);

            set.Bind(emailTextview)
                .For(x => x.Text)
                .To(vm => vm.UserContext.MaUser.Email);

            set.Bind(phoneTextView)
                .For(x => x.Text)
                .To(vm => vm.UserContext.MaUser.Phone);

            // A null or empty phone sets the view to Gone, so it takes no space; the same rule is
            // repeated below for the phone container and header and for the website views.
            set.Bind(phoneTextView)
                .For(x => x.Visibility)
                .To(vm => vm.UserContext.MaUser.Phone)
                .WithConversion(new AnyExpressionConverter<string, ViewStates>(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            set.Bind(websiteTextview)
                .For(x => x.Text)
                .To(vm => vm.UserContext.MaUser.WebSite);

            set.Bind(websiteTextview)
                .For(x => x.Visibility)
                .To(vm => vm.UserContext.MaUser.WebSite)
                .WithConversion(new AnyExpressionConverter<string, ViewStates>(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            set.Bind(resellersHeaderTextView)
                .For(x => x.TextFormatted)
                .ToTranslation("Account.Reseller.Header");

            // This binding and the resellersContainer binding use opposite tests, so exactly one
            // of the two is visible. For example, an empty list gives Any() false, which hides the
            // list and shows the container.
            set.Bind(resellersRecyclerView)
                .For(x => x.BindVisible())
                .To(vm => vm.UserContext.MaUser.Resellers)
                .WithConversion(new AnyExpressionConverter<IEnumerable<MyBrinotroResellerItem>, bool>(x => x != null && x.Any()));

            set.Bind(resellersRecyclerView)
                .For(x => x.ItemClick)
                .To(vm => vm.ResellerTapCommand);

            // The adapter and the visibility bindings read the same Resellers collection, so the
            // rows and the list's visibility follow the same value.
            set.Bind(resellersAdapter)
                .For(x => x.ItemsSource)
                .To(vm => vm.UserContext.MaUser.Resellers);

            set.Bind(resellersContainer)
                .For(x => x.BindVisible())
                .To(vm => vm.UserContext.MaUser.Resellers)
                .WithConversion(new AnyExpressionConverter<IEnumerable<MyBrinotroResellerItem>, bool>(x => x == null || !x.Any()));

            set.Bind(openMyBrinotroButton)
                .For(x => x.BindClick())
                .To(vm => vm.FindResellerCommand);

            set.Bind(openMyBrinotroButton)
                .For(x => x.Text)
                .ToTranslation("Account.NoReseller.FindButton");

            // While IsLoadingResellers is true the button shows ButtonState.Loading, and it
            // returns to Default when the value becomes false.
            set.Bind(openMyBrinotroButton)
                .For(x => x.State)
                .To(vm => vm.IsLoadingResellers)
                .WithConversion(new AnyExpressionConverter<bool, ButtonState>(x => x ? ButtonState.Loading : ButtonState.Default));

            set.Bind(logoutButton)
                .For(x => x.BindClick())
                .To(vm => vm.LogoutCommand);

            set.Bind(nameHeaderTextView)
                .For(x => x.Text)
                .ToTranslation("Account.Info.Name");

            set.Bind(emailHeaderTextView)
                .For(x => x.Text)
                .ToTranslation("Account.Info.Email");

            set.Bind(phoneContainer)
                .For(x => x.Visibility)
                .To(vm => vm.UserContext.MaUser.Phone)
                .WithConversion(new AnyExpressionConverter<string, ViewStates>(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            set.Bind(phoneHeaderTextView)
                .For(x => x.Text)
                .ToTranslation("Account.Info.Phone");

            set.Bind(phoneHeaderTextView)
                .For(x => x.Visibility)
                .To(vm => vm.UserContext.MaUser.Phone)
                .WithConversion(new AnyExpressionConverter<string, ViewStates>(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            set.Bind(websiteContainer)
                .For(x => x.Visibility)
                .To(vm => vm.UserContext.MaUser.WebSite)
                .WithConversion(new AnyExpressionConverter<string, ViewStates>(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            set.Bind(websiteHeaderTextView)
                .For(x => x.Text)
                .ToTranslation("Account.Info.Website");

            set.Bind(websiteHeaderTextView)
                .For(x => x.Visibility)
                .To(vm => vm.UserContext.MaUser.WebSite)
                .WithConversion(new AnyExpressionConverter<string, ViewStates>(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            set.Bind(logoutButton)
                .For(x => x.Text)
                .ToTranslation("Account.LogoutButton.Title");

            // Applies every binding registered above; views stay unbound until this call.
            set.Apply();

            // FromEventPattern attaches the handler when subscribed and detaches it when the
            // subscription is disposed. Storing it in Subscriptions lets it be disposed together
            // with the other subscriptions. Each RequestedFailure event passes its arguments to
            // OnViewInteractionFailure.
            Subscriptions.Add(Observable
                .FromEventPattern<EventHandler<MvxValueEventArgs<BaseInteractionResult>>, MvxValueEventArgs<BaseInteractionResult>>(
                        h => ViewModel.ViewInteraction.RequestedFailure += h,
                        h => ViewModel.ViewInteraction.RequestedFailure -= h
                        )
                .Subscribe(e => OnViewInteractionFailure(e.EventArgs))
            );
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                // GetProviders(true) returns only enabled providers, and empty names are filtered
                // out. The listener is registered with each one using a minimum time of 0 and a
                // minimum distance of 0, so every fix is delivered.
                var providers = _locationManager.GetProviders(true).Where(x => !string.IsNullOrEmpty(x));
                foreach (var provider in providers)
                {
                    _locationManager.RequestLocationUpdates(provider, 0, 0f, _locationListener);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as one raised when location permission is missing, is logged
                // as a warning and not rethrown, so the screen still works without location.
                ViewModel.Logger.LogWarning(e, "Couldn't start location update");
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Stops location updates while the activity is not in the foreground; OnResume
            // registers them again.
            _locationManager.RemoveUpdates(_locationListener);
        }
    }
}
