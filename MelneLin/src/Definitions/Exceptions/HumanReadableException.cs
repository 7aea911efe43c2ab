/*
 * Exception whose message is also kept in HumanReadableMessage as text for display. Both
 * constructors set Message and that property to the same string; the second also wraps an inner
 * exception.
 */
using System;

namespace MelneLin.Definitions.Exceptions
{
    public class HumanReadableException : Exception
    {
        public HumanReadableException(string humanReadableMessage)
            : base(humanReadableMessage)
        {
            HumanReadableMessage = humanReadableMessage;
        }

        public HumanReadableException(string humanReadableMessage, Exception innerException)
            : base(humanReadableMessage, innerException)
        {
            HumanReadableMessage = humanReadableMessage;
        }

        public string HumanReadableMessage { get; }
    }
}
