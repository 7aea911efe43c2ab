/*
 * Lets the user filter a supplied list of country names and returns the tapped name as this page's
 * result. Prepare fills SearchCollection with every country. Each change to SearchText replaces
 * the collection with case-insensitive substring matches, or with the full list when the text is
 * empty. Tapping a country closes the page with that string. The back command and the hardware
 * back button close it without a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Helpers;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Resellers
{
    public class SearchCountriesListViewModel : PageViewModel<SearchCountriesListViewModel.NavParameter, string>
    {
        private string _searchText;

        public SearchCountriesListViewModel(IMvxNavigationService navigationService,
            ILogger<SearchCountriesListViewModel> logger) : base(navigationService, logger)
        {
            CountryItemTapCommand = new MvxAsyncCommand<string>(CountryItemTapAction);
            NavigateBackCommand = new MvxCommand(() => NavigationService.Close(this));
            SearchCollection = new MvxObservableCollection<string>();
        }
        
        public IMvxAsyncCommand<string> CountryItemTapCommand { get; }
        
        public override IMvxCommand NavigateBackCommand { get; }
        
        public MvxObservableCollection<string> SearchCollection { get; }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // The field is assigned directly rather than through SetProperty, so only the
                // collection change is raised here.
                _searchText = value;
                // PossibleCountries is enumerated again on every change. For example, "ger" keeps
                // both "Germany" and "Algeria", since matching is by substring anywhere in the
                // name.
                SearchCollection.ReplaceWith(string.IsNullOrEmpty(_searchText)
                    ? NavigationParameter.PossibleCountries
                    : NavigationParameter.PossibleCountries.Where(x =>
                        x.Contains(_searchText, StringComparison.OrdinalIgnoreCase)));
            }
        }
        
        public override void OnHardwareBackPressed()
        {
            NavigationService.Close(this);
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);

            SearchCollection.AddRange(NavigationParameter.PossibleCountries);
        }

        private Task CountryItemTapAction(string item)
        {
            // The tapped country string becomes the page's result for the caller.
            return NavigationService.Close(this, item);
        }
        
        public class NavParameter
        {
            public NavParameter(IEnumerable<string> possibleCountries)
            {
                PossibleCountries = possibleCountries;
            }

            public IEnumerable<string> PossibleCountries { get; }
        }
    }
}
