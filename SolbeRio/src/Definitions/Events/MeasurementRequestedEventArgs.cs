using System;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// The scanner asked for a measurement (a scan started on the device); the event carries no
    /// data the app reads.
    /// </summary>
    public class MeasurementRequestedEventArgs : EventArgs
    {
        public MeasurementRequestedEventArgs()
        {
        }

        internal MeasurementRequestedEventArgs(Rtc360_Event evt)
        {
        }
    }
}
