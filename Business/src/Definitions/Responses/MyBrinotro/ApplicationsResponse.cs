/*
 * Wraps the list of application entries from a single reply.
 */
using System.Collections.Generic;

namespace Business.Definitions.Responses.MyBrinotro
{
    public class ApplicationsResponse
    {
        public IEnumerable<ApplicationItemResponse> Applications { get; set; }
    }
}
