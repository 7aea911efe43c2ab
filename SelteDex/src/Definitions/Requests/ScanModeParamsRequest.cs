/*
 * Carries a scan mode's settings. It has the same members as ScanModeParamsResponse and nests the
 * configuration and camera parameter objects.
 */
namespace SelteDex.Definitions.Requests
{
    public class ScanModeParamsRequest
    {
        public bool IsPreview { get; set; }

        public string UserModeName { get; set; }

        public string UserModeKey { get; set; }

        public double HorizontalDensity { get; set; }

        public double VerticalDensity { get; set; }

        /// <summary>
        /// The configuration name can be set twice: here and as ConfigName inside ConfigData.
        /// Nothing here keeps the two equal.
        /// </summary>
        public ConfigModeParamsData ConfigData { get; set; }
        public string ConfigurationName { get; set; }
        public bool IsSavePrecomputedStream { get; set; }
        public double[] ScanRegions { get; set; }
        public bool IsAllowToTakeColor { get; set; }
        public CameraParamsData ScanCameraParameters { get; set; }
    }
}
