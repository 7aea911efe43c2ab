/*
 * Holds one battery reading in the form DataContractSerializer writes and reads. Only members
 * marked DataMember cross the wire. None of them sets Name or Order, so each travels under its
 * property name, in alphabetical order of those names rather than the order declared here.
 */
using System.Runtime.Serialization;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Battery readings, as sent on the wire.
    /// </summary>
    [DataContract]
    public class BatteryInfo
    {
        [DataMember]
        public bool Available { get; set; }

        [DataMember]
        public bool InUse { get; set; }

        [DataMember]
        public bool Calibrated { get; set; }

        [DataMember]
        public double TimeToEmpty { get; set; }

        [DataMember]
        public double Energy { get; set; }

        [DataMember]
        public double Temperature { get; set; }

        [DataMember]
        public double Voltage { get; set; }

        [DataMember]
        public double Current { get; set; }

        [DataMember]
        public double Gauge { get; set; }

        [DataMember]
        public double WearOff { get; set; }

        /// <summary>
        /// SerialNumber is the only reference member, so a null value is written as a nil element
        /// rather than left out.
        /// </summary>
        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public int CycleCount { get; set; }

        [DataMember]
        public bool BatteryStateChanged { get; set; }
    }
}
