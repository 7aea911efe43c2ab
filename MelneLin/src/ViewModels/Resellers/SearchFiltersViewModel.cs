/*
 * Lets the user edit reseller search filters on a separate page without touching them until the
 * user confirms. Prepare copies the caller's current country and selections into local state,
 * wrapping each possible certification and scanner in a selectable SearchItem. Taps only toggle
 * those wrappers, and choosing a country only updates Country. Applying writes the local state
 * back into the caller's SearchFilters object in place, clearing resets that object, and both
 * close with an empty NavBackParameter. Leaving through back closes with no result, so the shared
 * filters stay as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Presentation.Interactions;
using AutoMapper.Internal;
using Business.Definitions.Responses.Brinotro3D;
using DynamicData;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Resellers
{
    public class SearchFiltersViewModel : PageViewModel<SearchFiltersViewModel.NavParameter, SearchFiltersViewModel.NavBackParameter>
    {
        #region Publics
        public SearchFiltersViewModel(IMvxNavigationService navigationService, ILogger<SearchFiltersViewModel> logger) : base(navigationService, logger)
        {
            ChooseCountryCommand = new MvxAsyncCommand(ChooseCountryAction);
            // One generic handler serves both tap commands; TItem is inferred from each command's
            // item type.
            CertificationItemTapCommand = new MvxAsyncCommand<SearchItem<CertificationItem>>(ParameterItemTapAction);
            ScannerItemTapCommand = new MvxAsyncCommand<SearchItem<ScannerItem>>(ParameterItemTapAction);
            ApplyFiltersCommand = new MvxAsyncCommand(ApplyFiltersAction);
            ClearFiltersCommand = new MvxAsyncCommand(ClearFiltersAction);
            
            // Closes without a result, so the local edits are discarded.
            NavigateBackCommand = new MvxCommand(() => NavigationService.Close(this));

            CertificationItems = new List<SearchItem<CertificationItem>>();
            ScannerItems = new List<SearchItem<ScannerItem>>();
        }
        
        public IMvxAsyncCommand ChooseCountryCommand { get; }
        public IMvxAsyncCommand<SearchItem<CertificationItem>> CertificationItemTapCommand { get; }
        public IMvxAsyncCommand<SearchItem<ScannerItem>> ScannerItemTapCommand { get; }
        public IMvxAsyncCommand ApplyFiltersCommand { get; }
        public IMvxAsyncCommand ClearFiltersCommand { get; }
        
        public override IMvxCommand NavigateBackCommand { get; }
        
        public IList<SearchItem<CertificationItem>> CertificationItems { get; }
        public IList<SearchItem<ScannerItem>> ScannerItems { get; }
        
        private string _country;

        public string Country
        {
            get => _country;
            private set => SetProperty(ref _country, value);
        }

        public override void OnHardwareBackPressed()
        {
            NavigationService.Close(this);
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);

            Country = parameter.CurrentFilters.Country;
            // Selection is decided by the items' own equality. Apply stores instances taken from
            // PossibleCertificationItems and PossibleScanners, so reopening with the same
            // parameter marks them selected again.
            CertificationItems.AddRange(
                parameter.PossibleCertificationItems.Select(x => new SearchItem<CertificationItem>(x)
                {
                    IsSelected = parameter.CurrentFilters.CertificationList != null &&
                                 parameter.CurrentFilters.CertificationList.Contains(x)
                }));
            ScannerItems.AddRange(
                parameter.PossibleScanners.Select(x => new SearchItem<ScannerItem>(x)
                {
                    IsSelected = parameter.CurrentFilters.Scanners != null &&
                                 parameter.CurrentFilters.Scanners.Contains(x)
                }));
        }
        #endregion

        #region Private and Protected
        
        private async Task ChooseCountryAction()
        {
            var choosenCountry = await NavigationService.Navigate<SearchCountriesListViewModel,
                SearchCountriesListViewModel.NavParameter, string>(
                new SearchCountriesListViewModel.NavParameter(NavigationParameter.PossibleCountries));

            // A null result means the country list was closed without a choice, so the current
            // Country is kept.
            if (choosenCountry is null)
            {
                return;
            }

            Country = choosenCountry;
        }

        private Task ParameterItemTapAction<TItem>(SearchItem<TItem> item) where TItem : class
        {
            item.IsSelected = !item.IsSelected;

            return Task.CompletedTask;
        }

        private Task ApplyFiltersAction()
        {
            // Writes into the object the caller passed in. The empty NavBackParameter only signals
            // that something was applied, and the caller then reads CurrentFilters itself.
            NavigationParameter.CurrentFilters.Country = _country;
            
            // Clearing before adding replaces the selection instead of merging it, so items
            // deselected here drop out; both lists must be non-null at this point.
            NavigationParameter.CurrentFilters.CertificationList.Clear();
            NavigationParameter.CurrentFilters.CertificationList.AddRange(CertificationItems
                .Where(x => x.IsSelected)
                .Select(x => x.Item));
            
            NavigationParameter.CurrentFilters.Scanners.Clear();
            NavigationParameter.CurrentFilters.Scanners.AddRange(ScannerItems
                .Where(x => x.IsSelected)
                .Select(x => x.Item));

            return NavigationService.Close(this, new NavBackParameter());
        }

        private Task ClearFiltersAction()
        {
            // Resets the shared filters through SearchFilters.Clear and still returns a non-null
            // result, so the caller rebuilds its list.
            NavigationParameter.CurrentFilters.Clear();
            
            return NavigationService.Close(this, new NavBackParameter());
        }

        #endregion

        /// <summary>
        /// Carries the filters object to edit plus the choices offered; CurrentFilters is shared
        /// with the caller and changed in place.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(
                SearchFilters currentFilters,
                IEnumerable<string> possibleCountries,
                IEnumerable<CertificationItem> possibleCertificationItems,
                IEnumerable<ScannerItem> possibleScanners)
            {
                CurrentFilters = currentFilters;
                PossibleCountries = possibleCountries;
                PossibleCertificationItems = possibleCertificationItems;
                PossibleScanners = possibleScanners;
            }
            
            public SearchFilters CurrentFilters { get; }
            public IEnumerable<string> PossibleCountries { get; }
            public IEnumerable<CertificationItem> PossibleCertificationItems { get; }
            public IEnumerable<ScannerItem> PossibleScanners { get; }
        }   
        
        /// <summary>
        /// Has no members. A non-null instance tells the caller that filters were applied or
        /// cleared, while a plain close yields none.
        /// </summary>
        public class NavBackParameter
        {
        }
    }
}
