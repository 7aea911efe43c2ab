using System;
using SolbeRio.Definitions.Types;
using SolbeRio.DllImports.Enums;

namespace SolbeRio.Definitions.Exceptions
{
    /// <summary>
    /// Raised by the SDK wrapper, either for a native error code or for a wrong call order.
    /// </summary>
    public class SolbeRioException : Exception
    {
        /// <summary>
        /// A wrong call order or state of the wrapper counts as an SDK error.
        /// </summary>
        public SolbeRioException(string message) : this(SolbeRioExceptionType.Sdk, message)
        {
        }

        public SolbeRioException(SolbeRioExceptionType type) : this(type, type.ToString())
        {
        }

        public SolbeRioException(SolbeRioExceptionType type, string message) : base(message)
        {
            Type = type;
        }

        internal SolbeRioException(Rtc360_Error error) : this(ToExceptionType(error), $"Api error {error}")
        {
        }

        public SolbeRioExceptionType Type { get; }

        private static SolbeRioExceptionType ToExceptionType(Rtc360_Error error) => error switch
        {
            Rtc360_Error.Rtc360_Error_Timeout => SolbeRioExceptionType.Device,
            Rtc360_Error.Rtc360_Error_InvalidArgument => SolbeRioExceptionType.InvalidArgument,
            Rtc360_Error.Rtc360_Error_ResourceMissing => SolbeRioExceptionType.ResourceMissingError,
            _ => SolbeRioExceptionType.Sdk
        };
    }
}
