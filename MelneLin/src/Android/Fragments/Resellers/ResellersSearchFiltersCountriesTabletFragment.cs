/*
 * Shows the same country picker on tablets as a floating dialog, binding the search field, button
 * and list to SearchCountriesListViewModel as the phone fragment does. It also sizes the content
 * area. After layout and again after each configuration change, the content's minimum height is
 * set to the smaller of the layout's maximum height for it and the current window height. The
 * button keeps the text from the layout, since only its click is bound.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using MelneLin.Android.Adapters;
using MelneLin.Android.Definitions.Interfaces;
using MelneLin.Android.Helpers;
using MelneLin.Helpers;
using MelneLin.ViewModels.Resellers;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace MelneLin.Android.Fragments.Resellers;

[MvxDialogFragmentPresentation(Cancelable = true)]
public class ResellersSearchFiltersCountriesTabletFragment : FloatingDialogFragment<SearchCountriesListViewModel>, ITabletView
{
    protected override int LayoutResourceId => Resource.Layout.fragment_resellers_search_filters_countries;

    /// <summary>
    /// Passing SoftInput.StateAlwaysHidden asks the base dialog to keep the soft keyboard hidden
    /// when the window gets focus.
    /// </summary>
    public ResellersSearchFiltersCountriesTabletFragment() : base(SoftInput.StateAlwaysHidden)
    {
    }

    public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        var view = base.OnCreateView(inflater, container, savedInstanceState);

        var lytDialog  = view!.FindViewById<ConstraintLayout>(Resource.Id.lytDialog);
        var content = view!.FindViewById<ConstraintLayout>(Resource.Id.content);
        var searchInput  = view.FindViewById<TextInputEditText>(Resource.Id.searchTextInput);
        var doneButton = view.FindViewById<MaterialButton>(Resource.Id.doneBtn);
        var recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView)!;

        // The ceiling comes from the content's ConstraintLayout parameters, so the XML value of
        // its match-constraint maximum height controls it.
        var maxHeight = (int)((ConstraintLayout.LayoutParams)content!.LayoutParameters!).MatchConstraintMaxHeight;

        // The work is posted to the view's queue because the dialog window must exist before its
        // size is read. For example, with maxHeight 800 and a 600-pixel-high window, MinHeight
        // becomes 600, and with a 1200-pixel window it becomes 800.
        lytDialog!.Post(() =>
        {
            var size = Dialog!.Window!.WindowManager!.GetWindowSize();
            content.MinHeight = System.Math.Min(maxHeight, size.Height());
        });
        
        // The same calculation runs after a configuration change, such as a rotation that changes
        // the window height. It is posted again so it reads the new window size.
        lytDialog.AddConfigChangedView(_ =>
        {
            view.Post(() =>
            {
                var size = Dialog!.Window!.WindowManager!.GetWindowSize();
                content.MinHeight = System.Math.Min(maxHeight, size.Height());
            });
        });
        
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

        set.Bind(searchInput)
            .For(x => x.Text)
            .To(vm => vm.SearchText);
        
        // Tapping the button runs NavigateBackCommand.
        set.Bind(doneButton)
            .For(x => x.BindClick())
            .To(vm => vm.NavigateBackCommand);

        set.Bind(adapter)
            .For(x => x.ItemsSource)
            .To(vm => vm.SearchCollection);
        
        set.Bind(adapter)
            .For(x => x.ItemClick)
            .To(vm => vm.CountryItemTapCommand);
        
        // Apply must run after all Bind calls, because nothing is bound before it.
        set.Apply();

        return view;
    }
}
