/*
 * Lets mock code build the event arguments with a chosen scanning state, which the constructor
 * copies into State.
 */
using SolbeRio.Definitions.Events;
using SolbeRio.Definitions.Types;

namespace Services.Mocks.SolbeRio
{
    public class MockMeasurementStateChangedEventArgs : MeasurementStateChangedEventArgs
    {
        public MockMeasurementStateChangedEventArgs(ScanningState state)
        {
            State = state;
        }
    }
}
