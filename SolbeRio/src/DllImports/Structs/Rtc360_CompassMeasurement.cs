/*
 * Pairs a compass angle in radians with its measurement accuracy value.
 */
using SolbeRio.DllImports.Enums;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_CompassMeasurement
    {
        public double angleInRadians;

        public Rtc360_MeasurementAccuracy accuracy;
    }
}
