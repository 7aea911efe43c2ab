/*
 * Shows a cancelable tablet dialog for filtering resellers by country, certification and scanner,
 * backed by SearchFiltersViewModel. OnCreateView binds the header, country button, clear and apply
 * buttons to translations and view-model commands. It then builds one clickable item view per
 * certification and scanner item and registers each view's generated id with a ConstraintLayout
 * Flow, so the Flow arranges them. Taps on those items come back through OnClick, which sends the
 * tapped item to the matching tap command. A global layout listener keeps the header divider in
 * step with the scroll position, and it is removed through SubscriptionsDisposer.
 */
#nullable disable
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Android.Listeners;
using MelneLin.Android.Views.Resellers;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin;
using Flow = AndroidX.ConstraintLayout.Helper.Widget.Flow;

namespace MelneLin.Android.Fragments.Resellers
{
    [MvxDialogFragmentPresentation(
        Cancelable = true
    )]
    public class ResellersSearchFiltersTabletFragment
        : FloatingDialogFragment<SearchFiltersViewModel>, ITabletView,
            View.IOnClickListener
    {
        protected override int LayoutResourceId => Resource.Layout.fragment_resellers_search_filters;

        /// <summary>
        /// Passes the StateAlwaysHidden soft-input mode to the floating dialog base.
        /// </summary>
        public ResellersSearchFiltersTabletFragment() : base(SoftInput.StateAlwaysHidden)
        {
        }

        /// <summary>
        /// This fragment is the click listener for every dynamically created filter item. The
        /// pattern match on the generic item type picks the command, and clicks from any other view
        /// fall through the switch and are ignored.
        /// </summary>
        public void OnClick(View? v)
        {
            switch (v)
            {
                case SearchFilterParameterItem<CertificationItem> certificationItem:
                    ViewModel.CertificationItemTapCommand.ExecuteAsync(certificationItem.Item);
                    break;
                case SearchFilterParameterItem<ScannerItem> scannerItem:
                    ViewModel.ScannerItemTapCommand.ExecuteAsync(scannerItem.Item);
                    break;
            }
        }

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var scroll = view.FindViewById<NestedScrollView>(Resource.Id.scroll);
            var applyFiltersFab = view.FindViewById<MaterialButton>(Resource.Id.apply_filters_fab);
            var certificationContainer =
                view.FindViewById<ConstraintLayout>(Resource.Id.certification_container);
            var certificationFlow = view.FindViewById<Flow>(Resource.Id.certification_flow);
            var scannersContainer = view.FindViewById<ConstraintLayout>(Resource.Id.scanners_container);
            var scannersFlow = view.FindViewById<Flow>(Resource.Id.scanners_flow);
            var clearFilters = view.FindViewById<MaterialButton>(Resource.Id.clear_filters);
            var applyFilters = view.FindViewById<MaterialButton>(Resource.Id.apply_filters);

            var scrollWithDividerMediator = new NestedScrollWithDividersMediator(
                scrollingContent: scroll!,
                divider: view.FindViewById(Resource.Id.header_divider_view)
            );

            // Posting defers the divider check until the view has finished its current layout
            // pass, when the scroll content and viewport sizes are known.
            void PostShowDividersIfNeeded() =>
                view.Post(() => scrollWithDividerMediator.ShowDividersIfNeeded());

            // The first check is queued right away, and later layout changes re-queue it through
            // the listener below.
            PostShowDividersIfNeeded();

            var scrollGlobalLayoutListener =
                new DefaultGlobalLayoutListener(onGlobalLayout: PostShowDividersIfNeeded);

            scroll!.ViewTreeObserver!.AddOnGlobalLayoutListener(scrollGlobalLayoutListener);

            var bindingSet = CreateBindingSet();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.close_header_button))
                .For(x => x.BindClick())
                .To(vm => vm.NavigateBackCommand);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.header_text))
                .For(x => x.Text)
                .ToTranslation("ResellersMap.SearchFilters.Header");

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.countries_header))
                .For(x => x.Text)
                .ToTranslation("ResellersMap.SearchFilters.CountryFilter.Header");

            bindingSet.Bind(applyFiltersFab!)
                .For(x => x.BindClick())
                .To(vm => vm.ChooseCountryCommand);

            // The country button's icon follows the selected country. When Country equals the
            // default filter value the converter yields 0 instead of a country image resource; any
            // other value is resolved through GetImageForCountryResource.
            bindingSet.Bind(applyFiltersFab!)
                .For("ImageButtonIconResourceBinding")
                .To(vm => vm.Country)
                .WithAnyConversion(
                    (string x) => x == ViewModel.NavigationParameter.CurrentFilters.DefaultCountryFilterValue
                        ? 0
                        : Context!.GetImageForCountryResource(x)
                );

            bindingSet.Bind(applyFiltersFab!)
                .For(x => x.Text)
                .To(vm => vm.Country);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.certification_text))
                .For(x => x.Text)
                .ToTranslation("ResellersMap.SearchFilters.CertificationListFilterHeader");

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.scanner_text))
                .For(x => x.Text)
                .ToTranslation("ResellersMap.SearchFilters.ScannersFilterHeader");

            bindingSet.Bind(clearFilters!)
                .For(x => x.Text)
                .ToTranslation("ResellersMap.SearchFilters.Clear");

            bindingSet.Bind(clearFilters!)
                .For(x => x.BindClick())
                .To(vm => vm.ClearFiltersCommand);

            // The clear button is visible only while the current filters report themselves as
            // active.
            bindingSet.Bind(clearFilters!)
                .For(x => x.BindVisible())
                .To(vm => vm.NavigationParameter.CurrentFilters.IsActive);

            bindingSet.Bind(applyFilters!)
                .For(x => x.Text)
                .ToTranslation("ResellersMap.SearchFilters.Apply");

            bindingSet.Bind(applyFilters!)
                .For(x => x.BindClick())
                .To(vm => vm.ApplyFiltersCommand);

            bindingSet.Apply();

            // The global layout listener is registered directly on the scroll's ViewTreeObserver,
            // outside the binding set. Wrapping its removal in a disposable ties detaching it to
            // the disposal of SubscriptionsDisposer.
            SubscriptionsDisposer.Add(
                System.Reactive.Disposables.Disposable.Create(
                    () => scroll.ViewTreeObserver!.RemoveOnGlobalLayoutListener(scrollGlobalLayoutListener)
                )
            );

            // The list starts with the ids the Flow already references from the layout, so those
            // views stay in the flow after the new ids are appended.
            var flowReferencedIds = certificationFlow.GetReferencedIds().ToList();

            ViewModel.CertificationItems.ForEach(
                certificationItem =>
                {
                    // Each item gets a fresh generated id because a Flow references its views by
                    // id. Wrap-content layout params let the Flow size and wrap each item.
                    var certificationViewItem =
                        new SearchFilterParameterItem<CertificationItem>(
                            context: Context!,
                            item: certificationItem
                        )
                        {
                            LayoutParameters = new ConstraintLayout.LayoutParams(
                                width: ConstraintLayout.LayoutParams.WrapContent,
                                height: ConstraintLayout.LayoutParams.WrapContent
                            ),
                            Id = View.GenerateViewId()
                        };

                    certificationViewItem.SetOnClickListener(this);
                    // The item is added to the same ConstraintLayout that holds the Flow, since a
                    // Flow can only arrange sibling views in its own ConstraintLayout.
                    certificationContainer!.AddView(certificationViewItem);

                    flowReferencedIds.Add(certificationViewItem.Id);
                }
            );

            // The Flow gets the whole list at once. For example, with two ids from the layout and
            // three certification items, it is set to five ids in that order.
            certificationFlow.SetReferencedIds(flowReferencedIds.ToArray());

            // The same list variable is reused for the scanners, this time starting from the ids
            // that the scanners Flow already references.
            flowReferencedIds = scannersFlow.GetReferencedIds().ToList();

            ViewModel.ScannerItems.ForEach(
                scannerItem =>
                {
                    var scannerViewItem =
                        new SearchFilterParameterItem<ScannerItem>(context: Context!, item: scannerItem)
                        {
                            LayoutParameters = new ConstraintLayout.LayoutParams(
                                width: ConstraintLayout.LayoutParams.WrapContent,
                                height: ConstraintLayout.LayoutParams.WrapContent
                            ),
                            Id = View.GenerateViewId()
                        };

                    scannerViewItem.SetOnClickListener(this);
                    scannersContainer!.AddView(scannerViewItem);

                    flowReferencedIds.Add(scannerViewItem.Id);
                }
            );

            // Same as for certifications: the scanner item views are arranged only once their ids
            // are set on the scanners Flow.
            scannersFlow.SetReferencedIds(flowReferencedIds.ToArray());

            return view;
        }
    }
}
