/*
 * Holds the body of a 422 reply: a list of messages for each error key.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class UnprocessableEntityErrorResponse
    {
        public IDictionary<string, IEnumerable<string>> Errors { get; set; }
    }
}
