using System.Runtime.Serialization;
using System;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Time zone of the device: Zone is the zone file path, Gmt the offset from UTC.
    /// </summary>
    [DataContract]
    public class ZoneInfo
    {
        [DataMember]
        public string Zone { get; set; }

        [DataMember]
        public TimeSpan Gmt { get; set; }
    }
}
