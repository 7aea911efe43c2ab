/*
 * Shows the details of one scanner that arrives in the navigation parameter. Prepare fills
 * InfoCollection from the humanizer service, and ScannerName builds a title from the scanner
 * type's description. The support command sends a help tap to either a ticket form or the support
 * tickets screen, and sends an idea tap to feedback. The certificate command opens the scanner's
 * certificate link in a browser through the base class's PerformAsync.
 */
using System.Threading.Tasks;
using MelneLin.Definitions;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using MelneLin.ViewModels.Common;
using MelneLin.ViewModels.Support;
using Business.Definitions.Responses.MyBrinotro;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace MelneLin.ViewModels.Scanners
{
    public class ScannerInfoViewModel : PageViewModel<ScannerInfoViewModel.NavParameter>
    {
        private readonly IPlatformDeviceInfo _platformDeviceInfo;
        private readonly IHumanizerService _humanizerService;
        private readonly IIdiomNavigationStrategy _idiomNavigationStrategy;

        public ScannerInfoViewModel(
            IHumanizerService humanizerService,
            IIdiomNavigationStrategy idiomNavigationStrategy,
            IMvxNavigationService navigationService,
            IPlatformDeviceInfo platformDeviceInfo,
            ILogger<ScannerInfoViewModel> logger) : base(navigationService, logger)
        {
            _platformDeviceInfo = platformDeviceInfo;
            _humanizerService = humanizerService;
            _idiomNavigationStrategy = idiomNavigationStrategy;

            // Both commands read NavigationParameter only when they run, so they rely on Prepare
            // having supplied the parameter before the user can tap.
            SupportTapCommand = new MvxAsyncCommand<SupportType>(SupportTapAction);
            OpenCertificateCommand = new MvxAsyncCommand(OpenCertificateAction);

            InfoCollection = new MvxObservableCollection<SimpleInfoItem>();
        }

        public IMvxAsyncCommand<SupportType> SupportTapCommand { get; }
        public IMvxAsyncCommand OpenCertificateCommand { get; }

        public MvxObservableCollection<SimpleInfoItem> InfoCollection { get; }

        public string ScannerName
        {
            get
            {
                // The scanner comes from NavigationParameter, so this title means nothing until
                // the page has been prepared with a parameter.
                var type = NavigationParameter.ScannerItem.ScannerType;
                return $"Brinotro {type.GetDescription(type.ToString())}";
            }
        }
        
        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);
            
            // AddRange appends to the collection and does not replace it, so a second Prepare call
            // would list every info item twice.
            InfoCollection.AddRange(_humanizerService.GatherScannerInfo(parameter.ScannerItem));
        }

        private async Task SupportTapAction(SupportType type)
        {
            switch (type)
            {
                // The guarded case must come before the plain Help case. A phone with no Zendesk
                // user gets the single-ticket form. Any other help tap falls through to the
                // idiom-based support tickets screen, for example a tablet, or a phone with a
                // Zendesk user.
                case SupportType.Help when UserContext.ZendeskUser == null && _platformDeviceInfo.IsPhone():
                    var ticketParameter = new TicketViewModel.NavParameter();
                    // The company email is added as a CC only when the scanner response has a
                    // non-empty value. The same rule applies in the second Help branch.
                    if (!string.IsNullOrEmpty(NavigationParameter.ScannerItem.CompanyEmail))
                    {
                        ticketParameter.EmailCcs.Add(NavigationParameter.ScannerItem.CompanyEmail);
                    }

                    await NavigationService.Navigate<TicketViewModel, TicketViewModel.NavParameter>(ticketParameter);
                    break;

                case SupportType.Help:
                    var parameter = new BaseSupportTicketsViewModel.NavParameter();
                    if (!string.IsNullOrEmpty(NavigationParameter.ScannerItem.CompanyEmail))
                    {
                        parameter.EmailCcs.Add(NavigationParameter.ScannerItem.CompanyEmail);
                    }
            
                    await _idiomNavigationStrategy.NavigateAsync(IdiomNavigationStrategyType.SupportTickets, parameter);
                    break;
                
                // Idea always opens feedback with no parameter. SupportType values that no case
                // matches do nothing.
                case SupportType.Idea:
                    await NavigationService.Navigate<FeedbackViewModel>();
                    break;
            }
        }

        private Task OpenCertificateAction()
        {
            // The builder wraps the browser call to CertificateLink with an interaction flag and a
            // localized certificate-open error message. PerformAsync then runs that action, so
            // this method adds no error handling of its own.
            var handlingAction = new ViewModelHandledAction.Builder()
                .SetAction(() => Browser.OpenAsync(
                    NavigationParameter.ScannerItem.CertificateLink, BrowserLaunchMode.SystemPreferred))
                .SetIsWithInteraction(true)
                .SetCommonErrorMessage(TextProvider.GetText("ScannerInfo.CertificateOpenError"))
                .Build();

            return PerformAsync(handlingAction);
        }

        /// <summary>
        /// Carries the scanner response that every member above reads. It is set once in the
        /// constructor and cannot be changed afterwards.
        /// </summary>
        public class NavParameter
        {
            public NavParameter(ScannerItemResponse scannerItem)
            {
                ScannerItem = scannerItem;
            }

            public ScannerItemResponse ScannerItem { get; }
        }
    }
}
