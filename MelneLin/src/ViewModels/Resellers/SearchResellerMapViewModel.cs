/*
 * Drives the reseller map. Prepare turns the incoming resellers into one SearchResellerItem per
 * located address, keeps that full set in _allOffices and shows it in OfficesCollection. Prepare
 * also builds FiltersNavParameter once, and that same object, with its SearchFilters, is handed to
 * the filters page each time, which edits it in place. After the filters page returns a result,
 * the visible offices are rebuilt from _allOffices. The address, phone and email commands act on
 * ChosenResellerOffice and need it to be set, while certification taps raise an interaction
 * carrying a localized description for the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.EqualityComparers;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Models;
using MelneLin.Helpers;
using MelneLin.Presentation.Interactions;
using MelneLin.Services.Interfaces;
using AutoMapper.Internal;
using Business.Definitions.Responses.Brinotro3D;
using Business.Definitions.Types.Brinotro3D;
using DynamicData;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using Location = Xamarin.Essentials.Location;

namespace MelneLin.ViewModels.Resellers
{
    public class SearchResellerMapViewModel : PageViewModel<SearchResellerMapViewModel.NavParameter>
    {
        #region Internals

        private readonly IPlatformMapService _platformMapService;
        private readonly ExtendedInteraction<ResellerCertificationItemInteractionResult> _certificationItemTapInteraction;
        
        /// <summary>
        /// Unfiltered offices from Prepare. Every filter pass starts from this set, so earlier
        /// filtering never narrows later results.
        /// </summary>
        private IEnumerable<SearchResellerItem> _allOffices;

        #endregion
        
        #region Publics

        public SearchResellerMapViewModel(
            IPlatformMapService platformMapService,
            IMvxNavigationService navigationService,
            ILogger<SearchResellerMapViewModel> logger) : base(navigationService, logger)
        {
            _platformMapService = platformMapService;
            
            DeselectChosenOfficeCommand = new MvxAsyncCommand(DeselectChosenOfficeAction);
            AddressClickCommand = new MvxAsyncCommand(AddressClickAction);
            PhoneClickCommand = new MvxAsyncCommand(PhoneClickAction);
            EmailClickCommand = new MvxAsyncCommand(EmailClickAction);
            CertificationItemTapCommand = new MvxAsyncCommand<CertificationItem>(CertificationItemTapAction);
            OpenFiltersCommand = new MvxAsyncCommand(OpenFiltersAction);

            OfficesCollection = new MvxObservableCollection<SearchResellerItem>();
            
            _certificationItemTapInteraction = new ExtendedInteraction<ResellerCertificationItemInteractionResult>();
        }
        
        public IMvxAsyncCommand DeselectChosenOfficeCommand { get; }
        public IMvxAsyncCommand AddressClickCommand { get; }
        public IMvxAsyncCommand PhoneClickCommand { get; }
        public IMvxAsyncCommand EmailClickCommand { get; }
        public IMvxAsyncCommand<CertificationItem> CertificationItemTapCommand { get; }
        public IMvxAsyncCommand OpenFiltersCommand { get; }

        public MvxObservableCollection<SearchResellerItem> OfficesCollection { get; }
        
        public IExtendedInteraction<ResellerCertificationItemInteractionResult> CertificationItemTapInteraction =>
            _certificationItemTapInteraction;

        /// <summary>
        /// Built once in Prepare and reused, so filter choices persist between visits to the
        /// filters page.
        /// </summary>
        public SearchFiltersViewModel.NavParameter FiltersNavParameter { get; private set; }
        
        private SearchResellerItem _chosenResellerOffice;

        /// <summary>
        /// Null means no office is chosen; DeselectChosenOfficeCommand resets it to null.
        /// </summary>
        public SearchResellerItem ChosenResellerOffice
        {
            get => _chosenResellerOffice;
            set => SetProperty(ref _chosenResellerOffice, value);
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);
            
            var offices = new List<SearchResellerItem>();
            
            foreach (var resellerItem in parameter.Resellers)
            {
                // When a reseller lists addresses, only those with both coordinates become offices
                // and PrimaryAddress is ignored, even if none of them qualify. Otherwise
                // PrimaryAddress is used if it has both coordinates. A reseller with neither
                // produces no office and never appears on the map.
                if (resellerItem.Addresses?.Any() == true)
                {
                    offices.AddRange(resellerItem.Addresses
                        .Where(x => x.Latitude.HasValue && x.Longitude.HasValue)
                        .Select(resellerAddress =>
                        {
                            var searchResellerItem = new SearchResellerItem(resellerItem, resellerAddress);
                            
                            // Texts are set per office, since each SearchResellerItem creates its
                            // own certification instances.
                            searchResellerItem.SetTranslations(TextProvider);

                            return searchResellerItem;
                        }));
                }
                else if (resellerItem.PrimaryAddress?.Latitude is not null
                         && resellerItem.PrimaryAddress.Longitude is not null)
                {
                    var searchResellerItem = new SearchResellerItem(resellerItem, resellerItem.PrimaryAddress);
                    
                    searchResellerItem.SetTranslations(TextProvider);

                    offices.Add(searchResellerItem);
                }
            }

            _allOffices = offices.ToList();
            OfficesCollection.AddRange(_allOffices);

            // The filter choices are a fixed list, not derived from the resellers; Brinotro levels
            // other than Silver and Gold cannot be chosen.
            var certificationItems = new List<CertificationItem>
            {
                new BrinotroCertificationItem(CertificationType.Silver),
                new BrinotroCertificationItem(CertificationType.Gold),
                new AmbassadorCertificationItem(),
                new GeomagicCertificationItem()
            };
            
            certificationItems.ForAll(x => x.SetText(TextProvider));

            // Countries come from all resellers, including those without a located address, with
            // empty names dropped and duplicates removed.
            var countries = parameter.Resellers
                .Where(x => !string.IsNullOrEmpty(x.Country))
                .Select(x => x.Country)
                .Distinct()
                .ToList();
            
            // The localized all-countries entry goes first and also becomes the initial Country of
            // the new SearchFilters.
            countries.Insert(0, TextProvider.GetText("ResellersMap.SearchFilters.AllCountriesValue"));

            FiltersNavParameter = new SearchFiltersViewModel.NavParameter(
                new SearchFilters(countries.First()),
                countries,
                certificationItems,
                parameter.Resellers
                    .Where(x => x.Scanners?.Any() == true)
                    .SelectMany(x => x.Scanners)
                    .Select(x =>
                    {
                        // Strips the same prefix as SearchResellerItem, so filter names match
                        // office ScannerItem names in OpenFiltersAction. Distinct runs on the
                        // strings, so two resellers with "Brinotro Tor" give a single "Tor".
                        int removeLength = "Brinotro ".Length;
                        return x.Substring(removeLength, x.Length - removeLength);
                    })
                    .Distinct()
                    .Select(x => new ScannerItem(x))
                    .ToList());
        }
        
        #endregion

        #region Private and Protected
        private Task DeselectChosenOfficeAction()
        {
            ChosenResellerOffice = null;
            
            return Task.CompletedTask;
        }

        private Task AddressClickAction()
        {
            // Latitude and Longitude are dereferenced because Prepare admitted only addresses with
            // both values; ChosenResellerOffice must be non-null.
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(
                    () => _platformMapService.OpenMapAppAsync(
                        new Location(
                            _chosenResellerOffice.Address.Latitude!.Value,
                            _chosenResellerOffice.Address.Longitude!.Value),
                        _chosenResellerOffice.Reseller.Title))
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ResellersMap.OpenAddress.Error"))
                .Build());
        }

        private Task PhoneClickAction()
        {
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(
                    async () =>
                    {
                        // The sheet offers the number as its only action; any other outcome, such
                        // as Cancel, leaves without dialing.
                        var action = await DialogService.ShowSheetAsync(new SheetConfig(
                            TextProvider.GetText("Common.Dialog.Title.Call"),
                            new[] {_chosenResellerOffice.Phone},
                            TextProvider.GetText("Common.Cancel")));

                        if (action != SheetAction.ActionAtIndex0)
                        {
                            return;
                        }
                        
                        PhoneDialer.Open(_chosenResellerOffice.Phone);
                    })
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ResellersMap.CallPhone.Error"))
                .Build());
        }

        private Task EmailClickAction()
        {
            return PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(
                    async () =>
                    {
                        // Uses the raw Reseller.Email from the response for both the sheet and the
                        // recipient, and builds the subject from the current user's name.
                        var action = await DialogService.ShowSheetAsync(new SheetConfig(
                            TextProvider.GetText("Common.Dialog.Title.MailTo"),
                            new[] {_chosenResellerOffice.Reseller.Email},
                            TextProvider.GetText("Common.Cancel")));

                        if (action != SheetAction.ActionAtIndex0)
                        {
                            return;
                        }
                        
                        await Email.ComposeAsync($"Request from {UserContext.MaUser.Name}", null,
                            _chosenResellerOffice.Reseller.Email);
                    })
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ResellersMap.SendEmail.Error"))
                .Build());
        }

        private Task CertificationItemTapAction(CertificationItem item)
        {
            // Brinotro items pick a text by level. Levels other than Gold and Silver, and unknown
            // item types, give an empty description, and the interaction is raised either way.
            string description = item switch
            {
                BrinotroCertificationItem brinotroItem => brinotroItem.Type switch
                {
                    CertificationType.Gold => TextProvider.GetText("ResellerCertification.BrinotroGold.Description"),
                    CertificationType.Silver => TextProvider.GetText("ResellerCertification.BrinotroSilver.Description"),
                    _ => String.Empty
                },
                AmbassadorCertificationItem => TextProvider.GetText("ResellerCertification.Ambassador.Description"),
                GeomagicCertificationItem => TextProvider.GetText("ResellerCertification.Geomagic.Description"),
                _ => String.Empty
            };

            _certificationItemTapInteraction.Raise(new ResellerCertificationItemInteractionResult(item, description));

            return Task.CompletedTask;
        }
        
        private async Task OpenFiltersAction()
        {
            var result = await NavigationService.Navigate<SearchFiltersViewModel,
                SearchFiltersViewModel.NavParameter,
                SearchFiltersViewModel.NavBackParameter>(FiltersNavParameter);

            // A null result means the filters page was left with back, so the shown offices stay
            // as they are.
            if (result is null)
            {
                return;
            }
            
            // Inactive filters restore all offices. Otherwise the active criteria are combined
            // with AND, and within a list any single match suffices: with Country X and Gold
            // selected, an office in X offering only Silver is dropped.
            OfficesCollection.ReplaceWith(!FiltersNavParameter.CurrentFilters.IsActive ? 
                _allOffices :
                _allOffices.Where(office =>
                {
                    bool result = true;

                    if (FiltersNavParameter.CurrentFilters.IsCountryFiltered)
                    {
                        result = office.Reseller.Country == FiltersNavParameter.CurrentFilters.Country;
                    }

                    if (result && FiltersNavParameter.CurrentFilters.IsCertificationListFiltered)
                    {
                        // Certifications are compared by Text, because the office's items are
                        // separate instances from the filter choices and both got their text from
                        // TextProvider. An office without items fails this filter.
                        result = office.CertificationItems?.Any(x => FiltersNavParameter.CurrentFilters.CertificationList.Contains(x, new DefaultEqualityComparer<CertificationItem>((certItem1, certItem2) => certItem1.Text == certItem2.Text, certItem => certItem.GetHashCode()))) ?? false;
                    }
                    
                    if (result && FiltersNavParameter.CurrentFilters.IsScannersFiltered)
                    {
                        // Scanners are compared by Name, which matches because both sides had the
                        // brand prefix removed the same way.
                        result = office.ScannerItems?.Any(x => FiltersNavParameter.CurrentFilters.Scanners.Contains(x, new DefaultEqualityComparer<ScannerItem>((scannerItem1, scannerItem2) => scannerItem1.Name == scannerItem2.Name, scannerItem => scannerItem.GetHashCode()))) ?? false;
                    }

                    return result;
                }));

            // Notifies that both properties changed, since the filters object was edited in place
            // by the other page.
            await RaisePropertyChanged(nameof(FiltersNavParameter));
            await RaisePropertyChanged(nameof(OfficesCollection));
        }
        #endregion

        #region NavParameter

        public class NavParameter
        {
            public NavParameter(IEnumerable<ResellerItemResponse> resellers)
            {
                Resellers = resellers;
            }

            /// <summary>
            /// Enumerated several times in Prepare, so it must be a sequence that can be read more
            /// than once.
            /// </summary>
            public IEnumerable<ResellerItemResponse> Resellers { get; }
        }
        #endregion
    }
}
