using System;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// Progress of the running measurement: Current of Final, finished when they are equal.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs()
        {
        }

        internal ProgressEventArgs(Rtc360_Event evt)
        {
            var progress = evt.As<Rtc360_ProgressEvent>();
            Current = progress.current;
            Final = progress.final;
            IsFinished = progress.current == progress.final;
        }

        public ulong Current { get; set; }
        public ulong Final { get; set; }
        public bool IsFinished { get; set; }
    }
}
