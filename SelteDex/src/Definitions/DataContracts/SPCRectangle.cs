using System.Runtime.Serialization;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Rectangle in preview image pixels, as sent on the wire.
    /// </summary>
    [DataContract]
    public class SPCRectangle
    {
        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }
    }
}
