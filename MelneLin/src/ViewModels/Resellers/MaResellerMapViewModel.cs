/*
 * Shows the offices of one reseller that have map coordinates, and lets the user open the chosen
 * office in a map app, call it or email it. Prepare keeps only addresses with both latitude and
 * longitude, picks the default-flagged one or else the first, and lists the chosen office first in
 * OfficesCollection. Setting ChosenOffice rebuilds ChosenAddress from the office's non-empty text
 * fields. The three commands read the chosen office and email when they run, and each runs through
 * PerformAsync with its own localized error message.
 */
using System.Linq;
using System.Threading.Tasks;
using MelneLin.Definitions.Models;
using MelneLin.Definitions;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace MelneLin.ViewModels.Resellers
{
    public class MaResellerMapViewModel : PageViewModel<MaResellerMapViewModel.NavParameter>
    {
        private readonly IPlatformMapService _platformMapService;
        private MyBrinotroAddressItem _chosenOffice;
        private string _chosenAddress;
        private string _chosenEmail;

        public MaResellerMapViewModel(IPlatformMapService platformMapService,
            IMvxNavigationService navigationService,
            ILogger<MaResellerMapViewModel> logger) : base(navigationService, logger)
        {
            _platformMapService = platformMapService;
            AddressClickCommand = new MvxAsyncCommand(AddressClickAction);
            PhoneClickCommand = new MvxAsyncCommand(PhoneClickAction);
            EmailClickCommand = new MvxAsyncCommand(EmailClickAction);
            OfficesCollection = new MvxObservableCollection<MyBrinotroAddressItem>();
        }

        public IMvxAsyncCommand AddressClickCommand { get; }
        public IMvxAsyncCommand PhoneClickCommand { get; }
        public IMvxAsyncCommand EmailClickCommand { get; }

        public MvxObservableCollection<MyBrinotroAddressItem> OfficesCollection { get; }

        public MyBrinotroAddressItem ChosenOffice
        {
            get => _chosenOffice;
            set
            {
                // SetProperty returns false when the new value equals the current one, so
                // re-selecting the same office leaves ChosenAddress as it is.
                if (!SetProperty(ref _chosenOffice, value))
                {
                    return;
                }

                // A null office does not clear ChosenAddress, so the text of the last chosen
                // office stays shown.
                if (_chosenOffice is null)
                {
                    return;
                }
                
                // Empty or null parts are dropped before joining, so City "Oslo", Country "Norway"
                // and a null Address1 give "Oslo\nNorway".
                ChosenAddress = string.Join("\n", new[] {_chosenOffice.City, _chosenOffice.Country, _chosenOffice.Address1}.Where(x => !string.IsNullOrEmpty(x)));
            }
        }

        public string ChosenAddress
        {
            get => _chosenAddress;
            private set
            {
                SetProperty(ref _chosenAddress, value);
            }
        }

        public string ChosenEmail
        {
            get => _chosenEmail;
            private set
            {
                SetProperty(ref _chosenEmail, value);
            }
        }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);

            var reseller = parameter.MyBrinotroReseller;
            // A null reseller, null Addresses or no address with both coordinates leaves
            // OfficesCollection empty and ChosenOffice unset; the ?? false covers the null
            // Addresses case.
            if (reseller is not null
                && (reseller.Addresses?.Any(x => x.Latitude.HasValue && x.Longitude.HasValue) ?? false))
            {
                var addresses = reseller.Addresses
                    .Where(x => x.Latitude.HasValue && x.Longitude.HasValue)
                    .ToList();

                // true.Equals only matches an IsDefault that is true, so false or missing flags
                // fall back to First(). First() cannot throw because the guard above found at
                // least one address with coordinates.
                ChosenOffice = addresses.FirstOrDefault(x => true.Equals(x.IsDefault)) ??
                               addresses.First();
                OfficesCollection.Add(_chosenOffice);
                // Except yields distinct items, so an entry equal to the chosen office, or equal
                // to one already yielded, is not added again; the rest keep their list order.
                OfficesCollection.AddRange(addresses.Except(new[] {_chosenOffice}));
            }
        }

        private Task AddressClickAction() =>
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The null-forgiving reads rely on Prepare offering only offices with both
                    // coordinates. The reseller's name is passed as the label for the map
                    // location.
                    await _platformMapService.OpenMapAppAsync(new Location(_chosenOffice.Latitude!.Value, _chosenOffice.Longitude!.Value), 
                        NavigationParameter.MyBrinotroReseller.Name);
                })
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ResellersMap.OpenAddress.Error"))
                .Build());

        private Task PhoneClickAction() =>
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    // The sheet offers the office phone as its only choice; only a result of 0
                    // goes on to dial, and any other result returns without calling.
                    if (await DialogService.ShowSheetAsync(new SheetConfig(TextProvider.GetText("Common.Dialog.Title.Call"),
                                new[]
                                {
                                    _chosenOffice.Phone
                                },
                                TextProvider.GetText("Common.Cancel"))) !=
                        0)
                    {
                        return;
                    }
                
                    PhoneDialer.Open(_chosenOffice.Phone);
                })
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ResellersMap.CallPhone.Error"))
                .Build());

        private Task EmailClickAction() =>
            PerformAsync(new ViewModelHandledAction.Builder()
                .SetAction(async () =>
                {
                    if (await DialogService.ShowSheetAsync(new SheetConfig(TextProvider.GetText("Common.Dialog.Title.MailTo"),
                                new[]
                                {
                                    _chosenEmail
                                },
                                TextProvider.GetText("Common.Cancel"))) !=
                        0)
                    {
                        return;
                    }

                    // The subject line uses the signed-in user's name, and the null-forgiving
                    // operator assumes UserContext.MaUser is set.
                    await Email.ComposeAsync($"Request from {UserContext.MaUser!.Name}", null, _chosenEmail);
                })
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ResellersMap.SendEmail.Error"))
                .Build());

        /// <summary>
        /// Carries the reseller into Prepare; its Name is also read later when opening the map.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(MyBrinotroResellerItem myBrinotroReseller)
            {
                MyBrinotroReseller = myBrinotroReseller;
            }

            public MyBrinotroResellerItem MyBrinotroReseller { get; }
        }
    }
}
