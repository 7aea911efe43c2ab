/*
 * Defines an exception type deriving from Exception, so a catch clause can select this failure
 * apart from other errors.
 */
using System;

namespace MelneLin.Definitions.Exceptions
{
    public class PerformScanException : Exception
    {
        public PerformScanException()
        {

        }
        public PerformScanException(string message)
            : base(message)
        {

        }
        /// <summary>
        /// Keeps the causing exception reachable through InnerException.
        /// </summary>
        public PerformScanException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }
}
