/*
 * Zendesk ticket statuses, serialized by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Business.Definitions.Types.Zendesk
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TicketStatusType
    {
        /// <summary>
        /// The explicit zero makes New the enum's default value.
        /// </summary>
        New = 0,
        Open,
        Pending,
        Hold,
        Solved,
        Closed
    }
}
