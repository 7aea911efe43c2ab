/*
 * Groups a full parameter snapshot: a last-modified timestamp, an initialization flag, the file
 * and converter strings, scan, secondary and camera settings, a battery warning time and raw XML
 * preference bytes.
 */
using SelteDex.Definitions.Requests;

namespace SelteDex.Definitions.Responses
{
    public class SurphaserParamsResponse
    {
        public long TimeStampLastModified { get; set; }
        public bool IsParametersInitialized { get; set; }
        public string ScanFileName { get; set; }
        public string ConverterString { get; set; }
        public ScanModeParamsResponse ScanParams { get; set; }
        public ScanOptionsData SecondaryOptions { get; set; }
        public CameraParamsData CameraOptions { get; set; }
        public double BatteryWarningTime { get; set; }
        public byte[] XmlPrefs { get; set; }
    }
}
