/*
 * Carries the full parameter set kept on the device: top-level values plus the scan mode,
 * secondary options and camera settings, each nested as its own contract. SurphaserParamsRequest
 * mirrors it, with request types in place of the contracts.
 */
using System.Runtime.Serialization;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Scan parameters stored on the device, as sent on the wire.
    /// </summary>
    [DataContract]
    public class SurphaserParams
    {
        [DataMember]
        public long TimeStampLastModified { get; set; }

        [DataMember]
        public bool ParametersInitialized { get; set; }

        [DataMember]
        public string ScanFileName { get; set; }

        [DataMember]
        public string ConverterString { get; set; }

        [DataMember]
        public ScanModeParams ScanParams { get; set; }

        [DataMember]
        public ScanOptions SecondaryOptions { get; set; }

        [DataMember]
        public CameraParams CameraOptions { get; set; }

        [DataMember]
        public double BatteryWarningTime { get; set; }

        /// <summary>
        /// DataContractSerializer writes a byte array as a single base64 string.
        /// </summary>
        [DataMember]
        public byte[] XmlPrefs { get; set; }
    }
}
