/*
 * Carries a battery update from the native event queue: the internal constructor reads the popped
 * event as a battery-percent payload and copies both side percentages into settable properties.
 */
using System;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// New charge of the scanner's two battery sides, in percent.
    /// </summary>
    public class PowerUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves both percentages at zero until they are set.
        /// </summary>
        public PowerUpdatedEventArgs()
        {
        }

        internal PowerUpdatedEventArgs(Rtc360_Event evt)
        {
            var battery = evt.As<Rtc360_BatteryPercentEvent>();
            LowSidePercent = battery.lowSidePercent;
            HighSidePercent = battery.highSidePercent;
        }

        public double LowSidePercent { get; set; }
        public double HighSidePercent { get; set; }
    }
}
