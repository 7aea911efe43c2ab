/*
 * Declares change-notifying scanner state: a settable Wi-Fi SSID and read-only password, SDK state
 * details, SD availability and free space, serial number, scan settings, a preview bitmap and a
 * converter string. A Clear method is declared alongside these values.
 */
using MelneLin.Definitions.Models;
using MelneLin.Graphics;
using MvvmCross.ViewModels;
using SelteDex.Definitions.Responses;

namespace MelneLin.Services.Interfaces
{
    public interface IRayScannerStorage : IMvxNotifyPropertyChanged
    {
        string? WifiSsid { get; set; }
        string? WifiPassword { get; }
        StateDetailsResponse? SdkScannerDetails { get; set; }
        bool IsSdAvailable { get; set; }
        long SdFreeSpace { get; set; }
        string? SerialNumber { get; set; }
        RayScanSettings ScanSettings { get; set; }
        CustomBitmap? PreviewBitmap { get; set; }
        string? ConverterString { get; set; }
        void Clear();
    }
}
