/*
 * Page view model that only carries an image as raw bytes in its navigation parameter; it adds no
 * commands or state of its own.
 */
using MelneLin.Definitions.Interactions;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Common
{
#pragma warning disable IDE0060
    public class ScalableImageViewModel : PageViewModel<ScalableImageViewModel.NavParameter>
    {
        public ScalableImageViewModel(IMvxNavigationService navigationService,
            ILogger<ScalableImageViewModel> logger)
            : base(navigationService, logger)
        {
        }

        public class NavParameter
        {
            /// <summary>
            /// Stores the given array reference as it is, without copying.
            /// </summary>
            public NavParameter(byte[] data)
            {
                Data = data;
            }

            public byte[] Data { get; }
        }
    }
#pragma warning restore IDE0060
}
