/*
 * Mirrors ScanModeParamsRequest member for member, so values read from one can be copied straight
 * into the other. SurphaserParamsResponse nests it as ScanParams, next to a separate
 * CameraParamsData in CameraOptions.
 */
using SelteDex.Definitions.Requests;

namespace SelteDex.Definitions.Responses
{
    public class ScanModeParamsResponse
    {
        public bool IsPreview { get; set; }
        public string UserModeName { get; set; }
        public string UserModeKey { get; set; }
        public double HorizontalDensity { get; set; }
        public double VerticalDensity { get; set; }

        public ConfigModeParamsData ConfigData { get; set; }
        public string ConfigurationName { get; set; }
        public bool IsSavePrecomputedStream { get; set; }
        public double[] ScanRegions { get; set; }
        public bool IsAllowToTakeColor { get; set; }
        public CameraParamsData ScanCameraParameters { get; set; }
    }
}
