/*
 * Shows a country picker for phones as a full-screen bottom sheet, where the user filters
 * countries by typed text and taps one. OnCreateView takes the view from the base fragment, finds
 * the search field, button and list, and gives the list an adapter with a single item template and
 * a vertical LinearLayoutManager. It then declares all bindings to SearchCountriesListViewModel in
 * one set and applies it before returning the view.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Java.Lang;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Resellers;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class ResellersSearchFiltersCountriesPhoneFragment : BottomSheetFullScreenFragment<SearchCountriesListViewModel>, IPhoneView
{
    protected override int LayoutResourceId => Resource.Layout.fragment_resellers_search_filters_countries;

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        // The ! on the next line assumes the base call returned a view; the list lookup is
        // asserted non-null the same way.
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        var searchInput  = view!.FindViewById<TextInputEditText>(Resource.Id.searchTextInput);
        var doneButton = view.FindViewById<MaterialButton>(Resource.Id.doneBtn);
        var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView)!;
        // Every row uses the one list_item_search_filters_countries layout, and BindingContext
        // lets the adapter bind rows to the view model's items.
        var adapter = new ResellersSearchFiltersCountriesAdapter(BindingContext)
        {
            ItemTemplateSelector = new MvxDefaultTemplateSelector(Resource.Layout.list_item_search_filters_countries)
        };

        recyclerView.SetAdapter(adapter);
        recyclerView.SetLayoutManager(new LinearLayoutManager(Context));

        var set = CreateBindingSet();

        set.Bind(searchInput)
            .For(x => x.Hint)
            .ToTranslation("ResellersMap.SearchFilters.CountryFilter.Placeholder");

        // The search field's text is bound to SearchText, while the list below shows
        // SearchCollection.
        set.Bind(searchInput)
            .For(x => x.Text)
            .To(vm => vm.SearchText);

        // The button shows the Common.Cancel translation and, when tapped, runs
        // NavigateBackCommand.
        set.Bind(doneButton)
            .For(x => x.Text)
            .ToTranslation("Common.Cancel");
        
        set.Bind(doneButton)
            .For(x => x.BindClick())
            .To(vm => vm.NavigateBackCommand);

        set.Bind(adapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.SearchCollection);
        
        // Tapping a row runs CountryItemTapCommand.
        set.Bind(adapter)
            .For(x => x.ItemClick)
            .To(vm => vm.CountryItemTapCommand);
        
        // No binding takes effect until Apply runs, so every Bind call above must come before it.
        set.Apply();

        return view;
    }
}
