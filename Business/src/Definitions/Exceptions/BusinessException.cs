/*
 * Exception that carries a BusinessExceptionType, which BaseService sets to classify a failed HTTP
 * call.
 */
using System;
using Business.Definitions.Types;

namespace Business.Definitions.Exceptions
{
    public class BusinessException : Exception
    {
        /// <summary>
        /// An Unknown failure with no message.
        /// </summary>
        public BusinessException()
        {
        }

        /// <summary>
        /// Leaves the message to the default text of Exception.
        /// </summary>
        public BusinessException(BusinessExceptionType type)
        {
            Type = type;
        }

        public BusinessException(BusinessExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        /// <summary>
        /// The message is empty; the cause is kept in InnerException.
        /// </summary>
        public BusinessException(BusinessExceptionType type, Exception innerException) : base(string.Empty, innerException)
        {
            Type = type;
        }

        /// <summary>
        /// Read-only and set only by constructors, so the parameterless one leaves the enum's
        /// default value.
        /// </summary>
        public BusinessExceptionType Type { get; }
    }
}
