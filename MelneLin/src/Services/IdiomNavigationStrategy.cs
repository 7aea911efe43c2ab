/*
 * Sends a navigation request for one logical screen to either a phone or a tablet view model. Each
 * strategy type maps to a pair of view model types. The device check is made on every call, and it
 * picks which type of the pair is passed to the MvvmCross navigation service. Both overloads share
 * the same lookup, and the generic one also forwards a navigation parameter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Account;
using MelneLin.ViewModels.Main;
using MelneLin.ViewModels.Support;
using MelneLin.ViewModels.Support.MasterDetail;
using MvvmCross.Navigation;

namespace MelneLin.Services
{
    public class IdiomNavigationStrategy : IIdiomNavigationStrategy
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IPlatformDeviceInfo _platformDeviceInfo;

        /// <summary>
        /// Item1 is the phone view model and Item2 is used for any device that is not a phone. A
        /// strategy type missing from this map throws KeyNotFoundException on lookup.
        /// </summary>
        private readonly IReadOnlyDictionary<IdiomNavigationStrategyType, (Type, Type)> _idiomViewModelsDictionary = new Dictionary<IdiomNavigationStrategyType, (Type, Type)>
        {
            {IdiomNavigationStrategyType.Main, (typeof(MainPhoneViewModel), typeof(MainPadViewModel))},
            {IdiomNavigationStrategyType.Account, (typeof(AccountViewModel), typeof(AccountTabletViewModel))},
            {IdiomNavigationStrategyType.SupportTickets, (typeof(SupportTicketsViewModel), typeof(SupportRootViewModel))},
        };

        public IdiomNavigationStrategy(IMvxNavigationService navigationService,
            IPlatformDeviceInfo platformDeviceInfo)
        {
            _navigationService = navigationService;
            _platformDeviceInfo = platformDeviceInfo;
        }

        public Task NavigateAsync(IdiomNavigationStrategyType strategyType)
        {
            var viewModelTypes = _idiomViewModelsDictionary[strategyType];

            // IsPhone is asked on each navigation rather than cached, so the choice follows
            // whatever the device info reports at call time.
            return _navigationService.Navigate(_platformDeviceInfo.IsPhone()
                ? viewModelTypes.Item1
                : viewModelTypes.Item2);
        }

        /// <summary>
        /// This overload picks the view model the same way and passes navParameter unchanged to the
        /// chosen view model.
        /// </summary>
        public Task NavigateAsync<TNavParameter>(IdiomNavigationStrategyType strategyType, TNavParameter navParameter)
        {
            var viewModelTypes = _idiomViewModelsDictionary[strategyType];

            return _navigationService.Navigate<TNavParameter>(_platformDeviceInfo.IsPhone()
                ? viewModelTypes.Item1
                : viewModelTypes.Item2, navParameter);
        }
    }
}
