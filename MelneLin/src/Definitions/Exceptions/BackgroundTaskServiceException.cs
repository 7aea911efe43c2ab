/*
 * An exception type with the usual three constructors, each handing its arguments unchanged to
 * System.Exception.
 */
using System;

namespace MelneLin.Definitions.Exceptions
{
    public class BackgroundTaskServiceException : Exception
    {
        public BackgroundTaskServiceException()
        {
        }

        public BackgroundTaskServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the original failure as InnerException, so its details and stack trace stay
        /// available.
        /// </summary>
        public BackgroundTaskServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
