/*
 * Exception tagged with a NetworkExceptionType, whose Message always ends with that type.
 */
using System;
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.Exceptions
{
    public class NetworkException : Exception
    {
        public NetworkException(NetworkExceptionType type)
        {
            Type = type;
        }

        public NetworkException(NetworkExceptionType type, string message)
            : base(message)
        {
            Type = type;
        }

        public NetworkException(NetworkExceptionType type, Exception innerException)
            : base(string.Empty, innerException)
        {
            Type = type;
        }

        public NetworkExceptionType Type { get; }

        /// <summary>
        /// A message "Failed" becomes "Failed (Type: …)". The inner-exception constructor passes an
        /// empty message, so Message starts with a space. The type-only constructor gets .NET's
        /// default exception text.
        /// </summary>
        public override string Message => $"{base.Message} (Type: {Type})";
    }
}
