/*
 * Holds the constants of one scan configuration; ScanModeParams carries it as ConfigData, so it
 * travels nested inside that contract.
 */
using System.Runtime.Serialization;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Per-configuration scan constants, as sent on the wire.
    /// </summary>
    [DataContract]
    public class ConfigModeParams
    {
        [DataMember]
        public int NPass { get; set; }

        [DataMember]
        public string ConfigName { get; set; }

        [DataMember]
        public double BytesPerPoint { get; set; }

        [DataMember]
        public double PointsRate { get; set; }

        [DataMember]
        public double CompressCf { get; set; }
    }
}
