using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    /// <summary>
    /// These bools use MarshalAs I1, so each one marshals as a 1-byte value.
    /// </summary>
    internal struct Rtc360_BatteryStatus
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool present;

        [MarshalAs(UnmanagedType.I1)]
        public bool authenticated;

        public double lowSidePercent;

        public double highSidePercent;

        public double lowSideTemperatureCelsius;

        public double highSideTemperatureCelsius;
    }
}
