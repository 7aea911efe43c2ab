namespace SolbeRio.DllImports.Structs
{
    /// <summary>
    /// These bools have no MarshalAs, so each one marshals as a 4-byte value.
    /// </summary>
    internal struct Rtc360_BatteryStatus
    {
        public bool present;

        public bool authenticated;

        public double lowSidePercent;

        public double highSidePercent;

        public double lowSideTemperatureCelsius;

        public double highSideTemperatureCelsius;
    }
}
