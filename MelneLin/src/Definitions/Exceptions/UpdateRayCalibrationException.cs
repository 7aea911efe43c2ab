/*
 * Provides a separately catchable exception type whose constructors pass the message and cause
 * straight to Exception.
 */
using System;

namespace MelneLin.Definitions.Exceptions
{
    public class UpdateRayCalibrationException : Exception
    {
        /// <summary>
        /// Leaves Message to the runtime's default text.
        /// </summary>
        public UpdateRayCalibrationException()
        {

        }
        public UpdateRayCalibrationException(string message)
            : base(message)
        {

        }
        public UpdateRayCalibrationException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
