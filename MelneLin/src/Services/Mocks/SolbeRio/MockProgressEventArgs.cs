/*
 * Builds progress arguments from int values. IsFinished holds only when current equals final, for
 * example 25,000 of 25,000.
 */
using SolbeRio.Definitions.Events;

namespace Services.Mocks.SolbeRio
{
    public class MockProgressEventArgs : ProgressEventArgs
    {
        public MockProgressEventArgs(int current, int final)
        {
            Current = (ulong)current;
            Final = (ulong)final;
            IsFinished = current == final;
        }
    }
}
