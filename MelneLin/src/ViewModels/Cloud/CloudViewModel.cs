/*
 * Backs a cloud promotion page: one command toggles whether a video is muted, and another opens a
 * landing page in the system browser through Xamarin.Essentials Browser.OpenAsync.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Interactions;
using MelneLin.ViewModels.Common;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace MelneLin.ViewModels.Cloud
{
    public class CloudViewModel : PageViewModel
    {
        private bool _isVideoMuted;

        public CloudViewModel(IMvxNavigationService navigationService, ILogger<CloudViewModel> logger)
            : base(navigationService, logger)
        {
            TriggerVideoVolumeCommand = new MvxAsyncCommand(() =>
            {
                // Inverts the current value through the property, so the bound view is notified.
                IsVideoMuted = !_isVideoMuted;
                return Task.CompletedTask;
            });

            GoToLandingCommand = new MvxAsyncCommand(() => Browser.OpenAsync("https://www.vendor.example/3d-software/cloud"));

            // The video starts muted; the field is set directly, so no change notification is
            // raised.
            _isVideoMuted = true;
        }

        public IMvxAsyncCommand TriggerVideoVolumeCommand { get; }
        public IMvxAsyncCommand GoToLandingCommand { get; }

        public bool IsVideoMuted
        {
            get => _isVideoMuted;
            set => SetProperty(ref _isVideoMuted, value);
        }
    }
}
