using System;
using SelteDex.Definitions.Types;

namespace SelteDex.Definitions.Exceptions
{
    /// <summary>
    /// Failure of a call to the scanner, with the original exception kept as the inner one.
    /// </summary>
    public class SelteDexException : Exception
    {
        public SelteDexException(SelteDexExceptionType type, Exception innerException)
            : base($"Scanner call failed: {type}", innerException)
        {
            Type = type;
        }

        public SelteDexExceptionType Type { get; }
    }
}
