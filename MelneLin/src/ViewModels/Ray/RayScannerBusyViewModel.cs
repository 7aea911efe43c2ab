/*
 * Asks the user what to do while the scanner is busy and returns the answer to the caller. Both
 * commands close the page with a ReturnParameter: Connect passes IsConnect true and Wait passes
 * false.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using MelneLin.ViewModels.Common;

namespace MelneLin.ViewModels.Ray
{
    public class RayScannerBusyViewModel : PageViewModelResult<RayScannerBusyViewModel.ReturnParameter>
    {
	    public RayScannerBusyViewModel(IMvxNavigationService navigationService,
                                       ILogger<RayScannerBusyViewModel> logger) : base(navigationService, logger)
        {
            ConnectCommand = new MvxAsyncCommand(() => NavigationService.Close(this, new ReturnParameter(isConnect: true)));
            WaitCommand = new MvxAsyncCommand(() => NavigationService.Close(this, new ReturnParameter(isConnect: false)));
        }

        public IMvxAsyncCommand ConnectCommand { get; }
	    
	    public IMvxAsyncCommand WaitCommand { get; }
	    
	    /// <summary>
	    /// This is the result a caller awaiting this page receives. IsConnect tells which of the
	    /// two commands closed it.
	    /// </summary>
	    public class ReturnParameter
	    {
		    public ReturnParameter(bool isConnect)
		    {
			    IsConnect = isConnect;
		    }
		    
		    public bool IsConnect { get; }
        }
    }
}
