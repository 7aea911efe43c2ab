/*
 * Carries a scan's camera settings through DataContractSerializer, each under its property name,
 * so renaming a member changes the element the other side expects. Two members are enums and one
 * is a System.Drawing.Size, so their encoding follows those types.
 */
using System.Runtime.Serialization;
using System.Drawing;
using SelteDex.Definitions.Types;

namespace SelteDex.Definitions.DataContracts
{
    /// <summary>
    /// Camera settings of a scan, as sent on the wire.
    /// </summary>
    [DataContract]
    public class CameraParams
    {
        [DataMember]
        public bool MakeSeriesBeforeScan { get; set; }

        [DataMember]
        public int NFrame { get; set; }

        [DataMember]
        public bool ShowColor { get; set; }

        [DataMember]
        public int ShowMode { get; set; }

        [DataMember]
        public int TWait { get; set; }

        [DataMember]
        public int OptimalBrightness { get; set; }

        [DataMember]
        public int HorizontalStep { get; set; }

        [DataMember]
        public bool ForceHorizontalStep { get; set; }

        [DataMember]
        public bool ConnectEveryShot { get; set; }

        [DataMember]
        public bool AdjustEveryShot { get; set; }

        /// <summary>
        /// Size is a struct, so an unset Resolution is sent as 0 by 0, never as null.
        /// </summary>
        [DataMember]
        public Size Resolution { get; set; }

        /// <summary>
        /// An enum with no contract of its own is written by member name, so renaming Auto or
        /// Manual changes what is sent.
        /// </summary>
        [DataMember]
        public CameraMode ExposureMode { get; set; }

        [DataMember]
        public int Exposure { get; set; }

        [DataMember]
        public CameraModeWhiteBalance WhiteBalanceMode { get; set; }

        [DataMember]
        public int WhiteBalanceTemperature { get; set; }
    }
}
