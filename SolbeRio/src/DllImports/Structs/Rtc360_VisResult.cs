/*
 * Pairs a pose with the id of its source setup and an accuracy value.
 */
using SolbeRio.DllImports.Enums;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_VisResult
    {
        public Rtc360_VisPose pose;

        public Rtc360_Uuid sourceSetupId;

        public Rtc360_MeasurementAccuracy accuracy;
    }
}
