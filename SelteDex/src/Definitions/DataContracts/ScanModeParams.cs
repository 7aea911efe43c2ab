/*
 * Carries the mode a scan runs in through DataContractSerializer, with its configuration constants
 * and camera settings nested as contracts of their own. SurphaserParams in turn nests this
 * contract as ScanParams.
 */
using System.Runtime.Serialization;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Scan mode settings, as sent on the wire; HDens and VDens are the horizontal and vertical densities.
    /// </summary>
    [DataContract]
    public class ScanModeParams
    {
        [DataMember]
        public bool IsPreview { get; set; }

        [DataMember]
        public string UserModeName { get; set; }

        [DataMember]
        public string UserModeKey { get; set; }

        [DataMember]
        public double HDens { get; set; }

        [DataMember]
        public double VDens { get; set; }

        [DataMember]
        public ConfigModeParams ConfigData { get; set; }

        [DataMember]
        public string ConfigurationName { get; set; }

        [DataMember]
        public bool SavePrecomputedStream { get; set; }

        /// <summary>
        /// A null array is written as a nil element and an empty one as an empty element, so the
        /// receiver can tell the two apart.
        /// </summary>
        [DataMember]
        public double[] ScanRegions { get; set; }

        [DataMember]
        public bool AllowToTakeColor { get; set; }

        [DataMember]
        public CameraParams ScanCameraParameters { get; set; }
    }
}
