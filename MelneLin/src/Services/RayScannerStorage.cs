/*
 * Keeps the connected ray scanner's state in memory and raises property-change notifications so
 * the UI can bind to it. Each new SdkScannerDetails value is checked against earlier states, and a
 * messenger message is published when a scan finishes or an abort completes. The Wi-Fi password is
 * read once from configuration and stays the same after Clear.
 */
using MelneLin.Definitions.Messages;
using MelneLin.Definitions.Models;
using MelneLin.Definitions.Types;
using MelneLin.Graphics;
using MelneLin.Services.Interfaces;
using LiteDB;
using Microsoft.Extensions.Configuration;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;

namespace MelneLin.Services
{
    public class RayScannerStorage : MvxNotifyPropertyChanged, IRayScannerStorage
    {
        private readonly IMvxMessenger _messenger;
        private StateDetailsResponse _sdkScannerDetails;
        private bool _isSdAvailable;
        private long _sdFreeSpace;
        private string _serialNumber;
        private bool _isScanning;
        private bool _isAborting;

        public RayScannerStorage(IMvxMessenger messenger, IConfiguration configuration)
        {
            _messenger = messenger;
            WifiPassword = configuration.GetValue<string>("RayScannerPassword");
            ScanSettings = new RayScanSettings();
        }

        public string WifiSsid { get; set; }
        public string WifiPassword { get; }

        public StateDetailsResponse SdkScannerDetails
        {
            get { return _sdkScannerDetails; }
            // SetProperty runs this callback only when the value actually changes. The scanning
            // and aborting flags stay set from the first state that shows them until a completion
            // clears them. For example, SCANNING followed by WAIT_FOR_SAVE publishes ScanFinished
            // once. Finished is checked first, so a state that ends both publishes only
            // ScanFinished. A null state ends neither, because both comparisons come out false.
            set => SetProperty(ref _sdkScannerDetails, value, () =>
            {
                _isScanning = _isScanning || _sdkScannerDetails?.State.HasFlag(SPCState.ISPC_SCANNER_SCANNING) == true;
                _isAborting = _isAborting || _sdkScannerDetails?.State.HasFlag(SPCState.ISPC_SCANNER_ABORTING) == true;

                var isScanningOverNow = _isScanning && _sdkScannerDetails?.State.HasFlag(SPCState.ISPC_SCANNER_WAIT_FOR_SAVE) == true;
                var isAbortingOverNow = _isAborting && _sdkScannerDetails?.State.HasFlag(SPCState.ISPC_SCANNER_ABORTING) == false;

                if (isScanningOverNow)
                {
                    _isScanning = _isAborting = false;
                    _messenger.Publish(new RayScannerMessage(this, RayScannerMessageType.ScanFinished));
                }
                else if (isAbortingOverNow)
                {
                    _isScanning = _isAborting = false;
                    _messenger.Publish(new RayScannerMessage(this, RayScannerMessageType.ScanAborted));
                }
            });
        }

        public bool IsSdAvailable
        {
            get { return _isSdAvailable; }
            set => SetProperty(ref _isSdAvailable, value); 
        }

        public long SdFreeSpace
        {
            get { return _sdFreeSpace; }
            set => SetProperty(ref _sdFreeSpace, value);
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set => SetProperty(ref _serialNumber, value);
        }

        public RayScanSettings ScanSettings { get; set; }
        public CustomBitmap PreviewBitmap { get; set; }
        public string ConverterString { get; set; }
        
        /// <summary>
        /// Writes the backing fields directly, so no property-change notifications are raised.
        /// _isScanning and _isAborting are not reset, so a scan seen before Clear can still
        /// complete after it.
        /// </summary>
        public void Clear()
        {
            WifiSsid = null;
            _sdkScannerDetails = null;
            _isSdAvailable = false;
            _sdFreeSpace = 0;
            _serialNumber = null;
            ScanSettings = new RayScanSettings();
            PreviewBitmap = null;
            ConverterString = null;
        }
    }
}
