/*
 * A plain settings bag for camera behaviour during a scan: flags, integer counts and levels,
 * enum-typed exposure and white-balance modes, and a resolution. The scan mode request and
 * response types and the parameter response nest it.
 */
using SelteDex.Definitions.Types;
using System.Drawing;

namespace SelteDex.Definitions.Requests
{
    public class CameraParamsData
    {
        public bool IsMakeSeriesBeforeScan { get; set; }
        public int NFrame { get; set; }
        public bool IsShowColor { get; set; }
        public int ShowMode { get; set; }
        public int TWait { get; set; }
        public int OptimalBrightness { get; set; }
        public int HorizontalStep { get; set; }
        public bool IsForceHorizontalStep { get; set; }
        public bool IsConnectEveryShot { get; set; }
        public bool IsAdjustEveryShot { get; set; }
        /// <summary>
        /// The resolution is a System.Drawing.Size struct, so width and height are set and copied
        /// together as one value.
        /// </summary>
        public Size Resolution { get; set; }
        public CameraMode ExposureMode { get; set; }
        public int Exposure { get; set; }
        public CameraModeWhiteBalance WhiteBalanceMode { get; set; }
        public int WhiteBalanceTemperature { get; set; }
    }
}
