using System;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// An exception that ended the event loop.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
