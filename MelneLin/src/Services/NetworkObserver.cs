/*
 * Publishes whether the device has internet access as a change-notifying HasInternet property.
 * Start is idempotent: the first call reads the current state, then subscribes to connectivity
 * changes. Before Start, the property stays false.
 */
using MelneLin.Services.Interfaces;
using MvvmCross.ViewModels;
using Xamarin.Essentials;

namespace MelneLin.Services
{
    public class NetworkObserver : MvxNotifyPropertyChanged, INetworkObserver
    {
        private bool _isStarted;
        private bool _hasInternet;

        public bool HasInternet
        {
            get => _hasInternet;
            private set => SetProperty(ref _hasInternet, value);
        }

        public void Start()
        {
            if (_isStarted)
            {
                return;
            }

            _isStarted = true;
            UpdateInternetState();
            Connectivity.ConnectivityChanged += (_, _) => UpdateInternetState();
        }

        private void UpdateInternetState()
        {
            // Only full Internet access counts; any other NetworkAccess value sets false.
            HasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
