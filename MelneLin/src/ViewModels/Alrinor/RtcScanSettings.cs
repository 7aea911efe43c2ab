/*
 * Holds scan options as bindable properties, each raising change notification through SetProperty.
 * The defaults are High resolution, image capture on, visual tracking on and double scanning off.
 */
namespace MelneLin.ViewModels.Alrinor;

using MelneLin.Definitions.Types;
using MvvmCross.ViewModels;

public class RtcScanSettings : MvxNotifyPropertyChanged
{
    private RtcResolutionType _resolution = RtcResolutionType.High;
    private bool _isCapturingImage = true;
    private bool _isDoubleScanning;
    private bool _isVisualTracking = true;
    /// <summary>
    /// Null until assigned, since no default is given.
    /// </summary>
    private string _scanName;

    public RtcResolutionType Resolution
    {
        get => _resolution;
        set => SetProperty(ref _resolution, value);
    }

    public bool IsCapturingImage
    {
        get => _isCapturingImage;
        set => SetProperty(ref _isCapturingImage, value);
    }

    public bool IsDoubleScanning
    {
        get => _isDoubleScanning;
        set => SetProperty(ref _isDoubleScanning, value);
    }

    public bool IsVisualTracking
    {
        get => _isVisualTracking;
        set => SetProperty(ref _isVisualTracking, value);
    }

    public string ScanName
    {
        get => _scanName;
        set => SetProperty(ref _scanName, value);
    }
}
