/*
 * Builds a full-screen bottom sheet where resellers can be filtered by country, certification and
 * scanner, bound to SearchFiltersViewModel through MvvmCross. OnCreateView wires the static header
 * texts and the country, clear and apply buttons first. It then creates one clickable tile per
 * certification and scanner item and appends each tile to its Flow helper. Taps on those tiles
 * come back through OnClick, which passes the tile's item to the matching view-model command.
 * After the first layout pass, a posted callback enlarges the scroll view's bottom padding so the
 * content can scroll clear of the buttons.
 */
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Helper.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using Google.Android.Material.Button;
using Java.Lang;
using Square.Picasso;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.Graphics;
using AndroidX.Fragment.App;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.Resellers;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using Com.Google.Android.Gms.Maps;
using Com.Google.Android.Gms.Maps.Model;
using Com.Google.Maps.Android.Clustering;
using Google.Android.Material.FloatingActionButton;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.DroidX.Material;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Definitions.Interfaces;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Google.Android.Material.Button;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using MelneLin.Android.Helpers;

namespace MelneLin.Android.Fragments.Resellers
{
    /// <summary>
    /// Cancelable lets the user dismiss the sheet without applying or clearing filters.
    /// </summary>
    [MvxDialogFragmentPresentation(Cancelable = true)]
    public class ResellersSearchFiltersPhoneFragment : BottomSheetFullScreenFragment<SearchFiltersViewModel>, IPhoneView, View.IOnClickListener
    {

        protected override int LayoutResourceId => Resource.Layout.fragment_phone_resellers_search_filters;

