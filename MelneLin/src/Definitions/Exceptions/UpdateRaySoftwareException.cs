/*
 * Defines an exception type with the usual three constructors, each delegating to the matching
 * Exception constructor without extra state.
 */
using System;

namespace MelneLin.Definitions.Exceptions
{
    public class UpdateRaySoftwareException : Exception
    {
        public UpdateRaySoftwareException()
        {

        }
        public UpdateRaySoftwareException(string message)
            : base(message)
        {

        }
        public UpdateRaySoftwareException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
