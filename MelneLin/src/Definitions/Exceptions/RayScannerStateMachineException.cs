/*
 * Declares a distinct exception type whose three constructors only forward to Exception, adding no
 * fields or behavior of its own.
 */
using System;

namespace MelneLin.Definitions.Exceptions
{
    public class RayScannerStateMachineException : Exception
    {
        public RayScannerStateMachineException()
        {

        }
        public RayScannerStateMachineException(string message)
            : base(message)
        {

        }
        public RayScannerStateMachineException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