        /// <summary>
        /// This fragment is the single click listener for every generated tile, so the tile's
        /// generic item type decides which command runs.
        /// </summary>
        public void OnClick(View v)
        {
            // A view that is neither a certification tile nor a scanner tile is ignored, and the
            // command's returned task is not awaited.
            if(v is SearchFilterParameterItem<CertificationItem> certificationTile)
                ViewModel.CertificationItemTapCommand.ExecuteAsync(certificationTile.Item);
            else if(v is SearchFilterParameterItem<ScannerItem> scannerTile)
                ViewModel.ScannerItemTapCommand.ExecuteAsync(scannerTile.Item);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            
            var countryButton = view.FindViewById<MaterialButton>(Resource.Id.MapSearchFiltersFilterCountryButton);
            var certificationContainer = view.FindViewById<ConstraintLayout>(Resource.Id.MapSearchFiltersCertificationContainer);
            var certificationContainerFlow = view.FindViewById<Flow>(Resource.Id.MapSearchFiltersCertificationFlow);
            var scannersContainer = view.FindViewById<ConstraintLayout>(Resource.Id.MapSearchFiltersScannersContainer);
            var scannersContainerFlow = view.FindViewById<Flow>(Resource.Id.MapSearchFiltersScannersFlow);
            var clear = view.FindViewById<MaterialButton>(Resource.Id.MapSearchFiltersFilterClear);
            var apply = view.FindViewById<MaterialButton>(Resource.Id.MapSearchFiltersFilterApply);

            var bindingSet = CreateBindingSet();
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.MapSearchFiltersFilterCountryHeader)).ToTranslation("ResellersMap.SearchFilters.Header");
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.MapSearchFiltersFilterCertificationListHeader))
                .ToTranslation("ResellersMap.SearchFilters.CountryFilter.Header");
            bindingSet.Bind(countryButton).For(x => x.BindClick()).To(vm => vm.ChooseCountryCommand);
            // The conversion maps the country to an icon resource: when Country equals the default
            // filter value it yields 0, so no flag icon is shown; any other value is looked up
            // through GetImageForCountryResource.
            bindingSet.Bind(countryButton).For("ImageButtonIconResourceBinding").To(vm => vm.Country)
                .WithAnyConversion((string x) =>
                    x == ViewModel.NavigationParameter.CurrentFilters.DefaultCountryFilterValue ? 0 : Context.GetImageForCountryResource(x));
            bindingSet.Bind(countryButton).For(x => x.Text).To(vm => vm.Country);
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.MapSearchFiltersFilterCertificationListFilterHeader)).ToTranslation("ResellersMap.SearchFilters.CertificationListFilterHeader");
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.MapSearchFiltersFilterScannersFilterHeader)).ToTranslation("ResellersMap.SearchFilters.ScannersFilterHeader");
            bindingSet.Bind(clear).ToTranslation("ResellersMap.SearchFilters.Clear");
            bindingSet.Bind(clear).For(x => x.BindClick()).To(vm => vm.ClearFiltersCommand);
            // Clear is shown only while the filters passed in when the sheet was opened are
            // active; the binding reads the navigation parameter, not the filters being edited.
            bindingSet.Bind(clear).For(x => x.BindVisible()).To(vm =>
                vm.NavigationParameter.CurrentFilters.IsActive);
            bindingSet.Bind(apply).ToTranslation("ResellersMap.SearchFilters.Apply");
            bindingSet.Bind(apply).For(x => x.BindClick()).To(vm => vm.ApplyFiltersCommand);
            
            // Bindings are applied before the tiles are built, so the clear button's visibility is
            // already set when the posted padding callback later checks it.
            bindingSet.Apply();

            // Tiles are created once per view creation from the current item lists; later changes
            // to these lists do not add or remove tiles here.
            ViewModel.CertificationItems.ForEach(certificationItem =>
            {
                var certificationTile = new SearchFilterParameterItem<CertificationItem>(Context, certificationItem);
                certificationTile.LayoutParameters = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                    ViewGroup.LayoutParams.WrapContent);
                // A Flow arranges only views it references by id, so each tile needs its own
                // generated id before it can be referenced.
                certificationTile.Id = View.GenerateViewId();
                certificationTile.SetOnClickListener(this);
                
                certificationContainer.AddView(certificationTile);
                
                // The referenced ids are read, extended and written back, so tiles keep list
                // order; for example, a flow holding [a, b] becomes [a, b, c] after tile c.
                var certificationReferencedIds = new List<int>(certificationContainerFlow.GetReferencedIds());
                certificationReferencedIds.Add(certificationTile.Id);
                certificationContainerFlow.SetReferencedIds(certificationReferencedIds.ToArray());
            });
            
            ViewModel.ScannerItems.ForEach(scannerItem =>
            {
                var scannerTile = new SearchFilterParameterItem<ScannerItem>(Context, scannerItem);
                scannerTile.LayoutParameters = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                    ViewGroup.LayoutParams.WrapContent);
                scannerTile.Id = View.GenerateViewId();
                scannerTile.SetOnClickListener(this);
                
                scannersContainer.AddView(scannerTile);
                
                // Same append-in-order step as for certifications, kept separate because scanners
                // use their own container and Flow.
                var scannersReferencedIds = new List<int>(scannersContainerFlow.GetReferencedIds());
                scannersReferencedIds.Add(scannerTile.Id);
                scannersContainerFlow.SetReferencedIds(scannersReferencedIds.ToArray());
            });
            
            // Posting defers the work until after layout, when Height and Top hold measured values
            // rather than zero.
            view.Post(() =>
            {
                var constraintLayout = view.FindViewById<ConstraintLayout>(Resource.Id.MapSearchFiltersConstraint);
                var nestedScrollView = view.FindViewById<NestedScrollView>(Resource.Id.MapSearchFiltersNested);
                // The clear button is used while it is visible, and the apply button otherwise.
                var buttonToComputeFrom = clear.Visibility == ViewStates.Visible ? clear : apply;
                // Scroll in and out bug: https://github.com/material-components/material-components-android/issues/2366
                nestedScrollView.SetPadding(
                    nestedScrollView.PaddingLeft,
                    nestedScrollView.PaddingTop,
                    nestedScrollView.PaddingRight,
                    // We know the buttons in this fragment are outside of the full screen bottom sheet 
                    // This extra padding saves the day until the bug above gets fixed
                    nestedScrollView.PaddingBottom + (constraintLayout.Height - buttonToComputeFrom.Top)
                    );
            });

            // The returned view already holds the applied bindings and the generated tiles; the
            // padding change follows later on the posted callback.
            return view;
        }
    }
}
