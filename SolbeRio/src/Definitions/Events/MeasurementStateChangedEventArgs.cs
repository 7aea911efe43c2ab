/*
 * Carries the new measurement state of a native event, read by laying the measurement-state struct
 * over the event and casting its state field to ScanningState.
 */
using System;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// The measurement workflow entered State.
    /// </summary>
    public class MeasurementStateChangedEventArgs : EventArgs
    {
        public MeasurementStateChangedEventArgs()
        {
        }

        internal MeasurementStateChangedEventArgs(Rtc360_Event evt)
        {
            State = (ScanningState)evt.As<Rtc360_MeasurementStateChangedEvent>().state;
        }

        public ScanningState State { get; set; }
    }
}
