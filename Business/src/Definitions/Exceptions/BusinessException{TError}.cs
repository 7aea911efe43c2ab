/*
 * Business exception that adds a typed error payload to the type, message or inner exception it
 * passes to its base.
 */
using Business.Definitions.Types;
using System;

namespace Business.Definitions.Exceptions
{
    public class BusinessException<TError> : BusinessException
    {
        public BusinessException(BusinessExceptionType type) : base(type)
        {
        }

        public BusinessException(BusinessExceptionType type, string message) : base(type, message)
        {
        }

        public BusinessException(BusinessExceptionType type, Exception innerException) : base(type, innerException)
        {
        }

        /// <summary>
        /// No constructor sets this, so it stays at its default until a caller assigns it.
        /// </summary>
        public TError Error { get; set; }
    }
}
